/*
 * Fills a reward slot with a character's icon, grade, class icon and name from game data. It can
 * also restyle the frame for daily quests and make the icon pixel-perfect for the shop.
 */
using UnityEngine;

public class EnterRewardSlotCharacter : MonoBehaviour 
{
	public UITexture uiIcon;
	public ClassGrade classGrade;
	public UISprite classIcon;
	public UILabel characterNameLabel;
	public CharacterSlotGradeUI slotGradeUi;
	
	public void UpdateRewardSlot(int giftValue, bool isDailyQuest = false, int isItemShop = 0)
	{			
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(giftValue);
		
		if(charInfo != null)
		{	
			SetCharacterIllust(charInfo.illust, new Color32(128, 128, 128, 255));
			classGrade.UpdateGrade(charInfo.grade);
			slotGradeUi.Apply(charInfo.grade);
			
			if(classIcon != null)
			{
				// Characters of class All use the Num index, so they get their own class icon.
				int classIndex = charInfo.classType != CharacterClass.All ? (int) charInfo.classType : (int) CharacterClass.Num;
				classIcon.spriteName = string.Format("Unit_CharacInfo_ClassIcon_{0}", classIndex);
			}
		}

		// If the lookup fails the slot keeps its old look, but the daily quest and shop steps
		// still run.
		if( null != characterNameLabel && charInfo != null )
		{
			characterNameLabel.text = charInfo.name;
		}

		if(isDailyQuest == true && slotGradeUi.frame != null)
		{
			UISprite sprite = slotGradeUi.frame;
			Vector3 parentLocalScale = sprite.transform.parent.localScale;
			sprite.spriteName = "itembg_1";
			sprite.color = new Color32( 154, 110, 85, 255 );
			// Dividing by the parent's scale makes the frame measure 237 by 167 after the parent's
			// scaling.
			sprite.transform.localScale = new Vector3( 237/ parentLocalScale.x, 167/ parentLocalScale.y , 1f );
			sprite.depth = 1;
		}
		
		if (isItemShop == 1)
		{
			uiIcon.MakePixelPerfect();
		}
	}

	public void SetCharacterIllust(string illustName, Color32 color)
	{
		// A null illust name hides the icon instead of loading an asset.
		if(illustName == null)
		{
			uiIcon.enabled = false;
			return;
		}

		uiIcon.enabled = true;
		
		uiIcon.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset (illustName) as Texture;
		
		uiIcon.color = color;
	}
}
