/*
 * Plays the summon animation and then moves on to a result scene. Awake reads the acquire type and
 * opened character ids from MemPlayerPrefs. It picks a prefab and sound from the type and the
 * highest grade among those characters, and runs time at 1.2 while the animation plays. The scene
 * ends when the clip length has elapsed or on any click or touch. LoadNextLevel then restores the
 * time scale and loads the single-result scene only when exactly one character was opened.
 */
using System.Collections.Generic;

using UnityEngine;



public class RandomCharacterAnimationMgr : MonoBehaviour
{
    OpenCharacterResultScene.CharacterAcquireType characterAcquireType;

    /// <summary>
    /// Highest grade among the opened characters; 4 when no acquire type is stored.
    /// </summary>
    int maxCharGrade;
    // 추출할 캐릭터의 종류 입니다. 종류변수는 개별씬의 변수와 틀립니다.

    GameObject animattionObj;

    Animator ani;

    /// <summary>
    /// Time.time when the animation was created; subtracted from the clip length when the scene
    /// change is scheduled.
    /// </summary>
    float startTime;

    List<long> _openCharacterList = new List<long>();

    // =================================================

    private void Awake()

    {
        OpenRecInstance.instance.AutoStartRecording();



        // acquireType은 반드시 전달되어야 하며,

        object obj = MemPlayerPrefs.instance.GetObject("Open Character Acquire Type");



        // With no stored type the scene falls back to stone at grade 4, which picks
        // prefab_Summon04 and the rare sound.
        if (obj == null)

        {
            characterAcquireType = OpenCharacterResultScene.CharacterAcquireType.Stone;

            maxCharGrade = 4;
            CommonTools.LogError("Scene test mode or error.");
        }

        else

        {
            // The stored type must be a boxed int and the list a List<long>, or the casts throw.
            characterAcquireType = (OpenCharacterResultScene.CharacterAcquireType)(int)MemPlayerPrefs.instance.GetObject("Open Character Acquire Type");
            _openCharacterList = (List<long>)MemPlayerPrefs.instance.GetObject("Open Character List");

            // Every id must resolve to an owned character for GetMaxGrade to read its grade.
            maxCharGrade = GetMaxGrade(_openCharacterList);
        }

        string prefabName = GetAnimationPrefabName(characterAcquireType, maxCharGrade);



        if (string.IsNullOrEmpty(prefabName) == false)

        {
            // The faster time scale also speeds the Invoke delays; LoadNextLevel sets it back to
            // 1.
            Time.timeScale = 1.2f;



            animattionObj = Instantiate(AssetBundleManager.instance.LoadAnimationPrefabAsset(prefabName)) as GameObject;

            CommonTools.ResetParticleSystemShader(animattionObj);



            ani = animattionObj.GetComponent<Animator>();

            startTime = Time.time;



            string soundClip = "";



            if (IsHighGrade(characterAcquireType, maxCharGrade) == true)

            {
                soundClip = "SoundClip/GET_HERO_RARE";
            }

            else

            {
                soundClip = "SoundClip/GET_HERO_NORMAL";
            }



            AudioClip clip = Resources.Load<AudioClip>(soundClip);

            BGMPlayer.PauseMusic();

            if (clip != null)

            {
                BGMPlayer.PlayOneShot(clip);
            }



            CheckAniLenAndCallNextLevel();
        }

        else

        {
            CommonTools.LogError("prefabName name is null.");

            LoadNextLevel();
        }
    }



    void Update()

    {
        // Any mouse press or active touch skips straight to the result scene.
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)

        {
            LoadNextLevel();
        }
    }



    void CheckAniLenAndCallNextLevel()

    {
        AnimatorStateInfo animatorInfo = ani.GetCurrentAnimatorStateInfo(0);

        if (animatorInfo.length == 0)

        {
            // 애니메이션 길이는 업데이트가 되야지 알 수 있기 때문에 최초 0이 나올 수 있다. (노트북 빌드에서 Start()로 바로호출하니 0이나옴.)

            // 그래서 0이나오면 0.5초 후에 다시 확인 해본다.

            Invoke("CheckAniLenAndCallNextLevel", 0.5f);
        }

        else

        {
            float delta = Time.time - startTime;



            // Waits out the rest of the clip: a 3 s clip first measured 0.5 s after start
            // schedules the change 2.5 s later.
            Invoke("LoadNextLevel", animatorInfo.length - delta);
        }
    }



    public void LoadNextLevel()

    {
        Time.timeScale = 1f;

        // Re-reads the stored list rather than trusting the field, which stays empty when Awake
        // took the fallback path.
        _openCharacterList = (List<long>)MemPlayerPrefs.instance.GetObject("Open Character List");

        if (_openCharacterList != null && _openCharacterList.Count == 1)

        {
            CommonTools.LoadLevel("OpenCharacterResultOne", false);
        }

        else

        {
            CommonTools.LoadLevel("OpenCharacterResult", false);
        }
    }



    // 종류와 등급에 따른 프리팹 이름을 가져옵니다.

    string GetAnimationPrefabName(OpenCharacterResultScene.CharacterAcquireType type, int grade)

    {
        // 캐릭터 종류에따라 애니메이션을 체크함.

        switch (characterAcquireType)

        {
            // Crystal and NewSlot share one prefab pair, but IsHighGrade is false for NewSlot, so
            // NewSlot gets prefab_Summon01.
            case OpenCharacterResultScene.CharacterAcquireType.Crystal:
            case OpenCharacterResultScene.CharacterAcquireType.NewSlot:

                if (IsHighGrade(type, grade) == true)

                {
                    return "prefab_Summon02";
                }

                else

                {
                    return "prefab_Summon01";
                }



            case OpenCharacterResultScene.CharacterAcquireType.Stone:


                if (IsHighGrade(type, grade) == true)

                {
                    return "prefab_Summon04";
                }

                else

                {
                    return "prefab_Summon03";
                }



            // Returning empty makes Awake log an error and go straight to the result scene.
            case OpenCharacterResultScene.CharacterAcquireType.PvE:

                CommonTools.LogError("CharacterAcquireType.PvE... not yet....");



                return string.Empty;



            default:

                CommonTools.LogError("characterAcquireType is unknown.");



                return string.Empty;
        }
    }



    // 종류와 등급에 따른 프리팹 이름을 가져오는데 사용됩니다.

    bool IsHighGrade(OpenCharacterResultScene.CharacterAcquireType type, int grade)

    {
        // Crystal is high above grade 2 and Stone above grade 1, so a grade 2 character is high
        // for stone but normal for crystal; any other type is never high.
        if (type == OpenCharacterResultScene.CharacterAcquireType.Crystal)

        {
            return grade > 2;
        }

        else if (type == OpenCharacterResultScene.CharacterAcquireType.Stone)

        {
            return grade > 1;
        }



        return false;
    }



    /// <summary>
    /// Returns 0 for an empty list.
    /// </summary>
    int GetMaxGrade(List<long> _openCharacterList)

    {
        int result = 0;

        for (int i = 0; i < _openCharacterList.Count; ++i)

        {
            UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(_openCharacterList[i]);

            result = Mathf.Max(result, character.grade);
        }



        return result;
    }
}
