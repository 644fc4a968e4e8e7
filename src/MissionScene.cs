/*
 * Hosts the mission screen, whose category buttons switch between the daily-quest,
 * illustration-book and illustration-book-event panels. InitUI renames each button to its CATEGORY
 * name and wires the clicks, and it also starts the current tutorial step when one is active.
 * SelectCategoryMenu hides every panel and extra title, resets all caption colors, disables the
 * chosen button and then shows the chosen panel. Start opens DAILY_QUEST first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionScene : MonoBehaviour {
	
	public UITexture bg;

    public GameObject menuBtn_DailyQuest;
    public GameObject menuBtn_Quest;
    public GameObject menuBtn_IllustBook;
    public GameObject menuBtn_IllustBookEvent;

    public DailyQuestPanel dailyQuestPanel;
    public IllustBookPanel illustBookPanel;
    public IllustBookEventPanel illustBookEventPanel;

    public GameObject dailyQuestAdditionTitle;
    public GameObject illustBookDesc;

    /// <summary>
    /// Buttons are kept in the order they are added. Selection compares each button's name with the
    /// CATEGORY name.
    /// </summary>
    List<UIImageButton> menuBtnList = new List<UIImageButton>();

    public enum CATEGORY
    {
        DAILY_QUEST,
        ILLUST_BOOK,
        ILLUST_BOOK_EVENT,
        QUEST
    }
    /// <summary>
    /// Index 0 is highlighted for DAILY_QUEST, 1 for ILLUST_BOOK and 2 for ILLUST_BOOK_EVENT. No
    /// case below highlights index 3.
    /// </summary>
    public UILabel[] BtnCaption = new UILabel[4];

    private CATEGORY selectedCategory = CATEGORY.DAILY_QUEST;

    void Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

        InitUI();

        SelectCategoryMenu(selectedCategory);
    }

    void InitUI()
    {
        // Each object is renamed to its enum name, and that name is the key OnCategoryMenuUIClick
        // parses back.
        menuBtn_DailyQuest.name = CATEGORY.DAILY_QUEST.ToString();
        menuBtn_Quest.name = CATEGORY.QUEST.ToString();
        menuBtn_IllustBook.name = CATEGORY.ILLUST_BOOK.ToString();
        menuBtn_IllustBookEvent.name = CATEGORY.ILLUST_BOOK_EVENT.ToString();

        menuBtnList.Add(menuBtn_DailyQuest.GetComponent<UIImageButton>());
        menuBtnList.Add(menuBtn_Quest.GetComponent<UIImageButton>());
        menuBtnList.Add(menuBtn_IllustBook.GetComponent<UIImageButton>());
        menuBtnList.Add(menuBtn_IllustBookEvent.GetComponent<UIImageButton>());

        foreach (UIImageButton btn in menuBtnList)
            UIEventListener.Get(btn.gameObject).onClick += OnCategoryMenuUIClick;

        // When the tutorial is active, it starts the step stored in UserDB. If that step does not
        // start, the tutorial component is disabled.
        if (FETutorial.IsActive())
        {
            int tid = UserDB.instance.GetCurrentTutorialID();
            if (!FETutorial.inst.StartTutorial(tid))
                FETutorial.inst.enabled = false;
        }
    }

    void OnCategoryMenuUIClick(GameObject sender)
    {
        // A repeated click on the current category is ignored.
        if (selectedCategory.ToString() == sender.name)
            return;

        SelectCategoryMenu( (CATEGORY) Enum.Parse(typeof(CATEGORY), sender.name));
    }

    public void SelectCategoryMenu(CATEGORY category)
    {
        // QUEST shows only the coming-soon box and leaves the current selection in place.
        if (category == CATEGORY.QUEST)
        {
            //준비 중입니다.
            CommonTools.MessageBox(Localization.instance.Get("UPDATE_COMING_SOON"));
            return;
        }

        selectedCategory = category;
        
        foreach (UIImageButton btn in menuBtnList)
        {
            // The active category's button is disabled and the others are enabled, so only other
            // categories can be clicked.
            if (category.ToString() != btn.name)
                btn.isEnabled = true;
            else
                btn.isEnabled = false;
        }

        
		// 일일과제	현재 이미지 비활성			// 일일과제	보상 및 내용 비활성
        dailyQuestAdditionTitle.SetActive(false);

        
		// 일러스트북	현재 이미지 비활성
        illustBookDesc.SetActive(false);

        
		// 일일과제 패널		닫기		// 일러스트북 패널		닫기		// 일러스트북 이벤트 패널		닫기
        dailyQuestPanel.gameObject.SetActive(false);
        illustBookPanel.gameObject.SetActive(false);
        illustBookEventPanel.gameObject.SetActive(false);

        
		//버튼 글자 색
        for (int i = 0; i < BtnCaption.Length; i++)
        {
            // Null entries in BtnCaption are skipped.
            if (BtnCaption[i])
                BtnCaption[i].color = new Color32(0xc2,0x95,0x7c,0xff);
        }
        switch (category)
        {
            // Daily quest is the only category that also shows the addition title.
            case CATEGORY.DAILY_QUEST:
                dailyQuestAdditionTitle.SetActive(true);
                dailyQuestPanel.gameObject.SetActive(true);
                BtnCaption[0].color = Color.white;
                break;
            case CATEGORY.QUEST:
                break;
            case CATEGORY.ILLUST_BOOK:
                illustBookPanel.gameObject.SetActive(true);
                illustBookDesc.SetActive(true);
                BtnCaption[1].color = Color.white;
                break;
            case CATEGORY.ILLUST_BOOK_EVENT:
                illustBookEventPanel.gameObject.SetActive(true);
                BtnCaption[2].color = Color.white;
                break;
        }
    }

    void OnBack()
    {
        CommonTools.LoadLevel("MainMenu", false);
    }

    /// <summary>
    /// Removes the event tab: it hides the event panel and button, then moves the quest button into
    /// the event button's place.
    /// </summary>
    public void CloseIllustBookEvent()
    {
        illustBookEventPanel.gameObject.SetActive(false);
        menuBtn_IllustBookEvent.gameObject.SetActive(false);
        menuBtn_Quest.transform.localPosition = new Vector3(menuBtn_IllustBookEvent.transform.localPosition.x,
                                                            menuBtn_IllustBookEvent.transform.localPosition.y,
                                                            menuBtn_IllustBookEvent.transform.localPosition.z);
    }
}
