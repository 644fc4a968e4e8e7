using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene이 넘어가도 지워지지 않게 한다.
/// 사용법 :
/// DontDestroyableOnLoad.Join(go);
/// 중복을 체크하므로 넘겨줄때마다 Destroy처리 할 필요없다.
/// </summary>
public static class DontDestroyableOnLoad
{
	/// <summary>
	/// Holds each object at most once, so Join can be called repeatedly with the same object.
	/// </summary>
	private static HashSet<GameObject> gameObjectList;		//Scene 전환이 일어나도 파괴되지 않는 게임오브젝트 리스트
	private static CommonTools.InstantEvent resetEvent;		//이벤트

	//생성자
	static DontDestroyableOnLoad()
	{
		//초기화
		resetEvent = new CommonTools.InstantEvent();
		gameObjectList = new HashSet<GameObject>();
	}

	/// <summary>
	/// 넘겨진 게임오브젝트를 파괴되지 않게 추가하는 함수
	/// </summary>
	/// <param name="go">넘겨진 게임오브젝트</param>
	public static void Join(GameObject go)
	{
		//기존에 해당 오브젝트가 존재하면 리턴
		if (gameObjectList.Contains(go))
		{
			// Already registered: DontDestroyOnLoad is not called a second time.
			return;
		}

		//DontDestroyOnLoad 호출
		UnityEngine.Object.DontDestroyOnLoad(go);

		//리스트에 추가
		gameObjectList.Add(go);
	}

	/// <summary>
	/// 넘겨진 모노비헤이비어를 해당 게임오브젝트를 파괴되지 않게 추가하는 함수
	/// </summary>
	/// <param name="mono">넘겨진 모노비헤이비어</param>
	public static void Join(MonoBehaviour mono)
	{
		Join(mono.gameObject);
	}
	
	/// <summary>
	/// 리스트 비우기를 실행, 다른 씬을 호출할 때 호출해준다
	/// </summary>
	/// <returns>게임오브젝트 리스트</returns>
	public static HashSet<GameObject> GetAndReset()
	{
		//기존 리스트
		var retVal = gameObjectList;

		//초기화
		gameObjectList = new HashSet<GameObject>();

		//이벤트 호출
		resetEvent.Fire();
		
		//기존 리스트를 리턴
		return retVal;
	}

	//외부에서 이벤트에 델리게이트를 등록할 수 있도록 등록 함수 생성
	public static void Join(Action onReset)
	{
		// Handlers stay subscribed across resets; each GetAndReset fires every handler added so
		// far.
		resetEvent.handler += onReset;
	}
}
