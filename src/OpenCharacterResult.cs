/*
 * Shows the characters just opened, read from MemPlayerPrefs. Several ids go to the multi-result
 * view with the newly obtained list; a single id opens the single result UI, whose close returns
 * to the previous scene. Both exits stop recording and restart music first.
 */
using UnityEngine;
using System.Collections.Generic;
public class OpenCharacterResult : MonoBehaviour {
	
    public MultiCharacterResultUI multiOpenResultUI;
    public UILabel title;

    private List<long> _openCharacterList = new List<long>();

	// Use this for initialization
	void Start () 
	{
        _openCharacterList = (List<long>)MemPlayerPrefs.instance.GetObject( "Open Character List" );

		// 신규 획득 캐릭터 목록
		List<long> newGetList = MemPlayerPrefs.instance.GetObject<List<long>>( "Open Character List New Get" );

        // With no stored list, Start returns before the title is set.
        if (_openCharacterList == null)
        {
            return;
        }

        if (_openCharacterList.Count > 1)
        {
			multiOpenResultUI.UpdateCharacterList(_openCharacterList, newGetList);
        }
        else
        {
            multiOpenResultUI.gameObject.SetActive(false);
            CharacterResultUI.SetCloseDelegate(OnCloseResult);
            CharacterResultUI.ShowCompositionUI(_openCharacterList[0], 0);
		}

        title.text = Localization.instance.Get("OPENCHARRESULT_TITLE");
	}

    void OnCloseResult()
    {
        OpenRecInstance.instance.AutoStopRecording();
		
		BGMPlayer.PlayMusic();
		
        CommonTools.BackToLastLevel();
    }

    public void OnUnitmgrBtnClick()
    {
        OpenRecInstance.instance.AutoStopRecording();
		
		BGMPlayer.PlayMusic();
		
        CommonTools.LoadLevel("UnitMgrScene",false);
    }
}
