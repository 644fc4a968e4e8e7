/*
 * Fills one row of the clear list from a member record: name, level, and the leader character's
 * icon tinted with its illustration colour. The score gets group separators, so 1234567 prints as
 * 1,234,567 under a comma culture. The visit button asks for that member's unit info by gsn.
 */
using UnityEngine;

public class GuildDungeonClearUserItem : MonoBehaviour {
    public UILabel uiName;
    public UILabel uiLevel;
    public UILabel uiScore;
    public UITexture leaderCharacter;

    private Guild.DungeonMemberInfo memberInfo;

    public void SetInfo(Guild.DungeonMemberInfo info) {
        this.memberInfo = info;
        this.uiName.text = info.name;
        this.uiLevel.text = info.level.ToString();
        GameDB.CharacterInfo characterBase = GameDB.instance.GetCharacterInfo(info.leaderCharacterId);
        this.leaderCharacter.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(characterBase.illust) as Texture;
        this.leaderCharacter.color = (Color)characterBase.GetIllustRGB();
        this.uiScore.text = string.Format("{0:n0}", info.score);
    }

    void OnVisitButton () {
        CommonTools.RequestFriendUnitInfo(this.memberInfo.gsn);
    }
}
