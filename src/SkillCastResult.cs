/// <summary>
/// Outcome of a skill cast; a branchId of -1, as in Failure, marks an unsuccessful cast.
/// </summary>
public struct SkillCastResult
{
	public int branchId;
	public float skillValue;

	public bool isSuccessful { get { return this.branchId != -1; } }

	public static SkillCastResult Failure = new SkillCastResult { branchId = -1 };
}
