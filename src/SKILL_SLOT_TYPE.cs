/// <summary>
/// Indexes of a hero's added skill slots (CharacterInfo.add_character_skill_id).
/// </summary>
public enum SKILL_SLOT_TYPE
{
	SLOT_1 = 0,
	SLOT_2 = 1
}
