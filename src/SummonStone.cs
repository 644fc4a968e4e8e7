/*
 * Drives the draw stone that docks into a magic circle slot. Start dims the stone when the slot
 * check reports too few stones, or too little inventory room that UserDB confirms. OnClickSlot
 * records the stone and slot on RandomCharacterMgr and plays the docking effect. OpeningEffect
 * hides the contact point, sets startOpeningEffect so that LateUpdate runs StartOpenEffect every
 * frame, and hands control to RandomCharacterMgr.OnStartOpenCharacter.
 */
using UnityEngine;

public class SummonStone : MonoBehaviour
{
    // 스테이트 : In(init), Dragging, Flying, OnThePot, Boiling
    public enum State
    {
        InOrg,      // 아이들
        Dragging,   // 드래그 중
        GotoOrg,    // 돌검 중. 검지 원으로 이동 중
        GotoSlot,   // 돌검 중. 마법진으로 이동 중
        Docking,    // 마법진에 도킹 중
        EscapeSlot, // 마법진에서 분리 중
        End         // 오프닝 종료 완료. 입력받지 않음
    }

    // input : 입력들
    protected enum StateInput
    {
        MouseUp, MouseDown, OutRange, TouchSlot, DockingSlot, OutSlot
    }

    // variables... private notations
    RandomCharacterMgr mgr;

    // public
    public GameObject objMgr;
    public MagicCircleBg magicCircleBg;

    public TweenScale twScaleStone;
    public AudioClip soundOnSlot;

    // data
    // 마법진 changeable slot의 contactPoint
    public Transform dockingCircle01;
    public Transform dockingCircle10;   // 뒤의 마법진 아이콘
    public Transform contactPoint;

    Vector3 touchPointBeforeDocking;

    void Awake()
    {
        // The scale tween runs from the stone's current scale to 80 percent of it. SmallSize plays
        // it forward and RestoreSize plays it back.
        twScaleStone.from = twScaleStone.gameObject.transform.localScale;
        twScaleStone.to = twScaleStone.gameObject.transform.localScale * 0.8f;
    }

    void Start()
    {
        mgr = objMgr.GetComponent<RandomCharacterMgr>();

        // An Ok result changes nothing. For InvenNotEnough the stone is dimmed only when UserDB
        // exists and the owned count has reached the maximum.
        switch (dockingCircle01.GetComponent<MagicCircleSlot>().CanDocking())
        {
        case MagicCircleSlot.DockingError.Ok:
            break;
        case MagicCircleSlot.DockingError.InvenNotEnough:
            if (UserDB.instance &&
                    UserDB.instance.GetCharacterInvenMaxCount()
                    <= UserDB.instance.userOwnedCharacterCount)
            {
                StoneDisable();
            }
            break;
        case MagicCircleSlot.DockingError.StoneNotEnough:
            StoneDisable();
            break;
        }
    }

    public string SummonStoneType()
    {
        return contactPoint.tag;
    }

    // contact point의 tag에 따라 보유 수를 알려준다.
    // tag = SummonStone : UserDB.instance.stone
    //       그 외       : UserDB.instance.crystal
    public int GetMySummonStone()
    {
        // mySummonStoneCnt
        if (UserDB.instance)
        {
            if (SummonStoneType() == "SummonStone")
                return UserDB.instance.stone;
            else
                return UserDB.instance.crystal;
        }
        else
        {
            return 50;
        }
    }

    // 돌의 이름을 알려준다.
    public string GetSummonStoneName()
    {
        if (SummonStoneType() == "SummonStone")
            return Localization.instance.Get("SUMMONSTONE_MSG02");
        else
            return Localization.instance.Get("SUMMONSTONE_MSG03");
    }

    public void OnClickSlot(MagicCircleSlot slot)
    {
        mgr.dockingCircle = slot.gameObject;
        mgr.summonStone = base.gameObject;

        magicCircleBg.StoneDockingEffect();

        if (soundOnSlot)
            BGMPlayer.PlayOneShot(soundOnSlot);
    }

    // 오른쪽 스톤의 이미지를 꺼준다.
    private void StoneDisable()
    {
        // The children "Stone", "Twinkle1" and "Twinkle2" must exist, since each lookup is used
        // without a null check.
        transform.FindChild("Stone").GetComponent<UISprite>().alpha = 0.5f;
        transform.FindChild("Twinkle1").gameObject.SetActive(false);
        transform.FindChild("Twinkle2").gameObject.SetActive(false);
    }

    // public

    public void OpeningEffect()
    {
        contactPoint.gameObject.SetActive(false);

        startOpeningEffect = true;
        mgr.OnStartOpenCharacter(this);
    }

    private float spiralAnimationTime = 2.2f;
    private float spiralAnimationcurrentTime;

    private bool startOpeningEffect;
    private float spiralAnimationMovePerSec = 90;

    private int spiralAnimationPhase;
    /// <summary>
    /// For the first 2.2 s, each frame rotates the position about z at 500 degrees per second and
    /// pulls it 90 units per second toward the origin until it is within 10 units. At 60 fps that
    /// is about 8.3 degrees and 1.5 units per frame. Next, one time only, the scale tween is
    /// retargeted to (0.1, 1, 1) and played. After 3.2 s, 50 stars are started.
    /// </summary>
    private void StartOpenEffect()
    {
        spiralAnimationcurrentTime += Time.deltaTime;

        if (spiralAnimationcurrentTime < spiralAnimationTime)
        {
            Vector3 pos = transform.localPosition;

            if (pos.magnitude > 10)
            {
                transform.localPosition = Quaternion.Euler
                        (0, 0, 500 * Time.deltaTime) * transform.localPosition;
                transform.localPosition -=
                        transform.localPosition.normalized
                        * spiralAnimationMovePerSec * Time.deltaTime;
            }
        }
        else if (spiralAnimationcurrentTime < spiralAnimationTime
                 + twScaleStone.duration && spiralAnimationPhase == 0)
        {
            twScaleStone.to = new Vector3(0.1f, 1, 1);
            twScaleStone.Play(true);
            twScaleStone.Reset();

            spiralAnimationPhase = 1;
        }
        else if (spiralAnimationcurrentTime > 3.2f && spiralAnimationPhase == 1)
        {
            StartCoroutine(magicCircleBg.MakeStars(50, false));

            spiralAnimationPhase = 2;
        }
    }

    void LateUpdate()
    {
        if (startOpeningEffect)
        {
            StartOpenEffect();
        }
    }

    public void SmallSize()
    {
        twScaleStone.Play(true);
    }

    public void RestoreSize()
    {
        twScaleStone.Play(false);
    }

    public void SetVisible(float flag)
    {
        gameObject.GetComponent<UIPanel>().alpha = flag;
    }

    public void SkipOpeningEffect()
    {
        // Stops this stone's coroutines, such as the star coroutine, and moves the circle straight
        // to its second effect phase.
        StopAllCoroutines();
        magicCircleBg.EffectPhase2();
    }
}
