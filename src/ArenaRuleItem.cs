/*
 * Sets a rule row's label text and logs the label's resulting relative size.
 */
using UnityEngine;

public class ArenaRuleItem : MonoBehaviour
{
	public UILabel label;

	public void Init(string str)
	{
		label.text = str;
        CommonTools.Log(label.relativeSize.ToString());
	}
    
    public void GetSize()
    {
        
    }
}
