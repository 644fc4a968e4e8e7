/*
 * Displays one character in the mercenary list: illustration, strength slot, name, level, leader
 * skill and a money figure, plus a selection frame switched by OnSelected and OnNormaled.
 * SetInfoArrange and SetInfo fill the same widgets but differ in the money label, in storing
 * rentalCount and in computing the money figure. UpdateCollectMoney needs one of the two setters
 * to have run first, since it reads the stored character.
 */
using UnityEngine;

public class GuildArrangeMercenaryItem : MonoBehaviour {
    public enum GridITemState
    {
        Normal,
        Selected,
        Disabled
    }
    public UITexture characterIllust;
    public UnitDisplaySlot unitSlot;
    public UILabel charName;
    public UILabel characterLevel;
    public UILabel collectMoney;
    public UILabel collectMoneyLabel;
    // 스킬
    public SkillInfoInCharacterInfoPanel leaderSkill;

    private GameObject selectedFrame;
    private GameObject remainTime;

    // 용병SRL
    public long characterSrl = -1;

    private int rentalCount;
    // 용병 정보
    private UserDB.UserOwnedCharacter character;

    public GridITemState state = GridITemState.Normal;

    void Awake()
    {
        // Requires a child named SelectFrame; the frame starts hidden to match the initial Normal
        // state.
        selectedFrame = this.transform.FindChild("SelectFrame").gameObject;
        selectedFrame.SetActive(false);
    }

    public void OnSelected()
    {
        // Acts only on a real state change, so repeated calls do nothing.
        if (state != GridITemState.Selected)
        {
            state = GridITemState.Selected;
            selectedFrame.SetActive(true);
        }
    }

    public void OnNormaled()
    {
        if (state != GridITemState.Normal)
        {
            state = GridITemState.Normal;
            selectedFrame.SetActive(false);
        }
    }

    // 용병 배치인 경우 매니저에서 기대수익을 계산 한후 이 함수를 호출총
    public void SetInfoArrange(UserDB.UserOwnedCharacter info, int rentalCount = 0)
    {
        // Stores rentalCount for later UpdateCollectMoney calls but does not set the money figure,
        // so collectMoney keeps its old text until that method runs.
        characterSrl = info.characterSerial;
        this.rentalCount = rentalCount;
        this.character = info;
        // Icon and tint come from the character's own info, while the displayed name is looked up
        // in GameDB by characterID.
        characterIllust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(info.characterInfo.illust) as Texture;
        characterIllust.color = info.characterInfo.GetIllustRGB();
        
        unitSlot.SetCharacter(info, UnitDisplaySlot.Option.Strength);

        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(info.characterID);

        charName.text = characterInfo.name;
        characterLevel.text = string.Format("Lv.{0}", info.level);
        collectMoneyLabel.text = Localization.instance.Get("COLLECT_MONEY");
        // 대표캐릭터 스킬
        GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
        string desc = LeaderSkillHelper.MakeSkillDesc(info.leader_skill_lv, skillInfo);

        // Shows the leader skill at the character's own skill level, with the description built
        // from that level.
        leaderSkill.SetInfo(characterInfo.leader_skill_id, skillInfo.name, desc, info.leader_skill_lv, skillInfo.skill_grade, skillInfo.icon, string.Empty, false);
    }

    // 회수가능리스트인 경우
    public void SetInfo(UserDB.UserOwnedCharacter info)
    {
        characterSrl = info.characterSerial;
        this.character = info;

        characterIllust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(info.characterInfo.illust) as Texture;
        characterIllust.color = info.characterInfo.GetIllustRGB();
        unitSlot.SetCharacter(info, UnitDisplaySlot.Option.Strength);


        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(info.characterID);

        charName.text = characterInfo.name;
        characterLevel.text = string.Format("Lv.{0}", info.level);
        collectMoneyLabel.text = Localization.instance.Get("EXPECT_PROFITS");
        // Uses the stored rentalCount, which is 0 unless SetInfoArrange ran on this item earlier.
        UpdateCollectMoney(1);

        // 대표캐릭터 스킬
        GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
        string desc = LeaderSkillHelper.MakeSkillDesc(info.leader_skill_lv, skillInfo);

        leaderSkill.SetInfo(characterInfo.leader_skill_id, skillInfo.name, desc, info.leader_skill_lv, skillInfo.skill_grade, skillInfo.icon, string.Empty, false);
    }

    // 기대수익 표시
    public void UpdateCollectMoney(int hours)
    {
        // 시간 * 100 * (캐릭터등급 + 1) + 대여횟수 * 500
        int expectedMoney = (this.character.characterInfo.grade + 1);
        // Example: 3 hours for a grade 2 character rented 4 times gives 3*100*3 + 4*500 = 2900.
        collectMoney.text = ((hours * 100) * expectedMoney + this.rentalCount * 500).ToString();
    }
}
