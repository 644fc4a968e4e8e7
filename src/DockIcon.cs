/*
 * Drives one slot of a battle dock: it shows a character portrait, or the skill icon when the
 * skill is on, grows as the input nears it, animates HP changes polled from the bound Character
 * each frame, and scrolls an over-long skill description. Init must run before UpdateTransform,
 * because it stores the rest position, offset and screen scale used by the magnify math.
 * InitCharacter sets the portrait and state, and SetCharacter binds the live Character and fills
 * the tooltip. Visible changes go through Refresh, which switches on state and calls UpdateIcon to
 * choose between an animated face swap and a direct one.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class DockIcon : MonoBehaviour
{
	/// <summary>
	/// Scale reached when the input sits exactly over the icon; it eases back to 1 as the input
	/// moves away.
	/// </summary>
	private const float MAX_DOCK_MEMBER_SCALE_SIZE = 2.0f;
	/// <summary>
	/// mScaleRange is the offset times this, so the magnify reaches out to twice the spacing passed
	/// to Init.
	/// </summary>
	private const float OFFSET_SCALE = 2.0f;

	public enum State
	{
		EmptyIcon,
		Normal,
		Dead,
		TurnEnd
	}
	private enum ToggleState
	{
		Deselect,
		Selected,
		TryToggle,
	}

	/// <summary>
	/// Read by Refresh; after changing it, call Refresh or set refresh so the visuals follow.
	/// </summary>
	public State state = State.Normal;
	/// <summary>
	/// One-shot request polled in Update, which clears it and runs Refresh on the next frame.
	/// </summary>
	public bool refresh = false;
	public bool isFriendSlot = false;

	/// <summary>
	/// Zero means InitCharacter loaded no character; SetSkillUsable and IsSkillAvailable treat zero
	/// as an empty slot.
	/// </summary>
	public long characterSrl = 0;
	public GameObject skillObj;
	public UITexture skillIcon;
	public UIAtlas skillAtlas;
	/// <summary>
	/// Normalized UV rectangle of the skill icon inside skillAtlas, computed in SetSkillInfo and
	/// applied by ChangeIllust.
	/// </summary>
	private Rect skillIconRect;

	public GameObject characterObj;
	public UITexture charIllust;
	public UISprite lockIcon;
	public UILabel bgLabel;
	public UISlider hpSlider;

	private bool isSelected = false;
	public GameObject selectMark;
	public Transform tooltipTransform;
	public TweenAlpha enableEffect;

	private Vector3 mInitWorldPos;
	private Vector2 mInitScreenPos;
	private float mOffset;
	private float mScaleRange;
	private float mGuiScale;

	private Shader originCharacterShader = null;
	private Shader originSkillShader = null;
	private Shader grayShader = null;

	private DockIconAttacked iconAttacked;
	private UISliderAnimation hpSliderAnimation;
	/// <summary>
	/// isSkillOn is the wanted face and lastSkillOn the face at the previous UpdateIcon; a
	/// difference triggers the animated swap.
	/// </summary>
	private bool isSkillOn = false;
	private bool lastSkillOn = false;
	/// <summary>
	/// Set once a swap has run ChangeIllust; RotateIllust polls it before starting its second half.
	/// </summary>
	private bool isChangedIllust = false;
	private Character character;
	/// <summary>
	/// Last HP seen; it starts at 0, so the first poll after SetCharacter counts as a rise.
	/// </summary>
	private int hp;

	private Color32 illustNormalColor = new Color32(128, 128, 128, 255);
	private Color32 skillNormalColor = new Color32(255, 255, 255, 255);
	private Color32 grayscaleColor = new Color32(100, 100, 100, 255);

	private TweenRotation twRot;
	/// <summary>
	/// Per-icon stagger for the flip tween, taken from the digits in the object's name.
	/// </summary>
	private float tweenDelay;

	private UILabel scrolldesclabel;
	private bool scrolldesc = false;
	private Vector3 scrollStart;
	private float scrollupdatex = 0.0f;

	private string skillname = string.Empty;
	private string skilldesc = string.Empty;
	private string skillIconName = string.Empty;

	private ToggleState toggleState = ToggleState.Deselect;

    [SerializeField]
    private GameObject dockUltimateClick;

    [SerializeField]
    private UISprite dockUltimateBg;

    [SerializeField]
    private GameObject dockUltimateCanReserve;

    [SerializeField]
    private GameObject dockUltimateSelectedUp;

    [SerializeField]
    private UILabel dockUltimateCount;


	void Awake()
	{
		// Cached so UpdateSkillToolTip and Update scroll relative to the label's authored
		// position.
		scrolldesclabel = tooltipTransform.FindChild ("DescObj/LabelDesc").GetComponent<UILabel>();
		scrollStart = scrolldesclabel.transform.localPosition;
	}

	// Use this for initialization
	void Start ()
	{
		// Loaded in Start, so UpdateIcon and ChangeIllust check it for null before use.
		grayShader = Resources.Load( "Shaders/Grayscale" ) as Shader;

		// Creates the hit-flash child that Update starts on HP loss and stops on HP gain.
		GameObject obj = CommonTools.AddChild(gameObject, Resources.Load ("Prefabs/UI/Battle/DockIconAttacked") as GameObject);
		iconAttacked = obj.GetComponent<DockIconAttacked> ();

		hpSliderAnimation = hpSlider.GetComponent<UISliderAnimation>();
		// The slider animation is optional; without it the bar is neither animated nor switched to
		// the enemy sprite. It gets this object and RevertSlider as its end callback, and
		// RevertSlider restores the team bar sprite.
		if(hpSliderAnimation != null) {
			hpSliderAnimation.sliderSound = null;
			hpSliderAnimation.listner = gameObject;
			hpSliderAnimation.endFunctionName = "RevertSlider";
		}

		// Added at runtime, so twRot is null until Start; UpdateIcon uses that to skip the
		// animated swap before then.
		twRot = this.gameObject.AddComponent<TweenRotation>();

		// The name must contain digits or int.Parse throws; e.g. "Icon3" gives 3 * 0.05 = 0.15 s
		// of flip delay.
		string tempStr = Regex.Match(gameObject.name, @"\d+").Value;
		tweenDelay = int.Parse(tempStr) * 0.05f;
	}

	// Update is called once per frame
	void Update ()
	{
		if(refresh)
		{
			refresh = false;
			Refresh();
		}

		if(null != character)
		{
			// Example: cached 100, current 80, maxHp 200: isValueUp is false, the bar switches to
			// the enemy sprite and animates toward 0.4, and the hit flash starts. A rise stops the
			// flash instead.
			if( hp != character.hp )
			{
				bool isValueUp = ( hp < character.hp ) ? true : false;
				
				hp = character.hp;

				if(hpSliderAnimation != null) {
					if(!isValueUp) {
						hpSlider.foreground.GetComponent<UISprite>().spriteName = "InGame_HP_Bar_Enemy";
					}
					hpSliderAnimation.PlayFromCurrent((float)character.hp / character.maxHp, 0, isValueUp);
				}

				if(isValueUp)	iconAttacked.StopAttackedEffect();
				else iconAttacked.StartAttackedEffect();
			}
		}

		// Moves the description left at 100 units per second. Once the label's right edge passes
		// scrollStart.x, it wraps to half the panel's clip width and repeats.
		if( scrolldesc )
		{
			UILabel label = tooltipTransform.FindChild("DescObj/LabelDesc").GetComponent<UILabel>();//스킬 설명
			UIPanel panel = tooltipTransform.FindChild ("DescObj").GetComponent<UIPanel> ();//스킬 설명 패널
			Bounds mBounds = NGUIMath.CalculateRelativeWidgetBounds(label.transform);
			Vector3 labelSize = Vector3.Scale(mBounds.size, label.transform.localScale);
			scrollupdatex -= Time.deltaTime * 100.0f;
			if (scrollupdatex + labelSize.x < scrollStart.x)
			{
				scrollupdatex = (panel.clipRange.z / 2);
			}
			scrolldesclabel.transform.localPosition = new Vector3( scrollupdatex, scrollStart.y, scrollStart.z );
		}
	}

	public void Init( Vector2 originalPos, float offSet )
	{
		// The current local position becomes the rest position that UpdateTransform offsets from
		// and ResetTransfrom restores, so call Init while the icon is at rest.
		mInitWorldPos = this.transform.localPosition;
		mInitScreenPos = originalPos;
		mOffset = offSet;
		mScaleRange = mOffset * OFFSET_SCALE;
		// Screen height relative to a 640-pixel reference, used to scale the y lift; e.g. 1280 px
		// gives 2.
		mGuiScale = (float)Screen.height / 640.0f;
		// isFriendSlot must be set before Init for this label to match.
		bgLabel.gameObject.SetActive(isFriendSlot);
	}

	/// <summary>
	/// 현재 인풋 위치에 따라 사이즈 변경
	/// </summary>
	public void UpdateTransform( Vector2 curInputScreenPos )
	{
		// Empty slots keep their rest size and position.
		if(state == State.EmptyIcon) {
			return;
		}

		// Only horizontal distance counts. The offset must be nonzero, since sizeRatio divides by
		// mScaleRange.
		float dist = mInitScreenPos.x - curInputScreenPos.x;
		float clamportDist = Mathf.Clamp( Mathf.Abs(dist), 0.0f, mScaleRange );
		float sizeRatio = clamportDist / mScaleRange;

		float angle = sizeRatio * Mathf.PI / 2f;
		// Eases by cos^4. With mScaleRange 100, dist 0 gives scale 2; dist 50 gives cos(pi/4)^4 =
		// 0.25, so 1.25; dist 100 or more gives 1.
		float newScale = 1f + (MAX_DOCK_MEMBER_SCALE_SIZE - 1f) * Mathf.Cos(angle) * Mathf.Cos(angle) * Mathf.Cos(angle) * Mathf.Cos(angle);
		this.transform.localScale = new Vector3( newScale, newScale, newScale );

		Vector3 worldPos = mInitWorldPos;
		float yFactor = 0.5f;
		// The lift grows with the scale; e.g. offset 50, scale 2, mGuiScale 2 raise y by 50 * 1 *
		// 0.5 / 2 = 12.5. Each call also moves z by -17 from rest, and ResetTransfrom undoes both.
		worldPos.y += ( mOffset * ( newScale - 1.0f )  * yFactor) / mGuiScale;
		worldPos.z += -17.0f;
		this.transform.localPosition = worldPos;
	}

	public void ResetTransfrom()
	{
		this.transform.localScale = new Vector3( 1f, 1f, 1f );
		this.transform.localPosition = mInitWorldPos;
	}

	/// <summary>
	/// The same horizontal distance from the Init screen position that UpdateTransform scales by.
	/// </summary>
	public float GetDistance(Vector2 curInputScreenPos)
	{
		return Mathf.Abs( mInitScreenPos.x - curInputScreenPos.x );
	}

	public void Refresh()
	{
		switch(state)
		{
		// Empty: hides the skill face, the portrait and the HP bar.
		case State.EmptyIcon:
			skillObj.SetActive(false);
			characterObj.SetActive(false);
			hpSlider.gameObject.SetActive(false);
			UpdateUltimateSkillStatus();
			break;
		// Normal: updates the face, hides the lock and shows the HP bar.
		case State.Normal:
			UpdateIcon();

			lockIcon.gameObject.SetActive(false);
			hpSlider.gameObject.SetActive(true);
			UpdateSelectMark();
			UpdateUltimateSkillStatus();
			break;
		// Dead: disables both colliders so neither face takes taps, hides the HP bar, stops the
		// hit flash and restores the bar sprite.
		case State.Dead:
			skillObj.SetActive(false);
			skillObj.GetComponent<BoxCollider>().enabled = false;
			characterObj.SetActive(true);
			characterObj.GetComponent<BoxCollider>().enabled = false;

			UpdateIcon();

			UpdateSelectMark();
			UpdateUltimateSkillStatus();
			lockIcon.gameObject.SetActive(false);
			hpSlider.gameObject.SetActive(false);

			iconAttacked.StopAttackedEffect();
			RevertSlider();
			break;
		// TurnEnd: like Normal, but with the lock icon shown.
		case State.TurnEnd:
			UpdateIcon();

			UpdateSelectMark();
			UpdateUltimateSkillStatus();
			lockIcon.gameObject.SetActive(true);
			hpSlider.gameObject.SetActive(true);
			break;
		}
	}

	private void UpdateIcon()
	{
		// Checks run in priority order. Death greys the portrait. A changed skill face plays the
		// animated swap once twRot exists. Before Start, or after a finished swap, ChangeIllust
		// applies directly. Otherwise Normal restores colors and shaders.
		if(state == State.Dead) {
			charIllust.color = grayscaleColor;
			if(grayShader != null) {
				charIllust.shader = grayShader;
			}

			StopAlphaFade();
		}
		else if(isSkillOn != lastSkillOn && twRot != null) {
			StartCoroutine(ChangeIcon());
		}
		else if(twRot == null || isChangedIllust) {
			ChangeIllust ();
		}
		else if (state == State.Normal) {
			charIllust.color = illustNormalColor;
			if(originCharacterShader != null) {
				charIllust.shader = originCharacterShader;
			}
			skillIcon.color = skillNormalColor;
			if(originSkillShader != null) {
				skillIcon.material.shader = originSkillShader;
			}
		}

		// Recorded last, so the next call sees no change unless isSkillOn moves or StopChangeIcon
		// forces one.
		lastSkillOn = isSkillOn;
	}

	/// <summary>
	/// Applies the face chosen by isSkillOn. The portrait object is made active, and only the
	/// visible face's collider is enabled. The skill face takes the atlas texture and the UV rect
	/// from SetSkillInfo, and is tinted grey when IsSkillAvailable is false. A dead character's
	/// portrait gets the grey color and shader.
	/// </summary>
	private void ChangeIllust() {
		bool isDie = state == State.Dead;
		bool grayscale = false;
		
		skillObj.SetActive(isSkillOn);
		skillObj.GetComponent<BoxCollider>().enabled = isSkillOn;
		characterObj.SetActive(true);
		characterObj.GetComponent<BoxCollider>().enabled = !isSkillOn;
		if(isSkillOn) {
			skillIcon.mainTexture = skillAtlas.texture;
			skillIcon.uvRect = skillIconRect;
			skillIcon.color = skillNormalColor;

			if(!IsSkillAvailable()) grayscale = true;
		}
		else {
			charIllust.color = illustNormalColor;
			if(originCharacterShader != null) {
				charIllust.shader = originCharacterShader;
			}
			skillIcon.color = skillNormalColor;
			if(originSkillShader != null) {
				skillIcon.material.shader = originSkillShader;
			}

			if(state == State.Dead) grayscale = true;
		}
		if(grayscale) {
			skillIcon.color = grayscaleColor;
		}
		
		if(isDie) {
			charIllust.color = grayscaleColor;
			if(grayShader != null) {
				charIllust.shader = grayShader;
			}
		}
		else {
			charIllust.color = illustNormalColor;
			charIllust.shader = originCharacterShader;
		}
	}

	/// <summary>
	/// Two-stage flip. After tweenDelay it rotates 0 to 90 degrees about y while scaling to 1.5.
	/// The face is swapped in onFinished at the edge-on point. It then rotates 270 to 360 while
	/// scaling back to 1, and starts or stops the fade to match isSkillOn.
	/// </summary>
	private IEnumerator RotateIllust( Vector3 _finalPos )
	{
		isChangedIllust = false;
		
        Vector3 bigScale = new Vector3( 1.5f, 1.5f, 1.0f );
		twRot.delay = tweenDelay;
		twRot.duration = 0.1f;
		twRot.from = Vector3.zero;
		twRot.to = new Vector3(0, 90, 0);

		twRot.onFinished = delegate (UITweener temp)
		{
			ChangeIllust();

			isChangedIllust = true;
		};
		twRot.Reset ();
		twRot.Play (true);
		TweenScale twScale = TweenScale.Begin(gameObject, 0.1f, bigScale);
		twScale.from = Vector3.one;
		twScale.delay = twRot.delay;
		

		// Yields a frame at a time until the first tween's onFinished has run ChangeIllust.
		while(!isChangedIllust)
		{
			yield return null;
		}
		
		twRot.delay = 0;
		twRot.from = new Vector3(0, 270, 0);
		twRot.to = new Vector3(0, 360, 0);
		twRot.onFinished = delegate (UITweener temp)
		{
			if(isSkillOn)
			{
				PlayAlphaFade();
			}
			else
			{
				StopAlphaFade();
			}
		};
		twRot.Reset ();
		twRot.Play (true);
		twScale = TweenScale.Begin(gameObject, 0.1f, Vector3.one);
		twScale.from = bigScale;
		twScale.delay = 0;
	}

	/// <summary>
	/// Swaps the face at once, then replays enableEffect. Its onFinished reactivates the portrait
	/// and fades the skill face, or stops the fade for the portrait. StopAlphaFade runs first so
	/// the fades restart from full alpha.
	/// </summary>
	private IEnumerator ChangeIcon() {
		isChangedIllust = false;
		
		ChangeIllust ();
		isChangedIllust = true;
		enableEffect.onFinished = delegate(UITweener temp) {
			// 캐릭터 보이기
			characterObj.SetActive(true);
			
			if(isSkillOn) {
				PlayAlphaFade();
			}
			else {
				StopAlphaFade();
			}
		};
		StopAlphaFade ();
		
		enableEffect.Reset ();
		
		enableEffect.Play (true);
		
		yield return null;
	}

	/// <summary>
	/// From here on Update polls this character's hp, and SetSkillInfo reads its skill data for the
	/// tooltip.
	/// </summary>
	public void SetCharacter(Character ch)
	{
		character = ch;
		SetSkillInfo();
	}

	private void RevertSlider() {
		hpSlider.foreground.GetComponent<UISprite>().spriteName = "InGame_HP_Bar_MyTeam";
	}

	private void SetSkillInfo()
	{
		if (null == character)
		{
			return;
		}

		// Lookup chain: character id, then leader skill id, then skill info.
		int leader_skill_id = GameDB.instance.GetCharacterInfo( character.characterId ).leader_skill_id;
		GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo( leader_skill_id );

		UISprite skillLebelSprite = skillObj.transform.FindChild ("SkillInfo/SkillGrade").GetComponent<UISprite>();
		skillLebelSprite.spriteName = SkillHelper.GetSkillGradeSpriteName(skillInfo.skill_grade);

		string strLevel = string.Format( "Lv.{0}", character.leader_skill_level );
		// Shows MAX when strengthening is disabled or the level is 30 or more; e.g. level 12 with
		// strengthening gives "Lv.12".
		if( false == skillInfo.enable_skill_strength )
		{
			strLevel = "MAX";
		}
		else
		{
			if( character.leader_skill_level >= 30 )
			{
				strLevel = "MAX";
			}
		}

		UILabel skillLebelLabel = skillObj.transform.FindChild ("SkillInfo/SkillLevel").GetComponent<UILabel>();
		skillLebelLabel.text = strLevel;

		// Kept so ChangeIllust and UpdateIcon can restore the skill material's shader after
		// greying.
		originSkillShader = skillAtlas.spriteMaterial.shader;


		UIAtlas.Sprite sp = skillAtlas.GetSprite(skillInfo.icon);
		// Converts the sprite's pixel rectangle, measured from the atlas top, into UV space
		// measured from the bottom. E.g. a 512x512 atlas and outer (64,128,64,64) give (0.125,
		// 0.625, 0.125, 0.125).
		skillIconRect = new Rect(sp.outer.x/skillAtlas.texture.width, (skillAtlas.texture.height - sp.outer.y - sp.outer.height) / skillAtlas.texture.height,
		                         sp.outer.width/skillAtlas.texture.width, sp.outer.height/skillAtlas.texture.height);
		
		// "[-]" closes the NGUI color tag opened by the prefix.
		skillname = CommonTools.strengthColorStr + skillInfo.name + "[-]";
		skilldesc = LeaderSkillHelper.MakeSkillDesc( character.leader_skill_level, skillInfo );
		skillIconName = skillInfo.icon;
		
		UpdateSkillToolTip();
	}

	/// <summary>
	/// Ignored for empty slots. It shows the tooltip along with the skill face and refreshes, so
	/// UpdateIcon sees the change against lastSkillOn.
	/// </summary>
	public void SetSkillUsable(bool _isOn)
	{
		if(characterSrl == 0)
		{
			return;
		}
		isSkillOn = _isOn;
		
		tooltipTransform.gameObject.SetActive(_isOn);
		
		Refresh ();
	}

	public void SetSkillSelected(bool _isSelected)
	{
		// Scrolling stops first; UpdateSkillToolTip turns it back on if the text is too wide.
		scrolldesc = false;
		isSelected = _isSelected;
		UpdateSelectMark ();
		UpdateSkillToolTip ();
	}

	public void ChangeUltimateSkillToggle()
	{
    }

	/// <summary>
	/// isSkillOn is true only when show is true and the user team is attacking. Hidden: the count
	/// shows the ultimate's cooldown unless the slot is empty. Shown: the select mark, reserve
	/// hint, selected-up and click objects follow isSelected and IsReserved; e.g. selected and
	/// reserved shows only selected-up and click.
	/// </summary>
	private void ShowUltimateSkillMark(bool show)
	{
		// Does nothing until a character is bound and the count label is assigned.
		if (null == character || null == dockUltimateCount)
		    return;

		isSkillOn = show && (BattleController.instance.curAttackSide == TeamSide.UserTeam);

		UpdateIcon();
		if (isSelected)
		{
			CommonTools.SetLocalPosXY(tooltipTransform.gameObject, 0.0f, 138.0f);
			tooltipTransform.gameObject.SetActive(isSkillOn);
		}

		if (false == show)
		{
			dockUltimateSelectedUp.SetActive(false);
			dockUltimateCanReserve.SetActive(false);
			dockUltimateClick.SetActive(false);

			if (state == State.EmptyIcon)
			{
				dockUltimateCount.gameObject.SetActive(false);
				dockUltimateBg.spriteName = "ultimate_hero_slot_bg02";
			}
			else
			{
				dockUltimateCount.gameObject.SetActive(true);
				dockUltimateCount.text = character.ultimateSkill.CooldownCount.ToString();

				dockUltimateBg.spriteName = "ultimate_hero_slot_bg03";
			}
		}
		else
		{
			dockUltimateCount.gameObject.SetActive(false);

			bool isSelectedUltimate = character.ultimateSkill.IsReserved;

			selectMark.SetActive(isSelected && !isSelectedUltimate);
			dockUltimateCanReserve.SetActive(!isSelected || !isSelectedUltimate);
			dockUltimateSelectedUp.SetActive(isSelected && isSelectedUltimate);
			dockUltimateClick.SetActive(isSelected && isSelectedUltimate);
		}
	}

	private void UpdateUltimateSkillStatus()
	{
	}

	/// <summary>
	/// While the skill face is on, marks the previous face as off so the next UpdateIcon replays
	/// the swap.
	/// </summary>
	public void StopChangeIcon()
	{
		if(!isSkillOn)	return;
		
		lastSkillOn = !isSkillOn;
	}
	
	public void UpdateSkillToolTip()
	{
		// Covers calls that arrive before Awake has cached the label.
		if (null == scrolldesclabel)
		{
			scrolldesclabel = tooltipTransform.FindChild ("DescObj/LabelDesc").GetComponent<UILabel>();
			scrollStart = scrolldesclabel.transform.localPosition;
		}
		
		// Only a selected icon fills the tooltip; otherwise the previous text stays.
		if( isSelected )
		{
			UILabel skillNameTitle = tooltipTransform.FindChild ("LabelName").GetComponent<UILabel>();	//스킬 이름
			skillNameTitle.text = skillname;

			UIPanel skillPanel = tooltipTransform.FindChild ("DescObj").GetComponent<UIPanel> ();	//스킬 설명 패널

			UILabel skillDescTitle = tooltipTransform.FindChild ("DescObj/LabelDesc").GetComponent<UILabel>();//스킬 설명
			skillDescTitle.text = skilldesc;
			
			Bounds mBounds = NGUIMath.CalculateRelativeWidgetBounds(skillDescTitle.transform);
			Vector3 labelSize = Vector3.Scale(mBounds.size, skillDescTitle.transform.localScale);
			// Text wider than the panel's clip width scrolls from its start x. Shorter text goes
			// back to rest and scrolling stops.
			if (labelSize.x > skillPanel.clipRange.z)
			{
				scrolldesc = true;
				scrollupdatex = scrollStart.x;
			}
			else
			{
				scrolldesclabel.transform.localPosition = scrollStart;
				scrolldesclabel.text = skilldesc;
				scrolldesc = false;
			}
			
			UISprite skillIconUI = tooltipTransform.FindChild ("SkillIcon").GetComponent<UISprite>();
			skillIconUI.spriteName = skillIconName;
		}
	}

	public void UpdateSelectMark()
	{
		selectMark.SetActive( isSelected );
	}

	/// <summary>
	/// Unknown character ids make the slot EmptyIcon. Otherwise characterSrl is stored, which
	/// enables the skill methods, and the portrait's shader is resolved by name so it can be
	/// restored later.
	/// </summary>
	public void InitCharacter( Character _char )
	{
		GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo( _char.characterId );

		if( null != charInfo )
		{
			characterSrl = _char.characterSrl;
			charIllust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(charInfo.illust) as Texture;
			charIllust.color = illustNormalColor;
			originCharacterShader = Shader.Find(((Material)charIllust.material).shader.name);
			state = State.Normal;
			Refresh();
		}
		else
		{
			state = State.EmptyIcon;
			Refresh();
		}
	}

	/// <summary>
	/// Needs a stored characterSrl and a state other than Dead. A bound Character must also report
	/// its skill available, but with none bound that check is skipped.
	/// </summary>
	public bool IsSkillAvailable()
	{
		if(characterSrl == 0)
		{
			return false;
		}
		if(state == State.Dead)
		{
			return false;
		}
		if(null != character && !character.IsSkillAvailable())
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Restarts each optional alpha tween on the skill face, the portrait and the HP bar.
	/// </summary>
	public void PlayAlphaFade()
	{
		TweenAlpha tempHud = skillObj.GetComponent<TweenAlpha>();
		TweenAlpha tempName = characterObj.GetComponent<TweenAlpha>();
		TweenAlpha tempBar = hpSlider.GetComponent<TweenAlpha>();

		if( null != tempHud )
		{
			tempHud.Reset ();
			tempHud.Play(true);
		}
		if( null != tempName )
		{
			tempName.Reset();
			tempName.Play(true);
		}
		if( null != tempBar )
		{
			tempBar.Reset();
			tempBar.Play(true);
		}
	}
	
	/// <summary>
	/// Leaves each tween disabled at full alpha, so those objects stay opaque.
	/// </summary>
	public void StopAlphaFade()
	{
		TweenAlpha tempHud = skillObj.GetComponent<TweenAlpha>();
		TweenAlpha tempName = characterObj.GetComponent<TweenAlpha>();
		TweenAlpha tempBar = hpSlider.GetComponent<TweenAlpha>();
		if( null != tempHud )
		{
			tempHud.Reset ();
			tempHud.alpha = 1f;
			tempHud.enabled = false;
		}
		if( null != tempName )
		{
			tempName.Reset();
			tempName.alpha = 1f;
			tempName.enabled = false;
		}
		if( null != tempBar )
		{
			tempBar.Reset();
			tempBar.alpha = 1f;
			tempBar.enabled = false;
		}
	}
}
