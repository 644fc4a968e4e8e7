/*
 * Edits the filter settings used when selling units through four groups of checkboxes: one grade
 * inclusion group and three exclusion groups. Each group is bound to a list of checked indices in
 * a UnitFilterParam. Awake loads the stored parameters and builds one FilterGroupUi per group from
 * child paths and localization keys. Show copies the stored indices onto the checkboxes;
 * SaveAndGetParam copies the checkboxes back, saves and returns the parameters. Groups and
 * _filterParam.groupS are matched by position, so the order of initParamS must follow that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSellingFilterPopup : MonoBehaviour
{
	private UnitFilterParam _filterParam;
	private List<FilterGroupUi> filterGroupUiS;

	// interface
	public UnitFilterParam SaveAndGetParam()
	{
		// from UI
		for (int i = 0; i < filterGroupUiS.Count; i += 1)
		{
			// UI group i writes into groupS[i], so groupS needs at least as many lists as there
			// are UI groups.
			filterGroupUiS[i].Save(_filterParam.groupS[i]);
		}

		// save
		_filterParam.Save();

		// action
		return _filterParam;
	}

	public void Show()
	{
		// show
		gameObject.SetActive(true);

		// from data
		for (int i = 0; i < filterGroupUiS.Count; i += 1)
		{
			// Load first unchecks every box, so changes made in an earlier Show and not saved
			// through SaveAndGetParam are discarded.
			filterGroupUiS[i].Load(_filterParam.groupS[i]);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	// internal
	internal struct FilterGroupUi
	{
		/// <summary>
		/// Each access through the List indexer yields a copy of this struct. That still works,
		/// because Load and Save change only the shared checkbox objects and the list passed in,
		/// never this field after Init.
		/// </summary>
		internal List<UICheckbox> checkBoxeS;
		
		internal void Init(Transform popupXform, InitParam initParam)
		{
			var group = popupXform.Find(initParam.path);

			var titleLabel = group.Find("Title").GetComponent<UILabel>();
			titleLabel.text = Localization.Localize(initParam.titleKey);

			var listParent = group.Find("List");
			// One checkbox per child of List, in child order; a child's index is the value stored
			// in the filter lists, and checkKeyS needs one key per child.
			checkBoxeS = new List<UICheckbox>(listParent.childCount);
			for (int i = 0; i < listParent.childCount; i += 1)
			{
				var child = listParent.GetChild(i);
				var checkBox = child.GetComponent<UICheckbox>();
				checkBox.isChecked = false;
				checkBoxeS.Add(checkBox);

				var checkLabel = child.Find("Label").GetComponent<UILabel>();
				checkLabel.text = Localization.Localize(initParam.checkKeyS[i]);
			}
		}

		internal void Load(List<int> checkS)
		{
			// reset
			for (int i = 0; i < checkBoxeS.Count; i += 1)
			{
				checkBoxeS[i].isChecked = false;
			}

			for (int i = 0; i < checkS.Count; i += 1)
			{
				try
				{
					// An index listed twice simply checks the same box again.
					checkBoxeS[checkS[i]].isChecked = true;
				}
				catch
				{
					// 범위 밖이라면 무시
				}
			}
		}

		internal void Save(List<int> checkS)
		{
			// The list is cleared and refilled in place, so groupS keeps the same list objects.
			// Example: boxes 0 and 2 checked gives [0, 2].
			checkS.Clear();

			for (int i = 0; i < checkBoxeS.Count; i++)
			{
				var checkBox = checkBoxeS[i];
				if (checkBox.isChecked)
				{
					checkS.Add(i);
				}
			}
		}

		public struct InitParam
		{
			public string path;
			public string titleKey;
			public string[] checkKeyS;

			/// <summary>
			/// The params argument lets the checkbox label keys follow the title key in checkbox
			/// order.
			/// </summary>
			public InitParam(string path, string titleKey, params string[] keyS)
			{
				this.path = path;
				this.titleKey = titleKey;
				this.checkKeyS = keyS;
			}
		}
	}

	void Awake()
	{
		_filterParam = new UnitFilterParam();
		// Loaded before the groups are built, so Show and SaveAndGetParam always have stored lists
		// to work on.
		_filterParam.Load();

		var initParamS = new FilterGroupUi.InitParam[]
		{
			new FilterGroupUi.InitParam("Contents/Inclusion/Grade", 
			                            "SELL_FILTER_INCLUSION_GRADE",
			                            "SELL_FILTER_INCLUSION_GRADE_1",
			                            "SELL_FILTER_INCLUSION_GRADE_2",
			                            "SELL_FILTER_INCLUSION_GRADE_3",
			                            "SELL_FILTER_INCLUSION_GRADE_4",
			                            "SELL_FILTER_INCLUSION_GRADE_5"),
			new FilterGroupUi.InitParam("Contents/Exclusion/Material",
			                            "SELL_FILTER_EXCULSION_MATERIAL",
			                            "SELL_FILTER_EXCULSION_MATERIAL_STRENGTHEN",
			                            "SELL_FILTER_EXCULSION_MATERIAL_EVOLUTION"),
			new FilterGroupUi.InitParam("Contents/Exclusion/Fairy",
			                            "SELL_FILTER_EXCULSION_FAIRY",
			                            "SELL_FILTER_EXCULSION_FAIRY_EXP",
			                            "SELL_FILTER_EXCULSION_FAIRY_STRENGTHEN",
			                            "SELL_FILTER_EXCULSION_FAIRY_EVOLUTION"),
			new FilterGroupUi.InitParam("Contents/Exclusion/Etc",
			                            "SELL_FILTER_EXCULSION_ETC",
			                            "SELL_FILTER_EXCULSION_ETC_STRENTHEN",
			                            "SELL_FILTER_EXCULSION_ETC_EQUIPPED"),
		};

		filterGroupUiS = new List<FilterGroupUi>(initParamS.Length);
		for (int i = 0; i < initParamS.Length; i += 1)
		{
			var filterGroupUi = new FilterGroupUi();
			filterGroupUi.Init(transform, initParamS[i]);
			filterGroupUiS.Add(filterGroupUi);
		}
	}
}
