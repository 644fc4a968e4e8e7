/*
 * Refreshes a game-mode menu button each time Check is called. A balance setting of zero hides the
 * button. Otherwise the button is shown and three badges are updated in order: the new-content
 * mark, then the buff mark, then the PvP ranking event mark. The buff mark has to follow the new
 * mark because its position depends on whether the new mark ended up visible.
 */
using UnityEngine;

public class GamemodeButton : MonoBehaviour
{
	[SerializeField]
	MenuLock menulock;

	[SerializeField]
	AssetBundleBgLoader bgLoader;

	[SerializeField]
	UIButtonMessage buttonMessage;

	[SerializeField]
	string balanceSettingKey;
	
	[SerializeField]
	Transform buffMarkXform;
	
	[SerializeField]
	Transform pvpRankingEventMark;
	
    /// <summary>
    /// Built from a resource prefab the first time a new mark is needed, then kept and toggled on
    /// later checks.
    /// </summary>
    Transform newMarkXform;
	bool isNewMarkOn { get {
			return newMarkXform != null && newMarkXform.gameObject.activeSelf == true;
	} }

	public void Check()
	{
		// 밸런스 세팅코드로 비활성화
		if(string.IsNullOrEmpty(balanceSettingKey) == false
		   && GameDB.instance.GetBalanceSettingValue (balanceSettingKey) == 0) {
			CommonTools.SafeSetActive(gameObject, false);
			return;
		}

		CommonTools.SafeSetActive(gameObject, true);

		
		_CheckNewMark();

		_CheckBuffMark();
		
		_CheckPvPRankingEvent();
    }

    private void _CheckNewMark()
    {
		if (menulock != null && menulock.IsLock() == false) {
        	string code = menulock.contents_code;
            GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode(code);
            // The mark appears only when the menu is unlocked, its unlock entry is flagged new,
            // and the content has never been checked. Every other path falls through and hides an
            // existing mark.
            if (info != null && info.new_mark == true && ContentsRollBook.HaveEverChecked(code) == false)
            {
                if (newMarkXform == null) {
                    GameObject new_mark_prefab = Resources.Load("Prefabs/Common/NewMenu", typeof(GameObject)) as GameObject;
                    GameObject new_mark_obj = CommonTools.AddChild(this.gameObject, new_mark_prefab, false);
                    newMarkXform = new_mark_obj.transform;
                }

				newMarkXform.gameObject.SetActive(true);
                newMarkXform.localPosition = new Vector3(0, 216, -6);
				return;
            }
		}

        // 뉴마크가 보이지 않는 조건
        if (newMarkXform != null) {
			newMarkXform.gameObject.SetActive(false);
		}
    }

	private void _CheckBuffMark()
	{
		if (buffMarkXform == null)
			return;

		// Moves the buff mark down from y 152 to y 125 while the new mark is visible.
		buffMarkXform.localPosition = (isNewMarkOn == false) ? new Vector3(50, 152, -10) : new Vector3(50, 125, -10);
	}
	
	private void _CheckPvPRankingEvent()
	{
		// Only the button whose lock code is "PvP" drives the event mark. The mark is active while
		// the ranking event is valid.
		if(pvpRankingEventMark != null && menulock.contents_code == "PvP")
		{
			pvpRankingEventMark.gameObject.SetActive(UserDB.instance.IsValidPvpRankingEvent());
		}
	}
}
