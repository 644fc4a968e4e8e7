using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation 관련 유틸치 함수들.
/// </summary>
public class NgAnimation
{
	/// <summary>
	/// tarAnimation의 tarIndex 위치에 srcClip를 세팅.
	/// ex) m_Ban_Animation의 0번째 애니메이션을 srcClip 으로 세팅.<br>
	/// </summary>
	public static AnimationClip SetAnimation
	(
	    Animation tarAnimation,
		int tarIndex, 
		AnimationClip srcClip
	)
	{
		int index = 0;

		/// 원본 Clip들을 백업.
		AnimationClip[] arrClip = new AnimationClip[tarAnimation.GetClipCount() - tarIndex - 1];
		List<AnimationClip> clips = new List<AnimationClip>();
		foreach (AnimationState state in tarAnimation)
		{
		    clips.Add(state.clip);
		}
		foreach (AnimationClip clip in clips)
		{
		    if (tarIndex == index)
		    {
		        tarAnimation.RemoveClip(clip);
		    }

		    if (tarIndex < index)
		    {
		        arrClip[index - tarIndex - 1] = clip;
		        tarAnimation.RemoveClip(clip);
		    }

		    ++index;
		}

		/// 백업 클립들을 지우고 변경할 클립을 추가한 후에 다시 롤백시킴.
		tarAnimation.AddClip(srcClip, srcClip.name);
		// Later clips are re-added after srcClip, so srcClip comes before them in the enumeration
		// order.
		for (int i = 0; i < arrClip.Length; ++i)
		{
		    tarAnimation.AddClip(arrClip[i], arrClip[i].name);
		}

		return srcClip;
	}

	/// <summary>
	/// anim에서 nIndex에 위치한 AnimationState를 리턴합니다.
	/// </summary>
	public static AnimationState GetAnimationByIndex(Animation anim, int nIndex)
	{
	    int tempIndex = 0;
		// Position follows the Animation's enumeration order. An index past the last state returns
		// null.
		foreach (AnimationState state in anim)
		{
		    if (tempIndex == nIndex)
		    {
		        return state;
		    }

		    ++tempIndex;
		}

		return null;
	}
}
