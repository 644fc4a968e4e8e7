/*
 * Shows only a member's leader face, loaded from the asset bundle and tinted with that character's
 * illustration colour.
 */
using UnityEngine;

public class GuildDungeonClearUserSlot : MonoBehaviour {
    public UITexture face;

    public void SetInfo(Guild.DungeonMemberInfo info) {
        GameDB.CharacterInfo characterBase = GameDB.instance.GetCharacterInfo(info.leaderCharacterId);
        this.face.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(characterBase.illust) as Texture;
        this.face.color = (Color)characterBase.GetIllustRGB();
    }
}
