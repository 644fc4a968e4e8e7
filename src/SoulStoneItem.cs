/*
 * Shows one character's soul stone entry: Init sets a grey illustration, a description, a
 * current/required count, the class icon, the grade and a progress bar, and remembers the
 * character id. A click asks to summon when enough stones are held, and otherwise opens a
 * character discover panel. Confirming sends a summon request with input locked. The result
 * handler unlocks input, stores the new stone count and owned character, and loads the result
 * scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class SoulStoneItem : MonoBehaviour 
{
    public UITexture illust;       
    public UISprite classicon;
    public UILabel desc;
    public UILabel count;
    public UISprite progress;
    public ClassGrade classGrade;
    /// <summary>
    /// curerentsoulstone stays 0 when the user has no entry for the character; maxwidth is the full
    /// bar width in scale units.
    /// </summary>
    int curerentsoulstone = 0, maxwidth = 228;  
	int characterid = -1; 

	// Use this for initialization
	public void Init (GameDB.CharacterInfo info) 
    { 
        SetCharacterIllust(info.illust, new Color32(128, 128, 128, 255));
        desc.text = string.Format( Localization.instance.Get("SOULSTONE_ITEM_DESC"), info.name );

        if(UserDB.instance.soulstoneinfo.ContainsKey(info.characterID))
        {            
            curerentsoulstone = UserDB.instance.soulstoneinfo[info.characterID]; 
        }

        // The count turns yellow only when it exceeds the requirement; an exact match stays white.
        if(curerentsoulstone > info.soulstone_count)
        {
    		count.text = string.Format("[FFFF00]{0}[-]/[FFFFFF]{1}[-]", curerentsoulstone, info.soulstone_count);
        }
        else 
		{
			count.text = string.Format("[FFFFFF]{0}[-]/[FFFFFF]{1}[-]", curerentsoulstone, info.soulstone_count);
		}

        // The icon sprite name ends with the class's integer value.
        classicon.spriteName = "Unit_CharacInfo_ClassIcon_" + ((int)info.classType);
        classGrade.UpdateGrade(info.grade);
            
        SetProgress(info);
		
		characterid = info.characterID; 

	}

    void SetCharacterIllust( string illustName , Color32 color)
    {
        if( illustName == null )
            illust.enabled = false;
        else
        {
            illust.enabled = true;
            illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
            illust.color = color;
        }
    }

    void SetProgress(GameDB.CharacterInfo info)
    {         
        // Uses the complete gauge once the current count reaches the requirement.
        progress.spriteName = curerentsoulstone < info.soulstone_count?"progress_gauge":"progress_gauge_complete";           
		// For example, 15 of 30 stones gives a width of 114, while 45 of 30 is clamped to 228; a
		// width of 0 hides the bar.
		float f = maxwidth * ((float)curerentsoulstone/(float)info.soulstone_count);
		f = f > maxwidth ? maxwidth : f;
		f = f < 0 ? 0 : f;
		if(f > 0)
		{			
			progress.enabled = true;
			progress.transform.localScale = new Vector3(f, progress.transform.localScale.y, 1);         
		}
		else
		{
			progress.enabled = false;
		}
    }              

    void OnClickItem()
    {
        GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characterid);
        // Looks the character up again by the id stored in Init.
        if (info != null && curerentsoulstone >= info.soulstone_count) 
        {
            CommonTools.MessageBox(Localization.instance.Get("SOULSTONE_SUMMONYN"), 
                UIPopupType.YN,
                OnConfirmSummon);   
        } 
        else 
        {
			GameObject root = GameObject.Find("UI Root (2D)");
			GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(characterid);
			UnityEngine.Object prefab = Resources.Load("Prefabs/UI/DiscoverPanelChar");
			GameObject discoverPanel = CommonTools.AddChild(root, prefab as GameObject, true);
			// Keeps the panel's x and y and sets its z to -50.
			discoverPanel.transform.localPosition = new Vector3(discoverPanel.transform.localPosition.x, discoverPanel.transform.localPosition.y, -50);
			DiscoverChar discover = discoverPanel.GetComponent<DiscoverChar>();
			discover.SetDefault(GiftType.SOULSTONE);
			discover.UpdateInfo(GiftType.CHARACTER, characterid, character.grade, null );

        } 

		if (ConditionalTutorialController.IsActive())
		{
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.SelectSoulStone);
		}
    }
        
    void OnConfirmSummon(UIPopupState state)
    {
        // Sends the request only on submit, and only after Init has stored an id.
        if ( state == UIPopupState.SUBMIT && characterid != -1) 
        {
            CommonTools.LockInputForNGUI();
            StartCoroutine( NetworkManager.instance.RequestSoulStoneSummon(characterid, OnSoulStoneSummonResult) );
        }
    }
    
    void OnSoulStoneSummonResult(Dictionary<string, object> result, string error) 
    {
        // Input is unlocked before the error check, so it is released on failure too; on error
        // nothing else changes.
        CommonTools.UnlockInputForNGUI();

        if( !string.IsNullOrEmpty(error) )
        {
            return;
        }

        Dictionary<string, object> newChar = result[ "NEWCHAR" ] as Dictionary<string, object>;

        long characterSrl = System.Convert.ToInt64( newChar[ "CHARACTER_SRL" ] );

        int characterID = System.Convert.ToInt32( newChar[ "CHARACTER_ID" ] );

        int grade = System.Convert.ToInt32( newChar[ "STRENGTH_GRADE" ] );

        int level = System.Convert.ToInt32( newChar[ "LEVEL" ] );

        // SOULSTONE_NUM is the user's remaining stone count for this character and replaces the
        // stored value.
        int soulStoneNum = System.Convert.ToInt32( result[ "SOULSTONE_NUM" ] );

        UserDB.instance.UpdateSoulStoneInfo( characterID, soulStoneNum );

        GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo( characterID );

        // The first two skill slots come from the character's add-skill ids, the third is 0, and
        // all three strength values start at 0.
        int[] skillIDs = new int[ 3 ] { character.add_character_skill_id[ 0 ], character.add_character_skill_id[ 1 ], 0 };

        int[] strength = new int[ 3 ];

        UserDB.UserOwnedCharacter userOwnedChar = new UserDB.UserOwnedCharacter( characterSrl, characterID, grade, level, skillIDs, strength, true );

        UserDB.instance.AddUserOwnedCharacter( userOwnedChar );

        List<long> idList = new List<long>();
        idList.Add(characterSrl);

        // Passes a one-element list to the result scene, so only the new character is shown.
        OpenCharacterResultScene.SetResultInfo(idList, OpenCharacterResultScene.CharacterAcquireType.SoulStone);

        CommonTools.LoadLevel( "OpenCharacterResultOne" );
    }
}
