using UnityEngine;

/// <summary>
/// Single instance manager for the bottom bar; its own collider sits over the bar to block clicks
/// and show a warning.
/// </summary>
public class NavigationMenuManager : MonoBehaviour
{
    public UIGrid menuGrid; //메뉴그리드
    public GameObject leftButtonPos;
    public GameObject rightButtonPos;
    public GameObject menuPanel;
    public GameObject letterboxPanel;

    public static NavigationMenuManager inst;
    
    private GameObject shortWarningMsg;

    private void Awake()
    {
        if (inst != null)
        {
            // Removes only this component on a second instance; the first keeps the static
            // reference.
            Destroy(this);
            return;
        }
        inst = this;
        LockMenu(false);	//메뉴 잠그기
    }

    private void Start()
    {
        // Set before the grid is repositioned so cell spacing applies to the scaled icons.
        menuGrid.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        leftButtonPos.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        rightButtonPos.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
        for (int i = 0; i < menuGrid.transform.childCount; i++)
        {
            NavigationMenuListner menuIconListener = menuGrid.transform.GetChild(i).GetComponent<NavigationMenuListner>();
            // The icon whose scene name matches the loaded scene starts out selected.
            if (menuIconListener && Application.loadedLevelName == menuIconListener.sceneNameForSelectedIcon)
            {
                menuIconListener.OnSelected();  //선택됨
            }
        }
        menuGrid.enabled = true;	//메뉴 그리드?
        menuGrid.cellWidth = 102.0f;	//셀의 폭
        menuGrid.Reposition();	//그걸 리포지션해라
        var p = menuPanel.GetComponent<TweenPosition>();	//메뉴 패널의 트윈 포지션을 가져옴
        CommonTools.TweenReplay(p, false);	//트윈 리플레이?
    }

    public void LockMenu(bool isLock)	//메뉴 잠그기
    {
        var boxCollider = GetComponent<BoxCollider>();  //박스 콜라이더 가져옴
        boxCollider.center = new Vector3(0, 60, -10);	//중심좌표 설정
        // Enabling the collider is what locks the bar: it catches clicks and OnClick shows the
        // warning.
        collider.enabled = isLock;	//콜라이더 활성화 여부
    }
	
	public void LockMenuExceptRightButton()	//오른쪽 버튼을 제외한 메뉴 잠그기
    {
        var boxCollider = GetComponent<BoxCollider>();  //박스 콜라이더 가져옴
        // Centered 300 units left so the right button stays clickable.
        boxCollider.center = new Vector3(-300, 60, -10);	//중심좌표 설정
        collider.enabled = true;	//콜라이더 활성화
    }

    public void ShowLetterBox(bool forward, bool showMenu = true)
    {
        menuPanel.SetActive(showMenu);
        if (showMenu)
        {
            var p = menuPanel.GetComponent<TweenPosition>();	//메뉴 위치
            p.Play(forward);	//움직여
        }
        letterboxPanel.SetActive(true);	//활성화
        var a = letterboxPanel.GetComponent<TweenAlpha>();
        a.Play(forward);
        if (forward)
        {
            // Showing clears the callback; hiding sets one to turn the letterbox off when the fade
            // ends.
            a.eventReceiver = null;
            a.callWhenFinished = "";
        }
        else
        {
            a.eventReceiver = gameObject;
            // This string must match the private method name below exactly or the letterbox is
            // never hidden.
            a.callWhenFinished = "DisalbleLetterBox";
        }
    }

    public GameObject GetLeftMenuButton(int index)	//메뉴 왼쪽 버튼 가져오기
    {
        // Index must be below the child count or GetChild throws.
        return leftButtonPos.transform.GetChild(index).gameObject;
    }

    public GameObject GetRightMenuButton(int index)	//메뉴 오른쪽 버튼 가져오기
    {
        return rightButtonPos.transform.GetChild(index).gameObject;
    }

    public void ShowLeftMenuButton(bool enabled)	//왼쪽 메뉴 표시
    {
        leftButtonPos.SetActive(enabled);
    }

    public void ShowRightMenuButton(bool enabled)	//오른쪽 메뉴 표시
    {
        rightButtonPos.SetActive(enabled);
    }

    public void OnSelectedItem(string gameObjectName)	//선택된 항목 선택하기
    {
        for (int i = 0; i < menuGrid.transform.childCount; i++)
        {
            NavigationMenuListner menuIconListener = menuGrid.transform.GetChild(i).GetComponent<NavigationMenuListner>();
            if (menuIconListener && menuIconListener.isSelectedWhenClick)
            {
                if (menuIconListener.gameObject.name == gameObjectName)
                {
                    menuIconListener.OnSelected();
                }
                else
                {
                    menuIconListener.OnUnselected();
                }
            }
        }
    }

    private void DisalbleLetterBox()
    {
        letterboxPanel.SetActive(false);
    }

    private void OnClick()
    {
        Vector2 warnignPosition = Input.mousePosition;
        // Only one warning is made until the old one is gone, so repeat clicks do not stack them.
        if (shortWarningMsg == null)
        {
            shortWarningMsg = CommonTools.ShortWarningMsg(Localization.instance.Get("NAVIMENUMANAGER_MSG01"), warnignPosition);
        }        
    }

    // Tutorial 동안 Menu 위의 Panel BoxCollider 풀지 결정. 임시 처리로서 Global Scene인 MenuLayout 내의
    // AnchorTopInfo 가 가진 BoxCollider 를 끄고, 여기서 다루기로 했음
    public void LockNavigationMenu(bool enable)
    {
		// UI Root 내의 Panel 중 활성화 Object 를 찾아 
		GameObject uiRoot = null;
		// Any missing step, root, AnchorTopInfo or its collider, makes the call do nothing.
		uiRoot = GameObject.Find("UI Root (2D)");
		if (uiRoot != null)
		{	
		    GameObject anchorTop = null;
            Transform anchorTopTransform = uiRoot.transform.Find("Camera/AnchorTopInfo");

            if (anchorTopTransform != null)
            {
                anchorTop = anchorTopTransform.gameObject;
            }

		    BoxCollider bc = null;
		    if (anchorTop != null)
		    {
		        bc = anchorTop.GetComponent<BoxCollider>();	
		    }

		    if (bc != null)
		    {
		        bc.enabled = enable;
		    }
		}

	}
}
