/*
 * Shows the gold or silver drop-box counter, picking its total purely from the GameObject name:
 * "GoldBox" reads UserDB.instance.resultDropBoxGold and "SilverBox" reads resultDropBoxSilver.
 * Counting moves the shown count one step toward that total for each arriving box. FinishCount
 * jumps straight to the total.
 */
using UnityEngine;

public class DropBoxCount : MonoBehaviour {

	public int count =0;
	
    private UILabel countLabel;
    
    public void Start()
    {
        // The label may be absent, so every later write to it is guarded.
        countLabel = GetComponentInChildren<UILabel>();
    }

    /// <summary>
    /// Does nothing once count equals the total. With a total of 3 and count 1, one call shows 2.
    /// Any other object name is ignored.
    /// </summary>
    public void Counting()
    {
        if( gameObject.name == "GoldBox" && count != UserDB.instance.resultDropBoxGold)
        {
            ShowCounting();
        }
        if( gameObject.name == "SilverBox" && count != UserDB.instance.resultDropBoxSilver)
        {
            ShowCounting();
        }
    }
	   
	public void ShowCounting()
	{
		if( gameObject.name == "GoldBox")
        {
            if ( count < UserDB.instance.resultDropBoxGold ) 
            {
                ++count;
                if( countLabel )
                    countLabel.text = count.ToString();
            }
        }
        if( gameObject.name == "SilverBox")
        {
            if ( count < UserDB.instance.resultDropBoxSilver ) 
            {
                ++count;
                if( countLabel )
                    countLabel.text = count.ToString();
            }
        }
	}
    
    /// <summary>
    /// Use this to skip the step-by-step count and show the final total at once.
    /// </summary>
    public void FinishCount()
    {
		if( gameObject.name == "GoldBox")
        {
            count = UserDB.instance.resultDropBoxGold;
            if( countLabel )
                countLabel.text = count.ToString();
        }
        if( gameObject.name == "SilverBox")
        {
            count = UserDB.instance.resultDropBoxSilver;
            if( countLabel )
                countLabel.text = count.ToString();
        }
    }   
}
