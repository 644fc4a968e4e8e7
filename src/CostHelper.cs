/// <summary>
/// 소모비용 관련 기능들을 모아놓은 유틸 클래스
/// </summary>
public class CostHelper
{
    /// <summary>
    /// 더블찬스 비용
    /// </summary>
    public static int GetDubbleChanceCostCrystal()
    {
        int crystal = GameDB.instance.GetBalanceSettingValue("pve_doublechance_crystal");
        return crystal;
    }

    /// <summary>
    /// 수련 완료 비용
    /// </summary>
    public static int GetCompleteTrainingCostCrystal()
    {
        int crystal = GameDB.instance.GetBalanceSettingValue("training_complete_crystal");
        return crystal;
    }
}
