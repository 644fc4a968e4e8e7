/*
 * Sizes a progress gauge and places its mark for a recommendation count. The first Init scales the
 * gauge linearly against a maximum. The second Init interpolates between the x positions of reward
 * markers. Both set the count label.
 */
using UnityEngine;

public class RecommendSlide : MonoBehaviour
{
	public Transform gauge;
	public Transform progressMark;
	public UILabel recommendCountLabel;
	
	public float MAX_GAUGE_LENGTH = 577f;
	private float START_GAUGE_POSX = 281f;
	
	public void Init(int recommendCount, int maxRecommend)
	{
		// The ratio is capped at 1, and a zero ratio becomes 0.0001 so the scale is never zero.
		// For example, 3 of 10 gives scale 173.1, and the mark sits at gauge x + 169.1.
		float gaugeSize = recommendCount > maxRecommend ? 1 : (float)recommendCount / (float)maxRecommend;
		gaugeSize = gaugeSize != 0 ? gaugeSize : 0.0001f;

		// 게이지 길이 수정
		Vector3 gaugeScale = gauge.localScale;
		gaugeScale.x = MAX_GAUGE_LENGTH * gaugeSize;
		gauge.localScale = gaugeScale;
		
		// 진행 표시 마크의 위치 수정
		Vector3 progressMarkPos = progressMark.localPosition;
		progressMarkPos.x = gauge.localPosition.x + MAX_GAUGE_LENGTH * gaugeSize - 4f;
		progressMark.localPosition = progressMarkPos;
		
		// 진행 카운트
		recommendCountLabel.text = string.Format( Localization.instance.Get("INVITE_REWARD_DESC"), recommendCount );
	}
	
	
	public void Init(int recommendCount, int maxRecommend, RecommendRewardInfo[] _arrInfo)
	{
		float targetPosX = 0f;
		float targetLength = 0f;
		
		// Takes the first marker whose count reaches recommendCount, reading the array as
		// ascending by count. If no marker qualifies, length and position stay 0 and the scale is
		// 281.
		for(int i=0; i<_arrInfo.Length; i++)
		{
			if( _arrInfo[i].nRecommendCount < recommendCount )
				continue;
			
			// Up to the first marker, the gauge runs from -281 toward it. For example, a marker at
			// x -100 with count 5 and 2 recommendations gives 181 * 0.4 = 72.4, so the scale is
			// 72.4.
			if(i == 0)
			{
				float standardPosX = _arrInfo[i].transform.localPosition.x;
				float startPosX = -START_GAUGE_POSX;
				float targetGaugeLength = standardPosX - startPosX;
				
				int standardCount = _arrInfo[i].nRecommendCount;
				int curCount = recommendCount;
				
				float gaugeRate = (float)curCount / (float)standardCount;
				
				targetLength = Mathf.Abs(targetGaugeLength) * gaugeRate;
				targetPosX = startPosX;
				
				break;
			}
			
			// Between markers at x -100 (count 5) and x 100 (count 10) with 7 recommendations, the
			// rate is 3/5, the length is 200 - 120 = 80, and the scale is 281 - 100 + 80 = 261.
			float curLvCount = _arrInfo[i].nRecommendCount - _arrInfo[i-1].nRecommendCount;
			int curCalcCount = _arrInfo[i].nRecommendCount - recommendCount;
			
			float subGaugeRate = (float)curCalcCount / (float)curLvCount;
			
			float curGaugeLength = _arrInfo[i].transform.localPosition.x - _arrInfo[i-1].transform.localPosition.x;
			float absCurGaugeLength = Mathf.Abs(curGaugeLength);
			
			targetLength = absCurGaugeLength - (absCurGaugeLength * subGaugeRate);
			targetPosX = _arrInfo[i-1].transform.localPosition.x;
			break;
		}
		
		// 목표 gauge scale.x 설정.
		Vector3 gaugeScale = gauge.localScale;
		gaugeScale.x = START_GAUGE_POSX + targetPosX + targetLength;
		gauge.localScale = gaugeScale;
		
		// 포커스 이미지 설정.
		Vector3 focusPos = progressMark.localPosition;
		// This reduces to gaugeScale.x, so the mark sits 4 units short of the scaled length.
		float rate = MAX_GAUGE_LENGTH * gaugeScale.x / MAX_GAUGE_LENGTH;
		focusPos.x = gauge.localPosition.x + rate - 4;
		progressMark.localPosition = focusPos;
		
		// 진행 카운트
		recommendCountLabel.text = string.Format( Localization.instance.Get("INVITE_REWARD_DESC"), recommendCount );
	}
}
