/*
 * Shows a class-tutorial popup that pages through a list of character classes, one per close
 * click, and records them as seen in the user's tutorial bit flags. GetClassTutorialIndices picks
 * the unseen classes of the user team, and Play shows them in order. OnClickCloseBtn advances
 * until the list runs out, then marks every class complete and destroys the popup. The popup's
 * OnDestroy then either restores the battle UI or hands off to the stored close delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialClassHelp : MonoBehaviour {
    public UILabel labelTitle;
    public UILabel labelDescBottom;
    public UITexture texture;
    public GameObject objDescBottom;
    public GameObject[] objHelp;

    public delegate void CloseDelegate(bool b);
    /// <summary>
    /// Static, so it is shared by every popup and stays set after this one is destroyed.
    /// </summary>
    private static CloseDelegate _closeDelegate;

    // Use this for initialization
    void Start()
    {
        // Opening the popup marks the battle menu as open and hides the play UI; OnDestroy undoes
        // this only when no close delegate was given.
        BattleController.instance.isOpenBattleMenu = true;
        BattleController.instance.ShowPlayUI(false);
    }

    void OnDestroy()
    {
        if (_closeDelegate == null)
        {
            BattleController.instance.isOpenBattleMenu = false;
            BattleController.instance.ShowPlayUI(true);
        }
        else
        {
            _closeDelegate(false);
        }
    }

    private delegate void PlayFunction();

    /// <summary>
    /// 클래스 튜토리얼 팝업을 재생한다.
    /// </summary>
    private int play_index = 0;
    private List<CharacterClass> playlist = new List<CharacterClass>();
    /// <summary>
    /// An empty list stores the delegate but shows nothing and leaves playlist unchanged.
    /// </summary>
    public void Play(List<CharacterClass> classTypeList, CloseDelegate del)
    {
        _closeDelegate = del;

        if (classTypeList.Count > 0)
        {
            playlist = classTypeList;
            Play(classTypeList[0]);
        }
    }

    public void Play(CharacterClass classType)
    {
        int type = (int)classType;
        labelTitle.text = Localization.instance.Get("CLASS_BASE_NAME_" + type);
        texture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("tutorial_class_" + type) as Texture;
        string desc = "";
        desc = Localization.instance.Get("TUTORIAL_CLASS_" + type + "_0"); ;
        labelDescBottom.text = desc;
        
        // The objHelp entry whose index equals the class value is shown and all others are hidden,
        // so objHelp must be ordered by class value.
        for (int i = 0; i < objHelp.Length; i++)
        {
            if ((int)classType == i)
            {
                objHelp[i].SetActive(true);
            }
            else
            {
                objHelp[i].SetActive(false);
            }
        }
    }
    

    private void OnClickCloseBtn()
    {
        play_index++;
        // With a three-class list, the third click raises play_index to 3 and closes the popup.
        if (play_index >= playlist.Count)
        {
            SetClassTutorialComplete();

            TweenScale tw = GetComponent<TweenScale>();
            // The scale-out animation is used only when there is no close delegate; otherwise the
            // popup is destroyed at once.
            if (tw && _closeDelegate == null)
            {
                tw.Play(false);
                Destroy(gameObject, tw.duration);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Play(playlist[play_index]);
        }
    }

    /// <summary>
    /// 튜토리얼 플레이로그를 검사해 출력해야 할 클래스 틀룣루리얼 리스트를 반환한다.
    /// </summary>
    public static List<CharacterClass> GetClassTutorialIndices()
    {
        List<CharacterClass> classList = new List<CharacterClass>();
        // Each class is listed once, in the order the user team's characters are enumerated.
        foreach (KeyValuePair<long, Character> pair in BattleController.instance.userTeam.characters)
        {
            Character c = pair.Value;
            if (!IsClassTutorialComplete(c.classType))
            {
                if (!classList.Contains(c.classType))
                {
                    classList.Add(c.classType);
                }
            }
        }
        return classList;
    }

    public static bool IsClassTutorialComplete(CharacterClass class_type)
    {
        // Class bits start at bit 9, counting from 1: class value 0 gives 2^8 = 256 and class
        // value 2 gives 2^10 = 1024.
        int aa = START_BIT_NUM + (int)class_type;

        int flag = (int)Mathf.Pow(2, aa - 1);
        return (0 != (UserDB.instance.tutorial_bit_flag & flag));
    }

    /// <summary>
    /// ORs the bits of every class in playlist and passes the combined mask on in one call; for
    /// example, values 0 and 2 give 256 | 1024 = 1280.
    /// </summary>
    void SetClassTutorialComplete()
    {
        int flag = 0;
        foreach (CharacterClass class_type in playlist)
        {
            int aa = START_BIT_NUM + (int)class_type;
            flag |= (int)Mathf.Pow(2, aa - 1);
        }

        UserDB.instance.AddConditionalTutorialByNum(flag);
    }

    const int START_BIT_NUM = 9; // 9비트부터 9개는 클래스 튜토위하
}
