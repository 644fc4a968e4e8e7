/*
 * Keeps a scrollable inventory grid of the user's owned characters. Initialize builds one ItemData
 * per owned character that no filter excludes, OnSort orders the entries with a comparer, and
 * LayoutListView gives each a four-column grid position, sizes the scroll bounds and binds the
 * data to a small pool of reused UnitInvenItem rows. Each Update, ListScrollHelper measures the
 * drag panel's clip against the grid bounds, and ListItemUiPool binds only the rows that have
 * scrolled into its window. A dictionary keyed by serial and a display-order list hold the same
 * ItemData objects, so adds and removes go through AddItem and RemoveItem to keep them in step.
 * Focus requests scroll to an item's row and leave a callback that the next Update fires with that
 * item's bound UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitInventory : MonoBehaviour
{
	#region public enums


	/// <summary>
	/// Bit flags tested with &amp; against mActOption. SingleSelect sends clicks to the
	/// single-click delegate. MultiSelect toggles each clicked item's selected flag and enables
	/// GetSelectedInvenItems and SelectAllInvenItems. Both flags may be set at once.
	/// </summary>
	public enum ActivationOption
	{
		SingleSelect		= 0x1,	// 단일 선택 (선택/선택해제 구분 없음)
		MultiSelect			= 0x2,	// 다중 선택 (선택/선택해제 구분 있음)
		TopArrangedUnit		= 0x4	// 상단 표시 유닛
	}


	/// <summary>
	/// Bit flags read only in Initialize, where each set bit adds a group of character serials from
	/// UserDB to the exclusion set before any items are created.
	/// </summary>
	public enum UnitFilter
	{
		ExceptArrangedUnit			= 0x1,	// 편성 된 유닛을 제외한다
		ExceptTrainingUnit			= 0x2,	// 훈련 중인 유닛을 제외한다
		ExceptConsumptionLockUnit	= 0x4	// 성장용 혹은 컬랙션 대상 유닛을 제외한다
	}


	#endregion


	#region inner classes


	#region ItemData


	/// <summary>
	/// Per-character entry: a UserDB character with its slot placement, its cell position from
	/// LayoutListView, the multi-select flag, and the pooled UnitInvenItem currently bound to it.
	/// </summary>
	public class ItemData
	{
		#region member variables


		/// <summary>
		/// Cleared to null for every entry by ListItemUiPool.InvalidateAll; the two selection
		/// helpers below fall back to the plain selected field while it is null.
		/// </summary>
		public UnitInvenItem ui = null;
		/// <summary>
		/// Cell center written by LayoutListView: x = column * 103.5 + 51.5 and y = -(row * 141.5 +
		/// 70.5).
		/// </summary>
		public Vector2 localPosition = Vector2.zero;

		public bool selected = false;

		/// <summary>
		/// Sentinel stored in arrangedSlot when the character sits in no slot; isArranged is just a
		/// comparison against it.
		/// </summary>
		private const int OUT_OF_SLOT = int.MaxValue;


		#endregion


		/// <summary>
		/// Looks up the character and its slot data in UserDB at once; Refresh repeats the same
		/// lookup later.
		/// </summary>
		public ItemData(long characterSerial, UnitInvenItem itemUi)
		{
			_SetCharacter(characterSerial);
			ui = itemUi;
		}


		#region properties


		/// <summary>
		/// Reassigned from UserDB at construction and on each Refresh; grade, strengthGrade, level,
		/// classType and characterSerial all read through it.
		/// </summary>
		public UserDB.UserOwnedCharacter character { get; internal set; }

		public bool isArranged
		{
			get
			{
				return arrangedSlot != OUT_OF_SLOT;
			}
		}

		public bool isActiveArranged { get; internal set; }	// 현재 활성화된 유닛 편성에 포함되어 있는 유닛인 지

		public int arrangedSlot { get; internal set; }		// 항상 유효한 값을 가지는 게 아니며 OUT_OF_SLOT에 주의

		public int grade
		{
			get
			{
				return character.grade;
			}
		}

		public int strengthGrade
		{
			get
			{
				return character.strengthGrade;
			}
		}

		public int level
		{
			get
			{
				return character.level;
			}
		}

		/// <summary>
		/// Falls back to CharacterClass.All when characterInfo is missing, so class sorting places
		/// such entries by that value.
		/// </summary>
		public CharacterClass classType
		{
			get
			{
				return character.characterInfo != null
					? character.characterInfo.classType
					: CharacterClass.All;
			}
		}

		public long characterSerial
		{
			get
			{
				return character.characterSerial;
			}
		}


		#endregion


		#region public methods


		/// <summary>
		/// Re-reads the character and slot placement from UserDB by the current serial, then asks
		/// the bound UI, if there is one, to redraw.
		/// </summary>
		public void Refresh()
		{
			_SetCharacter(characterSerial);
			if (ui != null)
				ui.Refresh();
		}


		#endregion


		#region private methods


		/// <summary>
		/// arrangedSlot takes only the first slot's unitIdx, while isActiveArranged checks every
		/// slot against UserDB.activeUnit. Example: slots with unitIdx 2 and 5 and activeUnit 5
		/// give arrangedSlot 2 and isActiveArranged true.
		/// </summary>
		private void _SetCharacter(long characterSerial)
		{
			this.character = UserDB.instance.GetUserOwnedCharacter(characterSerial);
			List<UserDB.CharacterSlotInfo> slotInfoList = UserDB.instance.GetSlotInfoByCharacterSrl(characterSerial);

			if (slotInfoList.Count > 0)
				arrangedSlot = slotInfoList[0].unitIdx;
			else
				arrangedSlot = OUT_OF_SLOT;


			// Reset before the scan, so that a Refresh clears a stale true once the character is
			// in no slot of the active unit.
			isActiveArranged = false;
			for (int i = 0; i < slotInfoList.Count; ++i)
			{
				if (slotInfoList[i].unitIdx == UserDB.instance.activeUnit)
				{
					isActiveArranged = true;
					break;
				}
			}
		}


#endregion


		#region interactions to ui


		/// <summary>
		/// With a UI bound, the toggle goes to the item UI's handler. Otherwise the flag is flipped
		/// here, so entries whose rows are not shown still track selection.
		/// </summary>
		public void ToggleSelectedWithUi()
		{
			if (ui != null)
				ui._onToggleSelected();
			else
				selected = !selected;
		}


		/// <summary>
		/// Same split as ToggleSelectedWithUi; SelectAllInvenItems uses it to force a value on
		/// every entry, shown or not.
		/// </summary>
		public void SetSelectedForceWithUi(bool sel)
		{
			if (ui != null)
				ui._onSetSelectedForce(sel);
			else
				selected = sel;
		}


		#endregion
	}


	#endregion


	#region ItemDataCompares


	#region ItemDataCompareBase


	/// <summary>
	/// Orders ItemData for List.Sort. A subclass supplies the primary key through _ImplSort, and
	/// ties fall through to grade descending, then class ascending, then characterID ascending.
	/// </summary>
	public abstract class ItemDataCompareBase
	{
		/// <summary>
		/// Passes the arguments to _ImplSort swapped, so the primary key sorts descending. With
		/// levels 10 (left) and 20 (right), ItemDataCompareLevel computes 20.CompareTo(10) = 1, and
		/// the level-20 item comes first.
		/// </summary>
		public int Sort(ItemData left, ItemData right)
		{
			int result = _ImplSort(right, left);
			if (result != 0)
				return result;

			result = right.grade.CompareTo( left.grade );
			if (result != 0)
				return right.grade.CompareTo( left.grade );

			if (left.classType.CompareTo( right.classType ) != 0)
				return left.classType.CompareTo( right.classType );

			return left.character.characterID.CompareTo( right.character.characterID );
		}


		/// <summary>
		/// Only the primary key flips to ascending here; the grade, class and characterID
		/// tie-breakers keep the same direction as in Sort.
		/// </summary>
		public int SortReverse(ItemData left, ItemData right)
		{
			int result = _ImplSort(left, right);
			if (result != 0)
				return result;

			result = right.grade.CompareTo( left.grade );
			if (result != 0)
				return right.grade.CompareTo( left.grade );

			if (left.classType.CompareTo( right.classType ) != 0)
				return left.classType.CompareTo( right.classType );

			return left.character.characterID.CompareTo( right.character.characterID );
		}


		protected abstract int _ImplSort(ItemData left, ItemData right);
	}


	#endregion


	#region ItemDataCompareGrade


	/// <summary>
	/// Grade is also the first tie-breaker, so equal grades go straight on to class and
	/// characterID.
	/// </summary>
	public class ItemDataCompareGrade : ItemDataCompareBase
	{
		protected override int _ImplSort(ItemData left, ItemData right)
		{
			return left.grade.CompareTo( right.grade );
		}
	}


	#endregion


	#region ItemDataCompareStrengthGrade


	public class ItemDataCompareStrengthGrade : ItemDataCompareBase
	{
		protected override int _ImplSort(ItemData left, ItemData right)
		{
			return left.strengthGrade.CompareTo( right.strengthGrade );
		}
	}


	#endregion


	#region ItemDataCompareLevel


	public class ItemDataCompareLevel : ItemDataCompareBase
	{
		protected override int _ImplSort(ItemData left, ItemData right)
		{
			return left.level.CompareTo(right.level);
		}
	}


	#endregion


	#region ItemDataCompareStat


/// <summary>
/// Computes the chosen stat from characterID, strengthGrade and level through
/// CharacterHelper.GetStat, for both items on every comparison, with no caching.
/// </summary>
public class ItemDataCompareStat : ItemDataCompareBase
{
	eStatType statType = eStatType.Power;

	public ItemDataCompareStat( eStatType _type )
	{
		statType = _type;
	}
	
	protected override int _ImplSort( ItemData left, ItemData right )
	{

		int left_stat  = CharacterHelper.GetStat( statType, left.character.characterID , left.character.strengthGrade , left.character.level );
		int right_stat = CharacterHelper.GetStat( statType, right.character.characterID , right.character.strengthGrade , right.character.level );

		return left_stat.CompareTo(right_stat  );
	}
}

	#endregion


	#region ItemDataCompareClass


	/// <summary>
	/// Compares the enum's integer values, so the order follows CharacterClass's numeric values.
	/// </summary>
	public class ItemDataCompareClass : ItemDataCompareBase
	{
		protected override int _ImplSort(ItemData left, ItemData right)
		{
			return ((int)left.classType).CompareTo( (int)right.classType );
		}
	}


	#endregion


	#region ItemDataCompareAcquire


	/// <summary>
	/// Uses the character serial as the key, so Sort puts higher serials first and SortReverse puts
	/// lower ones first.
	/// </summary>
	public class ItemDataCompareAcquire : ItemDataCompareBase
	{
		protected override int _ImplSort(ItemData left, ItemData right)
		{
			return left.characterSerial.CompareTo( right.characterSerial );
		}
	}


	#endregion


	#endregion


	#region ListItemUiPool


	/// <summary>
	/// Virtualizes the grid. Only rowCountPool rows of UnitInvenItem objects exist, and grid row r
	/// is always drawn in pool row r % rowCountPool. activeBeginRow..activeEndRow (end exclusive)
	/// records which grid rows are bound. As a struct it is mutated in place through the owner's
	/// field.
	/// </summary>
	internal struct ListItemUiPool
	{
		internal int columnCount	{ get; private set; }
		internal int rowCount		{ get; private set; }
		internal int rowCountVisible{ get; private set; }	// 상용될 최대
		internal int rowCountSlack	{ get; private set; }	// 여유분
		internal int rowCountPool	{ get; private set; }	// (visibleRowCount + 2 * slackRowCount) 아이템 배치 여력에 따라 조정 될 수 있음
		internal bool isAllVisible	{ get; private set; }	// 아이템이 Pool갯수 미만으로 다 화면에 출력되는 경우

		/// <summary>
		/// Sizes the pool for the current row count. UI objects are only added, never destroyed:
		/// extra ones are deactivated and kept for later layouts, and itemTable is rebuilt only
		/// when its dimensions change.
		/// </summary>
		internal void Reserve(int columnCount, int rowCount, int rowCountVisible, int rowCountSlack,
							  GameObject parent, GameObject prefab, UnitInventory inventory)
		{
			this.columnCount = columnCount;
			this.rowCount = rowCount;
			this.rowCountVisible = rowCountVisible;
			this.rowCountSlack = Mathf.Max(rowCountSlack, 1);
			// With the values LayoutListView passes (3 visible, 1 slack), the pool is 5 rows: one
			// spare row above and one below the three visible rows.
			rowCountPool = rowCountVisible + 2 * rowCountSlack;	// rowCountSlack: 여유분이 행 데이터 기준에서 한쪽분

			// When the whole grid fits, the pool shrinks to exactly the grid's rows and scrolling
			// never rebinds anything. Example: 10 items in 4 columns give 3 rows. Zero rows give
			// an empty pool.
			isAllVisible = rowCount < rowCountPool;
			if (isAllVisible)
				rowCountPool = rowCount;

			int itemCountNeed = rowCountPool * columnCount;
			if (itemTable == null
			 || itemTable.GetLength(0) != rowCountPool
			 || itemTable.GetLength(1) != columnCount)
			{
				itemTable = new UnitInvenItem[rowCountPool, columnCount];
			}

			if (itemList == null)
				itemList = new List<UnitInvenItem>(itemCountNeed);
			else if (itemList.Capacity < itemCountNeed)
				itemList.Capacity = itemCountNeed;

			while (itemList.Count < itemCountNeed)
			{
				// New children start inactive and get a back-reference to the inventory; _ShowRow
				// activates them once data is bound.
				GameObject newChild = CommonTools.AddChild(parent, prefab, false);
				newChild.name = "item";
				newChild.SetActive(false);

				UnitInvenItem itemUi = newChild.GetComponent<UnitInvenItem>();
				itemUi.SetInventory(inventory);
				itemList.Add(itemUi);
			}

			// Objects past the needed count stay in itemList but are hidden, so a later, larger
			// layout reuses them.
			for (int i = itemCountNeed; i < itemList.Count; ++i)
			{
				GameObject go = itemList[i].gameObject;
				if (go.activeSelf)
					go.SetActive(false);
			}


			// Fills itemTable row by row from the front of itemList, so pool slot [r, c] is
			// itemList[r * columnCount + c].
			int j = 0;
			for (int r = 0; r < itemTable.GetLength(0); ++r)
				for (int c = 0; c < itemTable.GetLength(1);++c, ++j)
					itemTable[r, c] = itemList[j];
		}


		/// <summary>
		/// Unbinds everything, then binds a full window of rows around topValue. LayoutListView
		/// always passes 0, so a fresh layout starts bound to the top rows.
		/// </summary>
		internal void Reset(List<ItemData> itemDataList, float topValue)
		{
			InvalidateAll(itemDataList);

			int showingFrom; int showingTo;	// 보여질 때의 아이템 출력 범위 (Pool 범위를 벗어날 수 없다)
			if (isAllVisible)
			{
				showingFrom = 0; showingTo = rowCount;
			}
			else
			{
				// Example with 20 rows: topValue 0 gives rows -1..4, clamped to 0..5; topValue 0.9
				// gives center 18 and rows 17..22, clamped to 15..20. The window always spans
				// rowCountPool rows, so each grid row maps to a distinct pool row.
				int centerRow = Mathf.RoundToInt(topValue * rowCount);
				showingFrom = centerRow - rowCountSlack;
				showingTo = centerRow + rowCountVisible + rowCountSlack;

				// 탑 밖으로 나가는 경우, 오른쪽 vs 왼쪽 선택 기준은 임의로 왼쪽
				// 바텀 밖으로 나가는 경우 오른쪽으로
				if (showingFrom < 0)
				{
					showingFrom = 0;
					showingTo = rowCountPool;
				}
				if (showingTo > rowCount)
				{
					showingTo = rowCount;
					showingFrom = rowCount - rowCountPool;
				}
			}

			for (int r = showingFrom; r < showingTo; ++r)
			{
				_ShowRow(itemDataList, r);
			}


			activeBeginRow = showingFrom;
			activeEndRow = showingTo;
		}


		/// <summary>
		/// Called every frame from the owner's Update; binds only the rows that entered the window
		/// since the last call.
		/// </summary>
		internal void Update(List<ItemData> itemDataList, float topValue)
		{
			if (isAllVisible)
				return;


			int centerRow = Mathf.RoundToInt(topValue * rowCount);
			int newActiveBeginRow = centerRow - rowCountSlack;
			int newActiveEndRow = centerRow + rowCountVisible + rowCountSlack;

			// 탑 밖으로 나가는 경우, 오른쪽 vs 왼쪽 선택 기준은 임의로 왼쪽
			// 바텀 밖으로 나가는 경우 오른쪽으로 Clamp
			if (newActiveBeginRow < 0)
			{
				newActiveBeginRow = 0;
				newActiveEndRow = rowCountVisible + 2 * rowCountSlack;
			}
			if (newActiveEndRow > rowCount)
			{
				newActiveEndRow = rowCount;
				newActiveBeginRow = rowCount - rowCountVisible - 2 * rowCountSlack;
			}


			// With no overlap, including right after InvalidateAll has set its sentinel range,
			// every row in the new window is bound afresh.
			bool completeChange = newActiveBeginRow >= activeEndRow || newActiveEndRow <= activeBeginRow;
			int i = 0;
			if (completeChange)
			{
				for (i = newActiveBeginRow; i < newActiveEndRow; ++i)
				{
					_ShowRow(itemDataList, i);
				}
				
			}
			else
			{
				// Only rows entering at the top or bottom are bound. Because the window is exactly
				// rowCountPool rows long, an entering row lands in the pool row of the row that
				// just left: moving from 0..5 to 1..6 binds row 5 into pool row 0, which held row
				// 0.
				for (i = newActiveBeginRow; i < activeBeginRow; ++i)
				{
					_ShowRow(itemDataList, i);
				}

				for (i = activeEndRow; i < newActiveEndRow; ++i)
				{
					_ShowRow(itemDataList, i);
				}

				// 행 단위로 재사용이기 때문에 별도로 처리할 무효화 행은 없다
			}

			activeBeginRow = newActiveBeginRow;
			activeEndRow = newActiveEndRow;
		}


		// UI 무효화 (ItemData.ui = null, 연결이 끊기므로 별도로 UI.HideShow(false))
		internal void InvalidateAll(List<ItemData> itemDataList)
		{
			int i = 0;
			for (i = 0; i < itemDataList.Count; ++i)
				itemDataList[i].ui = null;

			for (i = 0; i < rowCountPool; ++i)
				_InvalidateRow(i);

			// Sentinel empty range, with begin above and end below every row, so the next Update
			// always takes the complete-change path.
			activeBeginRow = int.MaxValue;
			activeEndRow = -1;
		}


		#region internal data

		int activeBeginRow;
		int activeEndRow;
		UnitInvenItem[,] itemTable;
		List<UnitInvenItem> itemList;

		#endregion


		#region internal methods


		// 행 데이터를 Pool에 맞게 무효화 & 비활성화
		private void _InvalidateRow(int row)
		{
			// Accepts grid or pool row numbers alike; InvalidateAll passes pool rows
			// 0..rowCountPool-1, which the modulo leaves unchanged.
			row %= rowCountPool;

			for (int powderColumn = 0; powderColumn < columnCount; ++powderColumn)
			{
				UnitInvenItem item = itemTable[row, powderColumn];
				item.Invalidate();

				GameObject itemGo = item.gameObject;
				if (itemGo.activeSelf)
					itemGo.SetActive(false);
			}
		}


		// 행 데이터 위치의 아이템을 화면에 출력 (Pool 의 해당 행에 열 순서대로 출력)
		private void _ShowRow(List<ItemData> itemDataList, int row)
		{
			// 그리드 행 인덱스
			if (row < 0 || row >= this.rowCount)
				return;

			// itemDataList 행 인덱스
			int dataRowIndex = row * this.columnCount;

			// 실 존재하는 데이터의 열 갯수, 컬럼 interval 기준으로 갯수
			int dataColumnCount = Mathf.Clamp(itemDataList.Count - dataRowIndex, 0, this.columnCount);

			// Pool 행 인덱스, Pool에서 데이터에 매치되는 행 인덱스
			int itemRowIndex = row % this.rowCountPool;

			// 데이터 갯수만큼 화면에 출력
			for (int col = 0; col < dataColumnCount; ++col)
			{
				// Example with 10 items and 4 columns: grid row 2 starts at data index 8, so it
				// binds 2 items into columns 0 and 1 of pool row 2 % rowCountPool, and the loop
				// below hides columns 2 and 3.
				UnitInvenItem item = itemTable[ itemRowIndex, col];
				item.SetItemData( itemDataList[ dataRowIndex + col] );
				if (!item.gameObject.activeSelf)
					item.gameObject.SetActive( true );
			}

			// 남는 부분 숨김 처리
			for (int col = dataColumnCount; col < this.columnCount; col++)
			{
				GameObject go = itemTable[itemRowIndex, col].gameObject;
				if (go.activeSelf)
					go.SetActive( false );
			}
		}


		#endregion
	}


	#endregion


	#region ListScrollHelper


	/// <summary>
	/// Derives the scroll position from geometry: it compares the panel's clip rectangle with the
	/// grid bounds given by LayoutListView, both in the panel's local space.
	/// </summary>
	internal struct ListScrollHelper
	{
		internal float scrollValue	{ get; private set; }
		internal float topValue		{ get; private set; }


		/// <summary>
		/// Must run before TrackScrollValue, since it supplies the panel, transforms and bounds. It
		/// falls back to a UIPanel on the drag panel's own object when dragPanel.panel is null, and
		/// resets both values to 0.
		/// </summary>
		internal void Prepare(UIDraggablePanel dragPanel, Transform listRoot, Bounds bounds)
		{
			panel		= dragPanel.panel;
			if (panel == null)
				panel	= dragPanel.gameObject.GetComponent<UIPanel>();

			panelXform	= panel.transform;
			listXform	= listRoot;

			itemListBounds = bounds;

			scrollValue = 0f;
			topValue	= 0f;
		}
		

		// 아이템 터치 상황에서는 스크롤 값 변경이 체크되지 않으므로 Update 주기마다 호출해 준다.
		internal void TrackScrollValue()
		{
			Bounds localBounds		= itemListBounds;
			// Moves the grid bounds, which LayoutListView expresses relative to the list root,
			// into panel-local space; pos is the lower-left corner and size the upper-right
			// corner.
			Vector3 offset			= panelXform.InverseTransformPoint( listXform.position );
			Vector2 pos				= localBounds.min + offset;
			Vector2 size			= localBounds.max + offset;

			Vector4 finalClip		= panel.clipRange;
			if (panel.clipping == UIDrawCall.Clipping.SoftClip)
			{
				Vector2 soft		= panel.clipSoftness;
				pos					-= soft;
				size				+= soft;
			}
			float hfHeight			= finalClip.w * 0.5f;
			// overTop is how far the content reaches below the clip's lower edge, and overBottom
			// how far it reaches above the clip's upper edge. After the division and clamp below,
			// each is a fraction of the content height.
			float overTop			= finalClip.y - hfHeight - pos.y;
			float overBottom		= size.y - hfHeight - finalClip.y;
			float readyHeight		= size.y - pos.y;


			overTop /= readyHeight;
			overBottom /= readyHeight;

			overTop = Mathf.Clamp01( overTop );
			overBottom = Mathf.Clamp01( overBottom );

			float totalOver = overTop + overBottom;
			// At the top overBottom is 0, so scrollValue is 0; at the bottom overTop is 0, so it
			// is 1. topValue is the fraction of content above the view. Ignoring softness, content
			// 1000 high with 300 above the clip and 7 rows gives 0.3 * 7 = 2.1, which
			// ListItemUiPool rounds to row 2.
			this.scrollValue = (totalOver > 0.001f) ? (1 - (overTop / totalOver)) : 0f;		// Vertical ScrollView 에 의존.
			this.topValue = overBottom;
		}


		#region internal data

		UnityEngine.Bounds itemListBounds;
		UIPanel panel;
		Transform panelXform;
		Transform listXform;

		#endregion
	}


	#endregion


	#endregion


	#region public delegates


	public delegate void UnitItemClickDelegate(ItemData item);

	public delegate void UnitItemMultiClickDelegate(ItemData item, bool select);

	/// <summary>
	/// Predicate tested on each entry in display order by FocusOnTargetItem.
	/// </summary>
	public delegate bool CheckTarget(ItemData itemData);

	/// <summary>
	/// Receives the UI bound to the focused entry when Update delivers a pending focus; it is null
	/// if that entry's row is not bound.
	/// </summary>
	public delegate void SelectTargetCallBack(UnitInvenItem targetUnit);


#endregion


	#region public member variables


	public UITable listView;
	public UnitInvenSortController sortController;


#endregion


	#region private member variables


	private ActivationOption mActOption = 0;
	private UnitFilter	mUnitFilter = 0;

	/// <summary>
	/// Both collections hold the same ItemData objects. The map gives lookup by serial; the list
	/// gives display order, is what sorting reorders, and is what the pool reads by index.
	/// </summary>
	private Dictionary<long, ItemData> mUnitInvenItemMap = new Dictionary<long, ItemData>();
	private List<ItemData> mUnitInvenItemList = new List<ItemData>();

	private	UnitItemClickDelegate		mOnItemClickDelegate		= null;
	private UnitItemMultiClickDelegate	mOnItemMultiClickDelegate	= null;

	public UnitInvenItem unitInvenItemTemplate = null;

	/// <summary>
	/// Set in Start. Until then ResetPosition does nothing and _FocusRow only records a scroll
	/// value.
	/// </summary>
	private bool isStarted = false;

	private UIDraggablePanel _parentPanel = null;
	/// <summary>
	/// Looked up lazily and cached; the drag panel is taken from listView's direct parent.
	/// </summary>
	private UIDraggablePanel parentPanel
	{
		get
		{
			if (_parentPanel == null)
				_parentPanel = listView.transform.parent.GetComponent<UIDraggablePanel>();
			return _parentPanel;
		}
	}

	private ListItemUiPool listItemUiPool;
	private ListScrollHelper listScrollHelper;
	private UIEmptyWidget emptyWidget;
	/// <summary>
	/// bCallback, selectCallBack and targetItem form one pending focus request. FocusOnTargetItem
	/// and FocusOnTargetCharacter arm it and Update consumes it; a new request overwrites one that
	/// has not fired yet.
	/// </summary>
	private bool bCallback = false;
	private SelectTargetCallBack selectCallBack = null;
	private ItemData targetItem = null;
	/// <summary>
	/// Scroll value from 0 at the top to 1 at the bottom, copied from ListScrollHelper each Update.
	/// _FocusRow also stores a target value here before Start.
	/// </summary>
	private float listScrollValue = 0f;
	private float listTopValue = 0f;

	#endregion


	#region messages


	/// <summary>
	/// Calls ResetPosition here because it was skipped while isStarted was false, then applies any
	/// scroll value that a focus request stored earlier.
	/// </summary>
	private void Start()
	{
		_DisableTable_Hack();
		isStarted = true;
		ResetPosition();
		if (listScrollValue != 0f)
			parentPanel.SetDragAmount(0f, listScrollValue, false);
    }


	#endregion


	#region public methods


	private void _DisableTable_Hack()
	{
		// 아이템 배치는 직접 계산하므로 UITable 은 사용하지 않는다.
		if (listView.enabled)
			listView.enabled = false;
	}


	#region 초기화 및 설정

	/// <summary>
	/// Adds entries without clearing existing ones. AddItem uses Dictionary.Add, which throws on a
	/// serial already present, so a second Initialize needs RemoveAllItem first. The four exclusion
	/// sources are merged into one set, so each owned character is checked once.
	/// </summary>
	public void Initialize(ActivationOption actOption, UnitFilter unitFilter, List<long> exceptSrls = null)
	{
		_DisableTable_Hack();

		mUnitFilter = unitFilter;
		mActOption	= actOption;

        	// 제외될 유닛의 시리얼들 준비
		HashSet<long> exceptSrlMap = new HashSet<long>();
		List<UserDB.UserOwnedCharacter> ownedCharList = UserDB.instance.GetAllUserOwnedCharacters();
        if ((mUnitFilter & UnitFilter.ExceptArrangedUnit) != 0)
        {
			List<long> arrangedList = UserDB.instance.GetAllCharacterSlotInfo();

            foreach (long srl in arrangedList)
            {
                exceptSrlMap.Add(srl);
            }
        }

        if ( (mUnitFilter & UnitFilter.ExceptTrainingUnit) != 0 )
        {
			List<UserDB.UserCharacterTraining> trainingList = UserDB.instance.GetAllUserCharacterTraining();

			foreach ( var training in trainingList )
			{
				exceptSrlMap.Add( training.characterSrl );
			}
        }

        if( ( mUnitFilter & UnitFilter.ExceptConsumptionLockUnit ) != 0 )
		{
			List<long> consumptionList = UserDB.instance.GetAllConsumptionLockCharacterSrl();

			foreach( long srl in consumptionList )
			{
				exceptSrlMap.Add( srl );
			}
		}


		if (exceptSrls != null)
		{
			foreach (long srl in exceptSrls)
			{
				exceptSrlMap.Add( srl );
			}
		}


		// add items
		foreach (UserDB.UserOwnedCharacter ownedChar in ownedCharList)
		{
			if (!exceptSrlMap.Contains( ownedChar.characterSerial ))
				AddItem(ownedChar.characterSerial);
		}

	
		if (sortController)
		{
			// OnSort() 을 위해서 sortcontroller가 Initialize 된 다음 이어야 한다. 이전에 불러오면 안됨.
			sortController.Initialize(OnSort);
		}
		else
		{
			// Without a sort controller, the list is laid out at once in the order
			// GetAllUserOwnedCharacters returned.
			LayoutListView();
		}
	}


	// charSrl 에 해당 하는 Data 를 공개.
	public ItemData GetInvenItemData( long charSrl )
	{
		if (mUnitInvenItemMap.ContainsKey( charSrl ))
			return mUnitInvenItemMap[charSrl];
		else
			return null;
	}

	// 현재 인벤에 등록된 유닛 총 갯수
	public int GetInvenItemCount()
	{
		return mUnitInvenItemMap.Count;
	}


	// 현재 선택된 유닛의 리스트를 가져온다 (List<UnitInvenItem> 형식)
	public List<ItemData> GetSelectedInvenItems()
	{
		List<ItemData> retObj = new List<ItemData>();

		// Outside MultiSelect mode an empty list is returned, even if some entries have selected
		// set.
		if ((mActOption & ActivationOption.MultiSelect) != 0)
		{
			for (int i = 0; i < mUnitInvenItemList.Count; ++i )
			{
				if (mUnitInvenItemList[i].selected)
					retObj.Add( mUnitInvenItemList[i] );
			}
		}

		return retObj;
	}


	/// <summary>
	/// Returns the live list, not a copy; its order changes with every sort.
	/// </summary>
	public IEnumerable<ItemData> GetAllInvenItems()
	{
		return mUnitInvenItemList;
	}


	// 전체 선택 (AUTO 선택 기능)
	public void SelectAllInvenItems( bool select )
	{
		// Uses SetSelectedForceWithUi so that bound UIs update too; entries already in the wanted
		// state are skipped.
		if ( ( mActOption & ActivationOption.MultiSelect ) != 0 )
		{
			for ( int i = 0; i < mUnitInvenItemList.Count; ++i )
			{
				if ( mUnitInvenItemList[i].selected != select )
					mUnitInvenItemList[i].SetSelectedForceWithUi( select );
			}
		}
	}

	// 개별 아이템 단위 선택시 호출 될 델리게이트 등록
	public void SetItemClickDelegate(UnitItemClickDelegate del)
	{
		mOnItemClickDelegate = del;
	}


	// 다중 선택모드: 개별 아이템 단위 선택시 호출 될 델리게이트 등록
	public void SetMultiClickDelegate( UnitItemMultiClickDelegate del )
	{
		mOnItemMultiClickDelegate = del;
	}


	// 유닛 추가
	// 정렬 상태 유지하지 않음: 만약 정렬된 상태라면 아이템 추가이 끝난 후에 정렬을 재수행 해야 됨
	// 스크롤 상태 유지하지 않음: 아이템이 추가되어도 스크롤 뷰는 현 상태를 유지함. 정리가 필요한 경우 Refresh 해 줄 것.
	public void AddItem(long characterSrl)
	{
		// Created with no UI bound and no grid position; nothing is shown until a layout runs.
		ItemData data = new ItemData( characterSrl, null );
		mUnitInvenItemMap.Add( characterSrl, data );
		mUnitInvenItemList.Add( data );
    }


	// 유닛 제거
	// 정렬 상태 유지하지 않음: 만약 정렬된 상태라면 아이템 제거이 끝난 후에 정렬을 재수행 해야 됨
	// 스크롤 상태 유지하지 않음: 아이템이 변경되어도 스크롤 뷰는 현 상태를 유지함. 정리가 필요한 경우 Refresh 해 줄 것.
	public void RemoveItem(ItemData item)
	{
		// List.Remove matches by reference, so this must be the instance held in the list. The
		// pool and layout stay as they are until Refresh.
		mUnitInvenItemMap.Remove(item.characterSerial);
		mUnitInvenItemList.Remove(item);

		// 인벤 확장 UI를 가진 컨트롤러 라면
		InvenExpandUI invenExpandUI = GetComponentInChildren<InvenExpandUI>();
		if (invenExpandUI != null)
		{
			invenExpandUI.Refresh();
		}
	}


	// 유닛 제거
	public void RemoveItem(long characterSrl)
	{
		// Serials that are not in the inventory are ignored.
		if (mUnitInvenItemMap.ContainsKey( characterSrl ))
			RemoveItem( mUnitInvenItemMap[characterSrl] );
	}


	// 아이템 변동 사항이 반영된 Refresh 수행.
	// resort 를 false 로 할 경우, 리소트 없이 아이템 갯수 변경에 대한 Refresh 만 수행
	public void Refresh(bool resort = true)
	{
		// With resort and a controller, layout is left to the controller's ReSort. Without a
		// controller, or with resort false, the current order is laid out directly.
		if (resort && sortController != null)
		{
			sortController.ReSort();
		}
		else
		{
			LayoutListView();
		}

	}


	// 위치 리셋.
	public void ResetPosition()
	{
		if (!isStarted)
			return;

		parentPanel.relativePositionOnReset = new Vector2( 0f, 0f );
		parentPanel.ResetPosition();
    }


	// 특정 유닛이 위치한 행으로 스크롤 한다.
	public void FocusItem(ItemData itemData)
	{
		int itemIndex = mUnitInvenItemList.IndexOf(itemData);
		// Indexes below 8 cause no scroll; in the four-column layout these are the first two rows.
		// So does -1, for an entry not in the list. The guard also keeps rowCount at 3 or more, so
		// the division in _FocusRow has a nonzero denominator.
		if (itemIndex < 8)
			return;

		_FocusRow( itemIndex / listItemUiPool.columnCount );
	}


	private void _FocusRow(int rowIndex)
	{
		// Maps the row to a 0..1 drag amount: row 5 of 11 rows gives 5 / 10 = 0.5.
		float newListScrollValue = (float)rowIndex / (float)(listItemUiPool.rowCount - 1);

		// Before Start only the value is stored; LayoutListView puts it back after its layout
		// pass, and Start applies it after its position reset.
		if (!isStarted)
			listScrollValue = newListScrollValue;
		else
			parentPanel.SetDragAmount(0f, newListScrollValue, false);
	}


	// List UI 갱신
	private void LayoutListView()
	{
		float orgListScrollValue = listScrollValue;
		listScrollValue = 0;

        #region 유닛 리스트 정렬
        // Fixed four columns. rowCount rounds up, so 10 items give 3 rows with 2 items in the last
        // row.
        const int columnCount = 4;
		
		int rowCount = Mathf.CeilToInt((float)mUnitInvenItemList.Count / (float)columnCount);

		Vector2 itemSize		= new Vector2( 103f, 141f );	// 새 프리팹 사이즈 기준
		Vector2 itemInterval	= new Vector2( 0.5f, 0.5f );
		// centEx moves each position from a cell's top-left corner to its center: half a cell
		// right and half a cell down.
		Vector2 centEx			= new Vector2( itemSize.x * 0.5f, itemSize.y * -0.5f );	// ex) 0,0 기준 양수,음수만 표현한 중심점 1칸
		Vector2 itemMove		= itemSize + itemInterval;

		int leftFocused = 0;
		int columnFocused = 0;
		// leftFocused counts the items placed in earlier rows. Example: index 5 is row 1, column
		// 1, at (1 * 103.5 + 51.5, -1 * 141.5 - 70.5) = (155, -212).
		for (int row = 0; row < rowCount; ++row, leftFocused += columnFocused)
		{
			columnFocused = Mathf.Min(columnCount, mUnitInvenItemList.Count - leftFocused);
			for (int column = 0; column < columnFocused; ++column)
			{
				Vector2 localPosition = itemMove;
				localPosition.Scale(new Vector2(column, -row));
				localPosition += centEx;

				mUnitInvenItemList[leftFocused + column].localPosition = localPosition;
			}
		}

		// 그리드 값으로 필요한 Listview 의 크기 계산
		float gridWidth	= Mathf.Max( columnCount * itemSize.x + (columnCount - 1) * itemInterval.x, 0f);	
		// With no items the raw height is -0.5, which Max turns into 0; four columns always give a
		// width of 413.5.
		float gridHeight = Mathf.Max( rowCount * itemSize.y + (rowCount - 1) * itemInterval.y, 0f);
		
		// Scrollview anchor 와 pivot 이 통일 되기 때문에 ( Center ) local position 값이 항상 초기 상태, listView.transform.parent
		Vector3 boundsCenter	= new Vector3( 0.0f, -gridHeight, 0f );
		Vector3 boundsSize		= new Vector3( gridWidth, 0.0f, 0f );
		// A zero-size box at (0, -gridHeight), grown to include (gridWidth, 0), spans x
		// 0..gridWidth and y -gridHeight..0, the area the item positions fall in.
		Bounds itemListBounds	= new Bounds( boundsCenter , Vector3.zero);
		itemListBounds.Encapsulate(boundsSize);

		// listView 의 현재 좌표 중심으로 계산
		Transform listXform		= listView.transform;
		Vector3 center			= listXform.localPosition + itemListBounds.center;
		Vector3 scale			= itemListBounds.size;
		scale.z = 1f;

		// The empty widget is created once under the list's parent, then re-centered and rescaled
		// to the full grid on every layout, whatever the pool currently shows.
		if (emptyWidget == null)
		{
			GameObject emptyWidgetGo = NGUITools.AddChild(  listView.transform.parent.gameObject );
			emptyWidgetGo.name		= "_EmptyWidget";
			emptyWidget				= emptyWidgetGo.AddComponent<UIEmptyWidget>();
		}
		emptyWidget.pivot = UIWidget.Pivot.Center;

		Transform emptyWidgetXform	= emptyWidget.transform;
		emptyWidgetXform.localPosition		= center;
		emptyWidgetXform.localScale			= scale;


		// Rebinds the scroll helper to the new bounds and resets its values to 0.
		listScrollHelper.Prepare(parentPanel, listView.transform, itemListBounds);

		// reserve item pool item
		const int rowCountVisible = 3;
		const int rowCountSlack = 1;

		GameObject listParent = listView.gameObject;
		GameObject prefab = unitInvenItemTemplate.gameObject;
		// At most 5 pooled rows, 20 item objects, exist however many characters are listed. Reset
		// binds from the top, and the next Update rebinds for the panel's actual position.
		listItemUiPool.Reserve(	columnCount, rowCount, rowCountVisible, rowCountSlack,
								listParent, prefab, this );

		listItemUiPool.Reset(mUnitInvenItemList, 0F);


        #endregion 유닛 리스트 정렬


		listScrollValue = orgListScrollValue;
		ResetPosition();
	}

	
	// 특정 인벤 아이템 UI에 대한 리프레쉬
	public void RefreshInvenItem(long characterSrl)
	{
		// Only entries already in the inventory are refreshed; unknown serials are ignored.
		if (mUnitInvenItemMap.ContainsKey( characterSrl ))
			mUnitInvenItemMap[characterSrl].Refresh();
	}

#endregion 초기화 및 설정



	#region 정렬

	/// <summary>
	/// Handed to the sort controller as its callback. Unrecognized sort types return without
	/// sorting or relayout; otherwise the shared list is sorted in place and laid out again. revers
	/// selects SortReverse, which makes the primary key ascending.
	/// </summary>
	public void OnSort(UnitInvenSortController.SortType sortType, bool revers = false)
	{
		List<ItemData> targetItemDataList = mUnitInvenItemList;

		ItemDataCompareBase comp = null;
		if (sortType == UnitInvenSortController.SortType.CharGrade)
		{
			comp = new ItemDataCompareGrade();
		}
		else if( sortType == UnitInvenSortController.SortType.CharStrength )
		{
			comp = new ItemDataCompareStrengthGrade();
		}
		else if (sortType == UnitInvenSortController.SortType.CharLevel)
		{
			comp = new ItemDataCompareLevel();
		}
		else if (sortType == UnitInvenSortController.SortType.CharClass)
		{
			comp = new ItemDataCompareClass();
		}
		else if ( sortType == UnitInvenSortController.SortType.CharAcquire )
		{
			comp = new ItemDataCompareAcquire();
		}
		else if ( sortType == UnitInvenSortController.SortType.CharPower )
		{
			comp = new ItemDataCompareStat( eStatType.Power );
		}
		else if ( sortType == UnitInvenSortController.SortType.CharDefence )
		{
			comp = new ItemDataCompareStat( eStatType.Defence );
		}
		else if ( sortType == UnitInvenSortController.SortType.CharSpeed )
		{
			comp = new ItemDataCompareStat( eStatType.Speed );
		}
		else if ( sortType == UnitInvenSortController.SortType.CharMass )
		{
			comp = new ItemDataCompareStat( eStatType.Mass );
		}


		if (comp == null)
			return;


		if (revers)
		{
			targetItemDataList.Sort(comp.SortReverse);
		}
		else
		{
			targetItemDataList.Sort(comp.Sort);
			
		}

		LayoutListView();
	}

	#endregion Sorting


	/// <summary>
	/// When both flags are set, the single-click delegate runs first and the toggle follows. The
	/// multi-click delegate gets item.selected as read after the toggle.
	/// </summary>
	public void OnUnitItemClicked(ItemData item)
	{
		if ((mActOption & ActivationOption.SingleSelect) != 0)
		{
			if (mOnItemClickDelegate != null)
				mOnItemClickDelegate(item);
		}

		if ((mActOption & ActivationOption.MultiSelect) != 0)
		{
			item.ToggleSelectedWithUi();		// UI 표시 갱신 지원

			// 다중 선택 선택 감지
			if (mOnItemMultiClickDelegate != null)
				mOnItemMultiClickDelegate(item, item.selected);
		}
	}


	/// <summary>
	/// Order matters here. Scroll is measured first, then the pool binds rows for that position,
	/// and only then does a pending focus callback fire, so the UI it passes reflects this frame's
	/// bindings.
	/// </summary>
	private void Update()
	{
		listScrollHelper.TrackScrollValue();
		listScrollValue = listScrollHelper.scrollValue;
		listTopValue = listScrollHelper.topValue;
		listItemUiPool.Update(mUnitInvenItemList, listTopValue);

		if ( bCallback && selectCallBack != null && targetItem != null )
		{
			selectCallBack( targetItem.ui );
			bCallback		= false;
			selectCallBack	= null;
			targetItem		= null;
		}
	}


	/// <summary>
	/// Clears both collections and hides every pooled row. No layout runs, so the scroll bounds and
	/// empty widget keep their previous size until the next layout.
	/// </summary>
	public void RemoveAllItem()
	{
		mUnitInvenItemMap.Clear();
		mUnitInvenItemList.Clear();

		listItemUiPool.InvalidateAll(mUnitInvenItemList);
	}


	/// <summary>
	/// Without preferArrangedUnit, the first match in display order wins. With it, the scan stops
	/// at the first arranged match, and if no match is arranged the last match is returned.
	/// Example: matches A (not arranged), B (arranged), C give B; if B were not arranged, C.
	/// </summary>
	public ItemData FocusOnTargetItem( CheckTarget checkfuc, SelectTargetCallBack selectTargetCallBack, bool preferArrangedUnit = false )
	{
		ItemData foundTarget = null;

		if (checkfuc == null) return null;

		foreach ( ItemData item in mUnitInvenItemList )
		{
			if ( checkfuc( item ) )
			{
				foundTarget = item;
				if (preferArrangedUnit)
				{
					// 편성된 유닛을 먼저 잡는다.
					if (foundTarget.isArranged)
						break;
				}
				else
				{
					break;
				}
			}
		}


		if ( null != foundTarget )
		{
			// Scrolls now and arms the pending callback, which Update fires once.
			FocusItem( foundTarget );

			bCallback		= true;
			selectCallBack	= selectTargetCallBack;
			targetItem		= foundTarget;
		}


		return foundTarget;
	}

	/// <summary>
	/// Linear scan in display order for the serial. A miss returns null and leaves any pending
	/// callback as it was.
	/// </summary>
	public ItemData FocusOnTargetCharacter( long characterSrl, SelectTargetCallBack selectTargetCallBack )
	{
		ItemData foundTarget = null;

		foreach ( ItemData item in mUnitInvenItemList )
		{
			if( item.characterSerial == characterSrl )
			{
				foundTarget = item;
				break;
			}
		}

		if ( null != foundTarget )
		{
			FocusItem( foundTarget );

			bCallback		= true;
			selectCallBack = selectTargetCallBack;
			targetItem = foundTarget;
		}

		return foundTarget;
	}

	/// <summary>
	/// 반드시 GC 주의.
	/// 임시로 캐쉬된 데이터임으로 상시 리프레싱됨을 주의.
	/// </summary>
	/// <returns>The unit inven item list.</returns>
	public List<ItemData> GetUnitInvenItemList()
	{
		// The same live list that GetAllInvenItems returns.
		return mUnitInvenItemList;
	}

#endregion public methods
}
