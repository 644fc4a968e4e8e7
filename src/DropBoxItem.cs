/*
 * Carries a drop box from the battle scene to the HUD counters. DropBoxMgr spawns a world effect
 * and calls DropBoxSetting. After 1.5 s, Make2DBox spawns a UI copy under DropBoxUI at the same
 * screen point, gives it the reward info and calls MoveDropBox. The UI copy waits 0.8 s, tweens to
 * the GoldBox or SilverBox slot, pulses, then ShowCount advances that slot's DropBoxCount and
 * destroys the copy. Whenever the HUD objects can't be found, the flow falls back to ShowCount, so
 * a box never waits for a missing tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DropBoxItem : MonoBehaviour {

    /// <summary>
    /// Describes one dropped reward. boxType holds an eBoxType value stored as an int.
    /// </summary>
    public class DropBoxInfo
    {
        public enum eBoxType : int
        {
            Gold            = 1,
            Silver          = 2,
			Package			= 3,
			PackageReward	= 4,
        }
        public int characterId      = -1;
        public int boxType          = (int)eBoxType.Gold;
        public int rewardType;
        public int rewardValue;
        public int rewardNum        = 1;
        public bool newGet;
        public long CharSRL         = -1;
    }
    
        
    private Transform dropBoxUI;
    private Transform dropBoxUItype1;
    private Transform dropBoxUItype2;
    private DropBoxCount dropBoxType1Count;
    private DropBoxCount dropBoxType2Count;
    private DropBoxInfo dropBoxInfo;
	
    /// <summary>
    /// If DropBoxUI is missing, this returns straight away through ShowCount. dropBoxInfo is still
    /// null at that point, so no counter moves and the object is only destroyed after 0.3 s. Only
    /// five fields are copied from info; newGet and CharSRL keep their defaults of false and -1.
    /// </summary>
    public void DropBoxSetting( DropBoxInfo info, Vector3 curPos )
    {  
        dropBoxUI = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI");
        if(dropBoxUI == null )
        {
			ShowCount();
            return ; 
        }
        
        // The slot transforms are cached. Each later method looks them up again only while either
        // one is still null.
        if(dropBoxUItype1 == null || dropBoxUItype2 == null )
        {
            dropBoxUItype1 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/GoldBox");
            dropBoxUItype2 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/SilverBox");
        }
       
        dropBoxInfo = new DropBoxInfo();
        dropBoxInfo.characterId = info.characterId;
        dropBoxInfo.boxType = info.boxType;
        dropBoxInfo.rewardType = info.rewardType;
        dropBoxInfo.rewardValue = info.rewardValue;
        dropBoxInfo.rewardNum = info.rewardNum;

        StartCoroutine(Make2DBox(curPos));       
    }
    
    IEnumerator Make2DBox(Vector3 curPos)
    {
        yield return new WaitForSeconds( 1.5f );
        // If this object was deactivated during the wait, no UI copy is made and this object is
        // not scheduled for destruction.
        if( gameObject.activeSelf )
        {
			GameObject boxObj = CommonTools.AddChild(dropBoxUI.gameObject, (GameObject)Resources.Load("Prefabs/PvE/DropBoxItem" ), false);
	       
            DropBoxItem item = boxObj.GetComponent<DropBoxItem>();
            if( item != null)
            {
                // The UI copy gets a reference to the same DropBoxInfo object, not a separate
                // copy.
                item.dropBoxInfo = dropBoxInfo;
                // Only gold boxes swap the sprite. Every other type keeps the prefab's sprite.
                if( item.dropBoxInfo.boxType == (int)DropBoxInfo.eBoxType.Gold )
                {
                    boxObj.GetComponent<UISprite>().spriteName = "dropitem_gold_add";
                    boxObj.GetComponent<UISprite>().MakePixelPerfect();
                }

                item.dropBoxUI = dropBoxUI;            
                
                // Converts the battle-camera world point to viewport coordinates (0 to 1), then
                // back to a world point through the UI camera. For example, a drop at the screen
                // centre (0.5, 0.5) lands at the centre of the UI.
                Vector3 changePos = BattleController.instance.battleCamera.camera.WorldToViewportPoint(curPos);
                changePos = UICamera.mainCamera.ViewportToWorldPoint(changePos);
                
				boxObj.transform.position = changePos;
                Vector3 pos = boxObj.transform.localPosition;
                // x and y are floored to whole local units, so -3.4 becomes -4. Setting z to -1
                // keeps the box at a fixed depth in front of the panel.
                pos.x = Mathf.FloorToInt( pos.x );
                pos.y = Mathf.FloorToInt( pos.y );
				pos.z = -1f;
                boxObj.transform.localPosition = pos;

               	boxObj.SetActive(true);
                item.MoveDropBox();

                // The world-space box is removed 0.5 s after its UI copy starts moving.
                if( gameObject.activeSelf )
                    Destroy( this.gameObject, 0.5f );
            }            
		}
	}
    
    /// <summary>
    /// Called on the UI copy. Move is invoked by name through Invoke, so renaming Move breaks this
    /// call. If either slot is missing, it counts at once instead.
    /// </summary>
    public void MoveDropBox()
    {
        if(dropBoxUItype1 == null || dropBoxUItype2 == null )
        {
            dropBoxUItype1 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/GoldBox");
            dropBoxUItype2 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/SilverBox");
        }

        if(dropBoxUItype1 != null && dropBoxUItype2 != null)
        {
            dropBoxType1Count = dropBoxUItype1.GetComponent<DropBoxCount>();
            dropBoxType2Count = dropBoxUItype2.GetComponent<DropBoxCount>();

            Invoke("Move", 0.8f );    
		}
		else
			ShowCount();
    }
    
    /// <summary>
    /// The tween starts only when TweenPosition and dropBoxInfo both exist. FinishMove is reached
    /// only through the tween's finish callback.
    /// </summary>
    void Move()
    {
        if(gameObject.activeSelf)
        {
            if(dropBoxUItype1 == null || dropBoxUItype2 == null )
            {
                dropBoxUItype1 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/GoldBox");
                dropBoxUItype2 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/SilverBox");
            }
            
            if(dropBoxUItype1 == null || dropBoxUItype2 == null )
            {
                ShowCount();
                return;
            }
            
            TweenPosition tweenPos = gameObject.GetComponent<TweenPosition>();
            if( tweenPos != null && dropBoxInfo != null )
            {
                Vector3 from = this.transform.localPosition;
                Vector3 to;
                // Every type other than gold, including Package and PackageReward, flies to the
                // SilverBox slot.
                if(dropBoxInfo.boxType == (int)DropBoxInfo.eBoxType.Gold)
                {
                    to = new Vector3(dropBoxUItype1.localPosition.x, dropBoxUItype1.localPosition.y  , -1f );
                }
                else
                {
                    to = new Vector3(dropBoxUItype2.localPosition.x, dropBoxUItype2.localPosition.y  , -1f );
                }
                
                tweenPos.from = from;
                tweenPos.to = to;
                // The finish callback is found by the name FinishMove on eventReceiver, so the
                // name string and the method must stay in step.
                tweenPos.callWhenFinished = "FinishMove";
                tweenPos.eventReceiver = this.gameObject;
                tweenPos.Play(true);
            }
        }
    }
    
    void FinishMove()
    {
        if(dropBoxUItype1 == null || dropBoxUItype2 == null )
        {
            dropBoxUItype1 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/GoldBox");
            dropBoxUItype2 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/SilverBox");
        }
        if(dropBoxUItype1 != null && dropBoxUItype2 != null )
        {
            dropBoxType1Count = dropBoxUItype1.GetComponent<DropBoxCount>();
            dropBoxType2Count = dropBoxUItype2.GetComponent<DropBoxCount>();
        }
        // The counters are checked after the re-lookup. If either is missing, ShowCount still runs
        // and destroys the box.
        if(dropBoxType1Count == null || dropBoxType2Count == null )
        {
            ShowCount();            
            return;
        }
        TweenScale tweenScale = gameObject.GetComponent<TweenScale>();
        TweenAlpha tweenAlpha = gameObject.GetComponent<TweenAlpha>();
        
        if(tweenScale != null && tweenAlpha != null )
        {
            tweenScale.from = new Vector3(this.transform.localScale.x , this.transform.localScale.y, this.transform.localScale.z );
            // Scales x and y up to 1.5 times and leaves z as it is. With PingPong and a 0.2 s
            // duration, the box pulses up and back.
            tweenScale.to = new Vector3( this.transform.localScale.x*1.5f , this.transform.localScale.y*1.5f, this.transform.localScale.z );
            tweenScale.delay = 0f;
            tweenScale.duration = 0.2f;
            tweenScale.style = UITweener.Style.PingPong;
            tweenScale.Play(true);
            
            tweenAlpha.duration = 0.2f;
            // Play(false) runs the alpha tween in reverse.
            tweenAlpha.Play(false);
            tweenAlpha.style = UITweener.Style.PingPong;
        }
        // Runs at once and does not wait for the pulse. The box is destroyed 0.3 s later, which
        // cuts the pulse short.
        ShowCount();
    }
    
    void ShowCount()
    {
        if(dropBoxUItype1 == null || dropBoxUItype2 == null )
        {
			dropBoxUItype1 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/GoldBox");
			dropBoxUItype2 = UICamera.mainCamera.transform.Find("PlayUI/AnchorTopRight/Panel/DropBoxUI/SilverBox");
        }
        
        if(dropBoxUItype1 != null && dropBoxUItype2 != null )
        {
            dropBoxType1Count = dropBoxUItype1.GetComponent<DropBoxCount>();
            dropBoxType2Count = dropBoxUItype2.GetComponent<DropBoxCount>();
        }
        
        // Only Gold and Silver advance a counter. Package types and a null info only destroy the
        // box.
        if( dropBoxInfo != null && dropBoxInfo.boxType == (int)DropBoxInfo.eBoxType.Gold )
        {
            if( dropBoxType1Count )
                dropBoxType1Count.Counting();
        }

		if( dropBoxInfo != null && dropBoxInfo.boxType == (int)DropBoxInfo.eBoxType.Silver )
		{
            if( dropBoxType2Count )
                dropBoxType2Count.Counting();
        }
        Destroy( this.gameObject, 0.3f );
    }
}
