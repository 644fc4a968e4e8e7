using System;
using System.Collections.Generic;

/// <summary>
/// One milestone of the collection event as the server sends it. purposeType 1 is a get-count
/// milestone and 2 is a max-level milestone.
/// </summary>
public class IllustBookEventInfo
{
    // 이벤트 일련번호
    public long eventSrl;
    // 이벤트 목표 종류
    public int purposeType;
    // 달성 카운트
    public int achieveCount;
    // 보상 아이템 Type
    public int rewardType;
    // 보상 아이템 value
    public int rewardValue;

    /// <summary>
    /// Every key must be present; a missing key throws KeyNotFoundException.
    /// </summary>
    public void SetInfo(Dictionary<string, object> info)
    {
        eventSrl = Convert.ToInt64(info["EVENT_SRL"]);
        purposeType = Convert.ToInt32(info["PURPOSE_TYPE"]);
        achieveCount = Convert.ToInt32(info["ACHIEVE_COUNT"]);
        rewardType = Convert.ToInt32(info["REWARD_TYPE"]);
        rewardValue = Convert.ToInt32(info["REWARD_VALUE"]);
    }
}
