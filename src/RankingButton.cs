/*
 * Requests the first ranking page. When the reply holds MYINFO, it replaces the cached
 * "RankingInfo" entry with that reply and loads the Ranking scene, whose Start reads that entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingButton : MonoBehaviour
{
    public void OnRanking()
    {
        StartCoroutine(NetworkManager.instance.RequestGetTeampowerRank(0, OnTeampowerRankResult));
    }

    public void OnTeampowerRankResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        if (result.ContainsKey("MYINFO"))
        {
            MemPlayerPrefs.instance.DeleteKey("RankingInfo");
            MemPlayerPrefs.instance.SetObject("RankingInfo", result);
            CommonTools.LoadLevel("Ranking", true, false, false);
        }
    }
}
