/*
 * Each frame reads the player's VIP points and level info and draws progress toward the next level
 * by scaling a bar and a mask along x.
 */
using UnityEngine;

public class VipPointGauge : MonoBehaviour
{
    public Transform barXform;
    public Transform maskXform;
    public Transform bgXform;
    public UILabel level;
    public UILabel levelNext;
    public UILabel point;

    void Update()
    {
        int thisVipPoint = UserDB.instance.vipPoint;

        var vipLevelInfo = UserDB.instance.vipLevelInfo;

        int vipLevel = vipLevelInfo.vip_level;
        int nextVipLevel = vipLevel + 1;

        var nextVipLevelInfo = GameDB.instance.GetVipLevelInfoByLevel(nextVipLevel);

        float gaugeRatio = 0.0f;

        if (nextVipLevelInfo != null)
        {
            CommonTools.SafeSetActive(levelNext.gameObject, true);

            levelNext.text = nextVipLevelInfo.vip_level.ToString();

            int nextVipPoint = nextVipLevelInfo.vip_point;

            point.text = string.Format("{0}/{1}", thisVipPoint, nextVipPoint);

            // 150 points toward a next level needing 300 give 0.5; at the top level, with no next
            // info, the bar is full.
            gaugeRatio = (float)thisVipPoint / (float)nextVipPoint;
        }
        else
        {
            CommonTools.SafeSetActive(levelNext.gameObject, false);

            point.text = thisVipPoint.ToString();

            gaugeRatio = 1.0f;
        }

        CommonTools.SafeSetActive(level.gameObject, true);
        level.text = vipLevelInfo.vip_level.ToString();

        // gaugeRatio 는 clamp 할 필요 없음.

        ApplyGauge(gaugeRatio);
    }

    void ApplyGauge(float barAmount)
    {
        float barLength = bgXform.localScale.x;
        float maskLength = 17.0f; // @시작시 이미 설정한 값. 변경 필요하면 여기도 바꿔야함. 

        barAmount = Mathf.Clamp01(barAmount);

        // With barLength 200 and ratio 0.5 the bar is 100 wide and the mask 100 + 17 = 117; at
        // ratio 0 the mask would be 217 and is capped to 205.
        _ApplyScaleX(barXform, barLength * barAmount);

        float length = (barLength * (1.0f - barAmount)) + maskLength;
        length = Mathf.Min(length, barLength + 5.0f); // @(+5은 폼나게 하호) magic number

        _ApplyScaleX(maskXform, length);
    }

    static void _ApplyScaleX(Transform xform, float x)
    {
        // Only localScale.x changes; y and z are kept.
        Vector3 worldScale = xform.localScale;
        worldScale.x = x;
        xform.localScale = worldScale;
    }
}
