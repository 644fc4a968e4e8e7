/*
 * Base for rarity widgets. The public setters resolve a character and send a missing one to
 * DisableHeroRarityUI(null); otherwise they call the subclass's _SetHeroRarityUI. Subclasses turn
 * flags into a table index with GetRarityInfoIndex.
 */
using UnityEngine;

public abstract class HeroRarityUI : MonoBehaviour
{
    public void SetHeroRarityUI(int characterId)
    {
        SetHeroRarityUI(GameDB.instance.GetCharacterInfo(characterId));
    }

    public void SetHeroRarityUI(GameDB.CharacterInfo info)
    {
        if (info == null)
        {
            DisableHeroRarityUI(null);
            return;
        }

        _SetHeroRarityUI(info);
    }

    public virtual void DisableHeroRarityUI(GameDB.CharacterInfo info)
    {
    }

    protected abstract void _SetHeroRarityUI(GameDB.CharacterInfo info);

    protected int GetRarityInfoIndex( CharacterExtData ext )
    {
        // HeroLimited is tested first, so it wins when both flags are set; if neither is set the
        // result is -1, which callers treat as no rarity.
        int nIndex = -1;

        if( (ext & CharacterExtData.HeroLimited) != 0 ) {
            nIndex = _GetRarityInfoIndex(CharacterExtData.HeroLimited);
        }
        else if( (ext & CharacterExtData.HeroNormal ) != 0 ) {
            nIndex = _GetRarityInfoIndex( CharacterExtData.HeroNormal );
        }

        return nIndex;
    }

        
    private int _GetRarityInfoIndex( CharacterExtData ext )
    {
        // The index is the flag's bit position, so a flag valued 4 gives log2(4) = 2.
        return (int)Mathf.Log((int)ext, 2 );
    }
}
