/*
 * Sets up one PvE region button on the world map from GameDB and UserDB, and routes clicks to
 * PvEManager. Init maps the UI region to the region of the chosen difficulty. It then puts the
 * button in one of four looks: not open yet, locked, in progress with the walking character, or
 * completed with a grade icon. The locked and notopenyet flags set by these states decide what
 * OnClick does.
 */
using UnityEngine;

public class RegionButton : MonoBehaviour {

 private int _UIregionID = -1;

 public int GetRegionID() {
  return _UIregionID;
 }


 public UISprite bgImage;
 public UISprite gradeImage;
 public UISprite textBgImage;
 public UISprite lockImage;
 public UILabel label;
 public tk2dAnimatedSprite myCharacter;

 public int progress = 0;

 /// <summary>
 /// Region ID for the current difficulty, which ShowGatheringEffect reads again.
 /// </summary>
 private int normalregionid;
 
 
 private bool locked = false;
 private bool notopenyet = false;

 public void Init(int UIregionID, Difficultlist.GameDifficult difficult) {
  _UIregionID = UIregionID;  
  normalregionid = GameDB.instance.GetPvERegionByUIRegion(UIregionID, difficult);

  // A zero lookup falls back to the UI region ID itself.
  if (normalregionid == 0) {
   normalregionid = UIregionID;
  }

  if (difficult == Difficultlist.GameDifficult.DIFFICULT_NORMAL) {
    bgImage.spriteName = "Icon_Spot_normal";   
  }
  else if (difficult == Difficultlist.GameDifficult.DIFFICULT_HARD) {
    bgImage.spriteName = "pve_rankbg_hard_1";
  }
  else if (difficult == Difficultlist.GameDifficult.DIFFICULT_CRAZY) {
    bgImage.spriteName = "pve_rankbg_crazy_1";
  }
  bgImage.MakePixelPerfect();


  GameDB.GamePvERegion regioninfo = GameDB.instance.GetPvERegion(normalregionid);
  // Regions with worldmap_unlock 0 return early, so their label and progress are never loaded.
  if (regioninfo.worldmap_unlock == 0) {
    SetNotOpenYet();
    return;
  }
  

   progress = UserDB.instance.GetPvERegionProgress (normalregionid);
   int clear_grade = UserDB.instance.GetPvERegionGrade (normalregionid);
   // The first region of this difficulty is found the same way, with the same zero fallback.
   int FirstId = GameDB.instance.GetPvERegionByUIRegion(1, difficult);
   if (FirstId == 0) {
    FirstId = 1;
   }
   int PrevId = GameDB.instance.GetPvEPrevRegionID(normalregionid);
   int prevProcessValue = UserDB.instance.GetPvERegionProgress(PrevId);

   // The region is unlocked if it is the first region or the previous region's progress is exactly
   // 100. For example, a previous progress of 99 keeps it locked.
   if(FirstId == normalregionid) {
     locked = false;
   }
   else if (prevProcessValue == 100) {
    locked = false;
   }
   else {
    locked = true;
   }

   
   label.text = regioninfo.name;
   
   myCharacter.gameObject.SetActive(false);

  
   if (locked) {
    SetStateLocked();
    } else {
     // A full 100 progress still counts as in progress when the grade is negative.
     if (progress < 100 || clear_grade < 0) {
      SetStateProgress(difficult);
     }
     else {
      // For example, a clear grade of 2 shows ClassIcon_PvE_2.
      gradeImage.spriteName = "ClassIcon_PvE_" + clear_grade;
      SetStateCompleted();      
     }
  }
 }

 public void SetEventRegion()
 {
     label.color = Color.red;
     label.text = Localization.instance.Get("REGIONBUTTON_MSG01");
 }


 public void SetStateLocked() {
  gradeImage.gameObject.SetActive(false);
  textBgImage.gameObject.SetActive(false);
  label.gameObject.SetActive(false);

  locked = true;
  lockImage.gameObject.SetActive(true);
  bgImage.spriteName = "Icon_Spot";

  myCharacter.gameObject.SetActive(false);
 }

 public void SetStateCompleted() {
  gradeImage.gameObject.SetActive(true);
  textBgImage.gameObject.SetActive(false);
  label.gameObject.SetActive(false);

  locked = false;
  lockImage.gameObject.SetActive(false);

  myCharacter.gameObject.SetActive(false);
 }

 public void SetStateProgress(Difficultlist.GameDifficult difficult) {

  if (difficult == Difficultlist.GameDifficult.DIFFICULT_NORMAL) {
    bgImage.spriteName = "pve_next_normal";   
  }
  else if (difficult == Difficultlist.GameDifficult.DIFFICULT_HARD) {
    bgImage.spriteName = "pve_next_hard";
  }
  else if (difficult == Difficultlist.GameDifficult.DIFFICULT_CRAZY) {
    bgImage.spriteName = "pve_next_crazy";
  }
  bgImage.MakePixelPerfect();

  myCharacter.gameObject.SetActive(true);
  gradeImage.gameObject.SetActive(false);
  textBgImage.gameObject.SetActive(true);
  label.gameObject.SetActive(true);

  GameObject reqPrefab;

  // The walking character borrows its animation library from a fixed character prefab and plays
  // the go clip.
  reqPrefab = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_boy");
 
  myCharacter.anim = reqPrefab.GetComponent<tk2dAnimatedSprite>().anim;

  myCharacter.Play("go");    

  if (difficult == Difficultlist.GameDifficult.DIFFICULT_NORMAL) {
    // The guide arrow is set only for normal difficulty UI regions 2 and 3.
    if ((_UIregionID == 2) || (_UIregionID == 3)) {
      PvEManager.instance.InitRegionBtnGuideArrow(this.gameObject);
    }
  }

  locked = false;
  
  lockImage.gameObject.SetActive(false);
 }

 public bool IsStateProgress()
 {
    if (!locked && !gradeImage.gameObject.activeSelf)
        return true;

    return false;
 }

 public void ShowGatheringEffect()
 {
     GameDB.GamePvERegion regioninfo = GameDB.instance.GetPvERegion(normalregionid);

     // Only fully cleared Normal type regions show the effect. It is labelled with the tax amount,
     // for example +30 for a setting of 30.
     if (progress == 100 && regioninfo.regionType == PVERegionType.Normal)
     {
         int value = GameDB.instance.GetBalanceSettingValue("pve_tax_amount");

         transform.FindChild("Effect").gameObject.SetActive(true);
         transform.FindChild("Effect/Label").GetComponent<UILabel>().text = string.Format("+{0}", value);
     }
 }

 // 미오픈
 public void SetNotOpenYet() {
  notopenyet = true;
  lockImage.enabled = false;
  bgImage.spriteName = "Icon_Spot_Lock";
  lockImage.MakePixelPerfect();
  gradeImage.gameObject.SetActive(false);
  myCharacter.gameObject.SetActive(false);
  textBgImage.gameObject.SetActive(false);
  label.gameObject.SetActive(false);
 }

 void OnClick()
 {
  // Not open yet takes precedence over locked; only an open, unlocked region shows its base list.
  if (notopenyet) {
   PvEManager.instance.ShowShortWarningNotOpen(transform.position);
  } else if (locked) {
   PvEManager.instance.ShowShortWarning(transform.position);
  } else {
   PvEManager.instance.ShowBaseList(_UIregionID, false);
  }
 }



}
