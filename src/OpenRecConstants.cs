/// <summary>
/// Two public string constants, "min" and "max", shared as fixed values.
/// </summary>
public class OpenRecConstants
{
    public const string OPENREC_MIN = "min";
    public const string OPENREC_MAX = "max";
}
