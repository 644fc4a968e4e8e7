/*
 * A popup that shows another player's profile: name, level, counts, team power and one character
 * per filled slot child. It also has a like button whose pressed state is remembered per gsn
 * through PlayerPrefsWrapper. Start gives the two decoration sprites their animations, and
 * UpdateFriendInfo fills in everything else. UpdateFriendInfo must run before OnLikeButtonClick,
 * which reads the stored gsn and like count.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendInfoPanel : MonoBehaviour {
	// 백그라운드 이미지
	public UITexture bg;
	// 프로파일 픽쳐.
	public GameObject friendPicture;
	// 상세정보판넬
	public GameObject friendInfoPanel;
	// 정보판넬 : 사진.
	public UITexture friendPhoto;
	public ProfilePhoto profilePhoto;

	// 정보판넬 : 이름.
	public UILabel friendName;
	// 정보판넬 : 레벨.
	public UILabel friendLevel;
	// 정보판넬 : 링.
	public UISlider friendExp;

	// 팀등급.
	public UILabel friendTeamGrade;
	// 팀파워.
	public UILabel friendTeamPower;
	// 응원수
	public UILabel friendViewCountLabel;
	// 하트수
	public UILabel friendLikeCountLabel;
	// 응원버튼
	public UIImageButton likeButton;
	// 보스레이드 아이콘
	public UISprite friendBossRaidIcon;
	// 응원수.
	private int friendLikeCount;
	// 상대방 ID.
	private long friendGsn;

	//들어오는 유저 확인.
	public GameObject playboy;
	/// <summary>
	/// Start copies the animation library from a loaded character prefab onto each of these sprites
	/// and plays "idle".
	/// </summary>
	public GameObject playgirl;

	// Use this for initialization
	void Start () {
		//들어오는 유저 확인.
		tk2dAnimatedSprite playboySprite = playboy.GetComponent<tk2dAnimatedSprite>();
		GameObject playboyPrefab = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_boy");
		playboySprite.anim = playboyPrefab.GetComponent<tk2dAnimatedSprite>().anim;
		playboySprite.Play("idle");
		
		tk2dAnimatedSprite playgirlSprite = playgirl.GetComponent<tk2dAnimatedSprite>();
		GameObject playgirlPrefab = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_girl");
		playgirlSprite.anim = playgirlPrefab.GetComponent<tk2dAnimatedSprite>().anim;
		playgirlSprite.Play("idle");
	}

	// 상대방 정보 업데이트
	public void UpdateFriendInfo(long gsn, string name, int level, int teampower, int viewCount, int likeCount, int bossRaidIcon, List<long> characterSlotInfo, 
		Dictionary<long, UserDB.UserOwnedCharacter> characters, int activeUnitIndex)
	{
		this.friendGsn = gsn;
		// Kept so the like button can show the count plus one without waiting for the server.
		this.friendLikeCount = likeCount;

		// 사진 비활성화
		friendPicture.SetActive(false);
		// 이름
		friendName.text = name;
		// 레벨
		friendLevel.text = level.ToString();
		// 경험치 초기화.
		friendExp.sliderValue = 0f;
		// 응원수
		this.friendViewCountLabel.text = viewCount.ToString();
		this.friendLikeCountLabel.text = likeCount.ToString();
        //보스레이드 아이콘
        if (bossRaidIcon > 0)
        {
            // Any value above zero shows the icon; zero or below hides it.
            friendBossRaidIcon.gameObject.SetActive(true);
        }
        else
        {
            friendBossRaidIcon.gameObject.SetActive(false);
        }

		// 캐릭터 정보.
		List<UserDB.UserOwnedCharacter> userSlotCharacters = new List<UserDB.UserOwnedCharacter>();
		// Slot i is drawn by the child named FriendInfoSlot_i. A value of -1 or less hides that
		// slot. Any other value must be a key in characters, or the lookup throws.
		for (int idx = 0; idx < characterSlotInfo.Count; ++idx) {
			string friendCharPic = "FriendInfoSlot_" + idx.ToString();
			FriendSlotInfo curInfo = gameObject.transform.Find (friendCharPic).GetComponent<FriendSlotInfo>();
			if (characterSlotInfo[idx] > -1) {
				UserDB.UserOwnedCharacter slotCharInfo = characters[characterSlotInfo[idx]];
				curInfo.SetCharacter(slotCharInfo);
				userSlotCharacters.Add(slotCharInfo);
			}
			else
				curInfo.gameObject.SetActive(false);
		}

		// 팀파워 업데이트.
		friendTeamGrade.text = CharacterHelper.GetTeamGrade (teampower);
		// Both the grade and the power text come from teampower through CharacterHelper.
		friendTeamPower.text = CharacterHelper.GetTeamAndSkillPowerString (teampower);
		
		
		// 2014-09-05
		// 좋아요 버튼 활성화 처리.
		string likeKey = PlayerPrefsWrapper.GetString (
			string.Format("friendLike_{0}",friendGsn), string.Empty);
		// Only the exact string "true" disables the button; otherwise the button keeps whatever
		// state it already has.
		if (likeKey == "true") {
			likeButton.target.color = WeaponSelectManager.GetDisableColor();
			likeButton.isEnabled = false;
		}

		
	}
	
	// 좋아요버튼 클릭 이벤트
	public void OnLikeButtonClick() {
		// 서버에 팔로우 보낸다.
		StartCoroutine(NetworkManager.instance.RequestFriendLike(this.friendGsn, null));
		// 넘어온 하트수.
		friendLikeCountLabel.text = (this.friendLikeCount + 1).ToString();
		
		// The request has no callback, so the count shown is local. Storing "true" under
		// friendLike_ plus the gsn makes UpdateFriendInfo disable the button for this friend next
		// time.
		PlayerPrefsWrapper.SetString (
			string.Format("friendLike_{0}",friendGsn), "true");
		
		this.likeButton.target.color = WeaponSelectManager.GetDisableColor();
		this.likeButton.isEnabled = false;
		
	}
	// X버튼.
	void OnClosePopup() {
		// Closing destroys the panel's whole GameObject.
		UnityEngine.Object.Destroy (this.gameObject);
	}
}
