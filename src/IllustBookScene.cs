/*
 * Hosts the illustration-book screen and its row of category buttons. InitUI renames each button
 * object to a CATEGORY name, so a click can map the sender's name back to the enum.
 * SelectCategoryMenu disables the chosen button, hides both panels and the description, resets
 * every caption color and then shows only the chosen panel. Start opens ILLUST_BOOK first and
 * sends the server's event data straight to the event panel's handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IllustBookScene : MonoBehaviour {
	
	public UITexture bg;

    public GameObject menuBtn_Quest;
    public GameObject menuBtn_IllustBook;
    public GameObject menuBtn_IllustBookEvent;

    public IllustBookPanel illustBookPanel;
    public IllustBookEventPanel illustBookEventPanel;
    public GameObject illustBookDesc;

    /// <summary>
    /// Holds the buttons in the order InitUI adds them. This screen has no daily-quest button.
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
    /// Caption index 0 is set for DAILY_QUEST, 1 for ILLUST_BOOK and 2 for ILLUST_BOOK_EVENT in
    /// SelectCategoryMenu.
    /// </summary>
    public UILabel[] BtnCaption = new UILabel[3];

    private CATEGORY selectedCategory = CATEGORY.ILLUST_BOOK;


    void Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

        InitUI();

        SelectCategoryMenu(selectedCategory);

        // 유저의 일러스트북 이벤트 조회
        StartCoroutine(NetworkManager.instance.RequestGetIllustBookEvent(
                                            illustBookEventPanel.OnGetIllustBookEventResult));
    }

    void InitUI()
    {
        // These names are what OnCategoryMenuUIClick parses back into CATEGORY, so renaming an
        // object elsewhere breaks that parse.
        menuBtn_Quest.name = CATEGORY.QUEST.ToString();
        menuBtn_IllustBook.name = CATEGORY.ILLUST_BOOK.ToString();
        menuBtn_IllustBookEvent.name = CATEGORY.ILLUST_BOOK_EVENT.ToString();

        menuBtnList.Add(menuBtn_Quest.GetComponent<UIImageButton>());
        menuBtnList.Add(menuBtn_IllustBook.GetComponent<UIImageButton>());
        menuBtnList.Add(menuBtn_IllustBookEvent.GetComponent<UIImageButton>());

        foreach (UIImageButton btn in menuBtnList)
            UIEventListener.Get(btn.gameObject).onClick += OnCategoryMenuUIClick;
    }

    void OnCategoryMenuUIClick(GameObject sender)
    {
        // A click on the category already selected does nothing.
        if (selectedCategory.ToString() == sender.name)
            return;

        // Enum.Parse throws if the sender's name is not a CATEGORY name. Only objects renamed in
        // InitUI are wired to this handler.
        SelectCategoryMenu( (CATEGORY) Enum.Parse(typeof(CATEGORY), sender.name));
    }

    public void SelectCategoryMenu(CATEGORY category)
    {
        // QUEST only shows a coming-soon message. The selection, buttons and panels stay as they
        // were.
        if (category == CATEGORY.QUEST)
        {
            CommonTools.MessageBox(Localization.instance.Get("UPDATE_COMING_SOON")); //준비 중입니다.
            return;
        }

        selectedCategory = category;

        foreach (UIImageButton btn in menuBtnList)
        {
            // The selected button is disabled so it cannot be pressed again. Every other button is
            // enabled.
            if (category.ToString() != btn.name)
                btn.isEnabled = true;
            else
                btn.isEnabled = false;
        }

        
		// 일러스트북	현재 이미지 비활성
        illustBookDesc.SetActive(false);

        
		// 일러스트북 패널		닫기		// 일러스트북 이벤트 패널		닫기
        illustBookPanel.gameObject.SetActive(false);
        illustBookEventPanel.gameObject.SetActive(false);

        
		//버튼 글자 색
        for (int i = 0; i < BtnCaption.Length; i++)
        {
            // Empty caption slots are skipped, because the UnityEngine.Object bool test is false
            // for missing references.
            if (BtnCaption[i])
                BtnCaption[i].color = new Color32(0xc2,0x95,0x7c,0xff);
        }
        switch (category)
        {
            case CATEGORY.DAILY_QUEST:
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
    /// Hides the event panel and its button, then moves the quest button to the event button's
    /// position so the menu row has no gap.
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
