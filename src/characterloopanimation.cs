using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the timeSet entries in order on a tk2d sprite, wrapping back to the first.
/// </summary>
public class CharacterLoopAnimation : MonoBehaviour
{
    
    //==============================
    // using at inspector
    

    // Animation 이름과 
    // Animation이 진행되기까지의 시간 정보를 멤버로 가지는 클래스.
    // Time값 정보를 멤버로 가지기 위한 목적.
    [System.Serializable]
    public class AniTimeSet
    {
        public string clipName;
        public float time;
        /// <summary>
        /// For a non-looping clip, true makes it wait the full time (falling back to idle once
        /// stopped) instead of advancing as soon as the clip stops.
        /// </summary>
        public bool waitTimeOver;
    }

    // Animation의 진행(상태 변화)시 사용하는 시간 정보 리스트. 
    public List<AniTimeSet> timeSet = new List<AniTimeSet>();
    

    // Character Prefab 이름.
    public string initialCharacterPrefabName = string.Empty;


    private tk2dAnimatedSprite aniSprite;

    //=================================

    private int currentSet;
    private float deltaTime;

	// Use this for initialization
	void Awake()
	{
		aniSprite = GetComponent<tk2dAnimatedSprite>();

        if (!string.IsNullOrEmpty(initialCharacterPrefabName))
        {
            SetCharacter(initialCharacterPrefabName);
        }
	}

	void Start () {
    }

    // AssetBundle에서 캐릭터를 로드합니다.
    public void SetCharacter(string prefabName)
    {
        GameObject go = AssetBundleManager.instance.LoadCharacterAsset(prefabName);

        if (go != null)
        {
            aniSprite = GetComponent<tk2dAnimatedSprite>();

            tk2dAnimatedSprite tk2DAniSprite = go.GetComponent<tk2dAnimatedSprite>();
            
            aniSprite.anim = tk2DAniSprite.anim;
            aniSprite.color = tk2DAniSprite.color;
            aniSprite.Play();
        }

        // 애니메이션 진행을 위한 초기화 2.
        if (timeSet.Count == 0 && aniSprite != null)
        {
            int ani_index0 = aniSprite.anim.GetClipIdByName("idle");
            AniTimeSet set0 = new AniTimeSet();
            set0.clipName = "idle";
            // Clip length is frames / fps, and idle gets two loops. For example, 8 frames at 12
            // fps gives 1.33 s.
            set0.time = 1f / aniSprite.anim.clips[ani_index0].fps * aniSprite.anim.clips[ani_index0].frames.Length * 2f; //컨펌을 받아 아이들 2루프
            set0.waitTimeOver = false;
            timeSet.Add(set0);

            int ani_index1 = aniSprite.anim.GetClipIdByName("attack");
            AniTimeSet set1 = new AniTimeSet();
            set1.clipName = "attack";
            set1.time = 1f / aniSprite.anim.clips[ani_index1].fps * aniSprite.anim.clips[ani_index1].frames.Length;
            set1.waitTimeOver = true;
            timeSet.Add(set1);
        }
    }


	// Update is called once per frame
	void Update () {
        if (aniSprite != null)
        {
            if (IsStateChange())
            {
                OnChangeState();
            }
        }

        // Time since the last state change. OnChangeState resets it.
        deltaTime += Time.deltaTime;
	}

    bool IsStateChange()
    {
        // Looping clips never stop playing, so they advance on time alone.
        if ( aniSprite.CurrentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop || 
             aniSprite.CurrentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.LoopSection)
        {
             if (deltaTime >= timeSet[currentSet].time)
             {
                 return true;
             }
        }
        else
        {
            if (timeSet[currentSet].waitTimeOver)
            {
                // waitTimeOver로 정의될 경우, Loop가 아니므로 일시정지 상태가 되므로 다음 수순을 위한 기다림이 발생.
                // 이 소스코드가 강제 진행, 다만 time 이후에 발생하는 특수한 모션(demon-knight같은)을 위해 다음과 같이 한다.
                if (!aniSprite.Playing) aniSprite.Play("idle");

                if (deltaTime >= timeSet[currentSet].time)
                {
                    return true;
                }

            }
            else
            {
                // animation 연출 구간이 끝나면, 다음 연출로 진행. = AnimSprite를 이용하여 일시정지 상태일때가 되면
                if (!aniSprite.Playing)
                {
                    return true;
                }
            }

        }

        return false;
    }


    void OnChangeState()
    {
        // Wraps to the first set after the last.
        currentSet = (currentSet + 1) % timeSet.Count; // clip 성분만큼 반복됨.
        aniSprite.Play(timeSet[currentSet].clipName);
        

        // 애니메이션 진행을 위한 초기화 3.
        deltaTime = 0.0f;
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is reset in the editor. Clearing
    /// timeSet makes the next SetCharacter rebuild the idle/attack defaults.
    /// </summary>
    public void Reset()
    {
        timeSet.Clear();
        initialCharacterPrefabName = string.Empty;

        currentSet = 0; // clip 성분만큼 반복됨.
        deltaTime = 0.0f;
    }
}
