/*
 * Holds the current sort type and direction for the unit inventory and passes each change to the
 * OnSort delegate given to Initialize; before that, Sort and ReSort do nothing. Changes come from
 * clicks on UnitInvenSortItem buttons or from a popup list, whose ORDER_BY_ strings are mapped to
 * and from SortType. Only the type is saved to PlayerPrefs, so the direction restarts as not
 * reversed.
 */
using System;
using UnityEngine;



public class UnitInvenSortController : MonoBehaviour
{
	public UnitInvenSortItem[] sortItems;

    public delegate void OnSort(UnitInvenSortController.SortType sortType, bool revers = false);
    public enum SortType
    { 
        CharGrade = 0,
        CharStrength,
        CharLevel,
        CharClass,
        CharAcquire,
        CharPower,
        CharDefence,
        CharSpeed,
        CharMass
    }

    OnSort mSortDelegate;
    private SortType mCurrentSortType;
    private bool mRevers = false;
    private bool bInitSort=false;

    private string inasc;
    private string desc;

	public void Awake(){
		inasc = Localization.instance.Get("INASCENDING");
		desc = Localization.instance.Get("DESCENDING");
	}

    public void Initialize(OnSort onSort)
    {
        mSortDelegate = onSort;

        // Restores the last saved type, with CharGrade as the default.
        mCurrentSortType = (SortType) PlayerPrefsWrapper.GetInt("UnitInventory_SortType", (int) SortType.CharGrade);

        mRevers = false;

        foreach(UnitInvenSortItem item in sortItems)
        {
            UIEventListener.Get(item.gameObject).onClick += OnItemClick;
            // Naming each button after its SortType lets FindChild below and OnItemClick match
            // buttons by name.
            item.name = item.sortType.ToString();
        }

        var default_transform = transform.FindChild(mCurrentSortType.ToString());
		if( null != default_transform )
        	default_transform.GetComponent<UnitInvenSortItem>().Select(mRevers);
		
		var sort_list = transform.FindChild("UnitInvenSortList");
		if( null != sort_list )
		{
			// With a popup present, the saved sort is applied through its selection instead of a
			// direct Sort call. bInitSort makes SortBySelectedOrderAndChangeLabelText reuse the
			// stored type and direction, and Update clears the flag on the next frame.
			bInitSort = true;
			sort_list.GetComponent<UIPopupListTransMod>().selection = SortOrder(mCurrentSortType);
		}
		else
			Sort(mCurrentSortType, mRevers);
    }

    void OnItemClick(GameObject selectedObject)
    {
        foreach (UnitInvenSortItem item in sortItems)
        {
            if (selectedObject.name != item.name)
                item.UnSelect();
        }

        UnitInvenSortItem invenSortItem = selectedObject.GetComponent<UnitInvenSortItem>();
        // Clicking the active button flips the direction, while another button starts with revers
        // false.
        if (invenSortItem.sortType == mCurrentSortType)
        {
            invenSortItem.Select(!mRevers);
            Sort(invenSortItem.sortType, !mRevers);
        }
        else
        {
            invenSortItem.Select(false);
            Sort(invenSortItem.sortType);
        }

    }
	
	public void SortBySelectedOrderAndChangeLabelText(string order){
		
		if( string.IsNullOrEmpty(order) ){
			CommonTools.LogError("order is null or empty.");
			return;
		}
		
		SortType sortType;
		bool revers = false;

		if( bInitSort ){
			sortType = mCurrentSortType;
			revers = mRevers;
		}
		else{
			sortType = GetSortType(order);
			// Picking the current type again while it is not reversed reverses it; any other pick
			// is not reversed. For example, with CharLevel active and mRevers false,
			// "ORDER_BY_LEVEL" gives true, and picking it once more gives false.
			revers  = sortType == mCurrentSortType && mRevers == false;
		}

		Sort( sortType, revers );
		ChangeLabelText( revers );
	}

	void Update(){
		bInitSort = false;
	}
	
	void ChangeLabelText(bool reverse){
		
		var valueString = reverse ? inasc : desc;
		var label = transform.FindChild("UnitInvenSortList/Label");
		if( null != label )
		{
			var uiLabel = label.GetComponent<UILabel>();
			// Replaces any direction word already at the end of the text with the current one.
			var baseText = uiLabel.text;
			if( !string.IsNullOrEmpty(inasc) && baseText.EndsWith(inasc) )
				baseText = baseText.Substring(0, baseText.Length - inasc.Length);
			else if( !string.IsNullOrEmpty(desc) && baseText.EndsWith(desc) )
				baseText = baseText.Substring(0, baseText.Length - desc.Length);
			uiLabel.text = baseText + valueString;
		}

	}

    // revers = true가 오름차순
    public void Sort(SortType type, bool revers = false)
    {
        if (mSortDelegate == null)
            return;

        mCurrentSortType = type;
        mRevers = revers;

        PlayerPrefsWrapper.SetInt("UnitInventory_SortType", (int) mCurrentSortType);
        mSortDelegate(mCurrentSortType, revers);
    }

    public void ReSort()
    {
        if (mSortDelegate == null)
            return;

        mSortDelegate(mCurrentSortType, mRevers);
    }
	
	private string SortOrder(int n){ return SortOrder((SortType)n); }
	
	private string SortOrder(SortType sortType){
		var text = sortType.ToString();
		// Drops the four-character "Char" prefix, so CharAcquire becomes "ORDER_BY_ACQUIRE".
		var orderText = text.Substring(4, text.Length-4 );
		if ( string.IsNullOrEmpty(orderText) )
			return string.Empty;
		
		return "ORDER_BY_" + orderText.ToUpper();
	}
	
	private SortType GetSortType(string str){
		var tag = "ORDER_BY_";
		// Inverse of SortOrder: "ORDER_BY_LEVEL" becomes "Char" + "L" + "evel" = "CharLevel".
		// Enum.Parse throws ArgumentException when the result names no SortType.
		var opt = str.Substring(tag.Length, str.Length - tag.Length); 
		opt = "Char" + opt.Substring(0,1).ToUpper() + opt.Substring(1, opt.Length-1).ToLower();
		
		return (SortType)Enum.Parse(typeof(SortType), opt);
	}

}
