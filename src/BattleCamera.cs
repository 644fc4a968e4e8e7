/*
 * Runs a 2D orthographic battle camera. Each frame it advances a timed zoom tween, eases toward a
 * chased transform and applies a fading horizontal shake. When none of these is running and no UI
 * element was hit, it handles character picking and pinch, drag or wheel map control. Scrolls and
 * shakes compare the camera pixel rect with the map bounds projected to screen space, so the view
 * stays inside the map set by SetMapSize, or inside the second bounds set by SetCameraOutBound for
 * ForceScroll. Size changes go through ZoomInOut, which clamps the size, refreshes the zoom
 * slider, and the final position and size are copied to an attached BattleCamera3D.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleCamera : MonoBehaviour {
	public float maxZoomOut = 750;	//Orthographic Size 750 까지 줌 아웃가능, 거의맵전체 ..화면 전체가 보일정도로만 가능하도록함.
	public float maxZoomIn = 500;	//Orthographic Size 500 까지 줌인 가능, 너무확대되면 답답해서 ..제한둠.
	
	/// <summary>
	/// Awake uses the smaller of this and maxZoomOut, and SetMapSize lowers it further if it lowers
	/// maxZoomOut below this value.
	/// </summary>
	public float defaultZoom = 700;
	public bool  ActionZoom = true;
	/// <summary>
	/// PlayCameraSizeChange overwrites this with its own duration argument on every call.
	/// </summary>
	public float duration = 0.3f;
	/// <summary>
	/// Start and end sizes of the current zoom tween, read by UpdateAutoZoom.
	/// </summary>
	float startSize;
	float endSize;
	
	/// <summary>
	/// While true, ChaseTransform leaves the current target alone and returns 0.
	/// </summary>
	public bool  cantchangeChase { get; set; }
	public float ActionZoomInRatio = 1.0f;
	
	/// <summary>
	/// Tweens apply their sizes through ZoomInOut, so 400 is held at maxZoomIn and 1400 at
	/// maxZoomOut.
	/// </summary>
	public float LastAttackZoomInSize = 400;
	public float LastAttackZoomOutSize = 1400;
	/// <summary>
	/// Map bounds in world units (bounds times map scale), used to limit scrolling, shaking and
	/// zoom-out; they stay 0 until SetMapSize runs.
	/// </summary>
	public float mapBoundMaxX { get; private set; }
	public float mapBoundMinX { get; private set; }
	public float mapBoundMaxY { get; private set; }
	public float mapBoundMinY { get; private set; }
	/// <summary>
	/// Second bounds set, read only by ForceScroll.
	/// </summary>
	public float mapBoundMaxX2 { get; private set; }
	public float mapBoundMinX2 { get; private set; }
	public float mapBoundMaxY2 { get; private set; }
	public float mapBoundMinY2 { get; private set; }
	
	
	public bool IsZoomPlaying { get; set; }
	public float savedCameraOrthographicSize { get; private set; }		// 사용자가 확대찍은 지점을 기억해놓는 변수
	
	
	//캐릭터 줌인 /줌 아웃
	float dragSpeed = 2;
	/// <summary>
	/// Pointer positions from the previous frame in viewport space; drag offsets are taken from
	/// their difference.
	/// </summary>
	Vector3 prevMousePos = new Vector3();
	Vector3 prevTouchPos = new Vector3();

	//이게 첫번째 터치 시 고정 지점이 되는 변수입니다.
	Vector3 firstTouchPoint = new Vector3();

	//스크립트 밖에서 컨트롤 락걸기 위한 bool 변수
	bool _userControllLock;
	public bool userControlLock {
		get { return _userControllLock; }
		set { _userControllLock = value; }
	}

	public BattleCamera3D camera3d { get; set; }


	//Awake는 맨 처음수행, Strart 보다 먼저 실행됨
	void Awake()
	{
		IsZoomPlaying = false;
		savedCameraOrthographicSize = Mathf.Min(defaultZoom, maxZoomOut);
		camera.orthographicSize = savedCameraOrthographicSize;
		cantchangeChase = false;
	}

	// Update is called once per frame
	void Update () {
		// Once the battle has ended the camera stops updating, including the 3D mirror.
		if(BattleController.instance.gameState == BattleController.BattleSceneState.GameEnd)
			return;

		// Automatic motion runs before input, so a running chase or shake turns off user control
		// for this frame.
		UpdateAutoZoom();
		UpdateChase();
		UpdateShaking();
		
		
		// UICamera.lastHit having a transform means the pointer is over a UI widget, so map input
		// is skipped.
		if(targetTransform == null && isShaking == false && UICamera.lastHit.transform == null) {
			// Classic control with no zoom tween allows picking; otherwise picking happens only in
			// character-info mode, while map control always runs.
			if(!IsZoomPlaying && UserDB.instance.characterControlType == CharacterContolType.Classic_Control) {
				UpdateCharacterPicking();
				UpdateMapControll();
			}
			else {
				if(BattleController.instance.isCharacterInfoShowMode)
					UpdateCharacterPicking();
				UpdateMapControll();
			}
		}
		

		
		if(camera3d != null)
		{
			camera3d.UpdateInfo(transform.position, camera.orthographicSize);
		}
	}
	
	/// <summary>
	/// Delta is the current size minus the lerped target, and ZoomInOut subtracts it, so the size
	/// lands on the lerp value; e.g. 700 to 500 over 0.3s gives 600 at 0.15s.
	/// </summary>
	void UpdateAutoZoom()
	{
		if(IsZoomPlaying)
		{
			// The check comes before the increment, so the frame that passes duration still runs.
			// Mathf.Lerp clamps to endSize, and the tween ends on the next frame. A duration of 0
			// ends it at once with no change.
			if(deltaTime >= duration)
			{
				IsZoomPlaying = false;
				return;
			}
			
			deltaTime += Time.deltaTime;
			
			float delta = camera.orthographicSize - Mathf.Lerp(startSize, endSize, deltaTime/duration);
			ZoomInOut(delta);
		}
	}
	
	void UpdateMapControll()
	{
		if(Application.platform == RuntimePlatform.Android ||	//안드로이드 게임이면 터치방식으로 
			Application.platform == RuntimePlatform.IPhonePlayer)	//아이폰이면 터치방식
		{
			MapControllInPhone();
		}
		else
		{
			MapControllInPC();
		}
	}

	/// <summary>
	/// Moves a tenth of the remaining distance each frame. With autoStop the chase ends once the
	/// applied move falls below 3 units, including when the boundary blocks it.
	/// </summary>
	void UpdateChase()
	{
		if(targetTransform != null)
		{
			Vector2 delta = ScrollTo(targetTransform.position, 0.1f);
			if(autoStopOption)
			{
				if(delta.magnitude < 3.0f)
				{
					ChaseTransform(null);
				}
			}
		}
	}

	/// <summary>
	/// A left press casts a ray up to 9000 units against CharacterTouchLayer and sends
	/// OnSelectCharacter to the hit Character.
	/// </summary>
	Character UpdateCharacterPicking()
	{
		if(Input.GetMouseButtonDown(0))
		{
			if(userControlLock == true)
			{
				return null;
			}
			RaycastHit hit = new RaycastHit();
			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			int mask = 1 << LayerMask.NameToLayer("CharacterTouchLayer");
			if(Physics.Raycast(ray, out hit, 9000, mask))
			{
				Character c = hit.transform.gameObject.GetComponent<Character>();
				c.SendMessage("OnSelectCharacter", SendMessageOptions.DontRequireReceiver);
				return c;
			}
		}

		return null;
	}
	
	
	public bool isCameraMoving()
	{
		if(IsZoomPlaying)
			return true;
		if(targetTransform != null)
			return true;
		if(isShaking == true)
			return true;
		return false;
	}
	
	/// <summary>
	/// Elapsed time of the zoom tween, reset by PlayCameraSizeChange.
	/// </summary>
	float deltaTime;
	void UpdateShaking()
	{
		if(isShaking == true)
		{
			if(shakeCurTime < shakeTime)
			{
				// With a zero frame time (paused game) the shake timer does not advance.
				if(Mathf.Abs(Time.deltaTime) > float.Epsilon)
				{
					// Each frame translates by sin(progress × shakeSpeed) × a falloff from 1 to 0
					// × xPositionShake, limited by the map bounds. For example, at half progress
					// with speed 50 and amplitude 20 the step is sin(25) × 0.5 × 20 ≈ -1.3.
					float delta = Mathf.Sin(shakeCurTime / shakeTime * shakeSpeed);
					delta *= Mathf.Lerp(1.0f, 0.0f, shakeCurTime/shakeTime);
					Vector2 moveable = GetPositionDeltaWithinBoundary(new Vector2(delta * xPositionShake, 0));
					camera.transform.Translate(moveable);

					shakeCurTime += Time.deltaTime;
				}
			}
			else
			{
				// Returns the camera to posBeforeShake and lets a non-important shake start again.
				ShakeStop();
				importantShake = false;
			}
		}
	}


	/// <summary>
	/// 핸드폰 플랫폼에 대한 맵 컨트롤 부분
	/// </summary>
	public void MapControllInPhone()
	{
		/// 일단 유저의 컨트롤 락이 되어 있는지 체크
		if(userControlLock) return;

		/// 기본, 전면, 후면 스타일에 따라 맵 컨트롤 할 수 있는 것이 다릅니다.
		if(UserDB.instance.characterControlType == CharacterContolType.Classic_Control)
		{
			if(Input.touchCount == 2)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					/// 2개의 손가락이 터치된 경우 줌 부분에 대한 테스트
					/// 손가락의 두 포지션으로 변경사항(delta)에 대한 거리를 계산합니다.
					Vector2 currentAxis = new Vector2();
					currentAxis = Input.GetTouch(0).position - Input.GetTouch(1).position;
					
					Vector2 prevAxis = new Vector2();
					prevAxis = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - 
						( Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
					
					// The change in finger spacing ×3, halved by the Lerp, gives 1.5× the pixel
					// change; spreading fingers 20px shrinks the size by 30 (zoom in).
					float delta = (currentAxis.magnitude - prevAxis.magnitude) * 3;
					
					/// 줌 거리에 대한 적당히 fix 시킴  
					float movable = Mathf.Lerp(0.0f, delta, 0.5f);
					ZoomInOut(movable);
					// Saves the user's chosen size so PlaySavedCameraSizeZoom and
					// PlayCameraOnlyZoomOut can use it later.
					SetSavedCameraSize(camera.orthographicSize);
				}
			}

			/// 손가락이 하나만 된 경우 캐릭터가 선택되어있지 않다면 드래그로컨트롤할 수 있게 합니다.
			if(Input.touchCount == 1)
			{
				if(Singleton<DockManager>.instance.Contains(Input.GetTouch(0).position) == false)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Began)
					{
						// World point under the finger when the touch begins, used as the drag
						// anchor.
						firstTouchPoint = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
					}
					if(Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						Vector3 currentLocalPos = transform.localPosition;
						// The camera is moved to the anchor for the projection and then put back.
						// The target 2×anchor − point is eased at 0.7, which keeps the anchored
						// spot under the finger.
						transform.localPosition = firstTouchPoint;
						
						Vector3 distance = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
						transform.localPosition = currentLocalPos;
						
						ScrollTo((firstTouchPoint - distance + firstTouchPoint) , 0.7f);
					}
				}
			}

		}
		else if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
		{
			int screenWidth = Screen.width;
			// Screen pixels per unit of size, so zoom speed follows resolution and current zoom;
			// e.g. 1280/640 = 2.
			float controlAdaptOffset = (float)screenWidth / camera.orthographicSize;

			/// 손가락이 2개 들어온 경우 카메라 컨트롤의 프로시져가 동작합니다.
			if(Input.touchCount == 2)
			{
				// Balance settings are percentages; 100 means a factor of 1.
				float tmpConRatio0 = GameDB.instance.GetBalanceSettingValue("control_type_b_move_ratio") / 100.0f;
				float tmpConRatio1 = GameDB.instance.GetBalanceSettingValue("control_type_b_scale_ratio") / 100.0f;
				/// 2개의 손가락이 움직이는 경우 줌 부분에 대한 테스트
				/// 손가락의 두 포지션으로 변경사항(delta)에 대한 거리를 계산합니다.
				Vector2 currentAxis = Input.GetTouch(0).position - Input.GetTouch(1).position;
				if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					
					Vector2 prevAxis = new Vector2();
					prevAxis = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - 
						( Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
					
					float delta = (currentAxis.magnitude - prevAxis.magnitude) * 6;
					
					/// 줌 거리에 대한 적당히 fix 시킴  
					float movable = Mathf.Lerp(0.0f, (delta * tmpConRatio1) * controlAdaptOffset, 0.5f);
					ZoomInOut(movable);
					SetSavedCameraSize(camera.orthographicSize);
				}
				
				if(Singleton<DockManager>.instance.Contains(Input.GetTouch(0).position) == false &&
					Singleton<DockManager>.instance.Contains(Input.GetTouch(1).position) == false)
				{
					// The midpoint of the two fingers is the pan pointer, and panning needs both
					// fingers moving.
					Vector2 firstTouchPos = (Input.touches[0].position + Input.touches[1].position) / 2;

					if(Input.GetTouch(1).phase == TouchPhase.Began)
					{
						firstTouchPoint = camera.ScreenToWorldPoint(firstTouchPos);
						prevTouchPos = camera.ScreenToViewportPoint(firstTouchPos);
					}
					
					if(Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						if(Input.GetTouch(1).phase == TouchPhase.Moved)
						{
							Vector3 currentLocalPos = transform.localPosition;
							transform.localPosition = firstTouchPoint;
							
							transform.localPosition = currentLocalPos;


							Vector3 touchPos = camera.ScreenToViewportPoint(firstTouchPos);
							// Viewport delta × 2 × size × move ratio; a 0.01 move at size 700 with
							// ratio 1 scrolls 14 units.
							Vector3 offset = (prevTouchPos - touchPos) * dragSpeed * 1000 * ((float)camera.orthographicSize/1000.0f) * tmpConRatio0;
							Vector2 offsetF = new Vector2(offset.x, offset.y);
							Scroll(offsetF);
							prevTouchPos = touchPos;
						}
					}
					
				}
			}
		}
	}
	
	public void MapControllInPC()
	{
		if(userControlLock) return;
		
		float axis = Input.GetAxis("Mouse ScrollWheel");
		if(axis != 0)
		{
			// Scaled by 300 and halved, so each unit of wheel axis changes the size by 150.
			float delta = Input.GetAxis("Mouse ScrollWheel") * 100 * 3;
			float movable = Mathf.Lerp(0.0f, delta, 0.5f);
			ZoomInOut(movable);
			SetSavedCameraSize(camera.orthographicSize);
		}

		
		if(Singleton<DockManager>.instance.Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)) == false)
		{
			Vector3 touchPos = camera.ScreenToViewportPoint(Input.mousePosition);
			// Type1 pans only while both mouse buttons are held; the other types pan with the left
			// button alone.
			if(UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
			{
				if(Input.GetMouseButtonDown(0))
				{
					prevMousePos = touchPos;
				}
				else if(Input.GetMouseButton(0) && Input.GetMouseButton(1))
				{
					Vector3 offset = (prevMousePos - touchPos) * dragSpeed * 1000 * ((float)camera.orthographicSize/1000.0f);
						Scroll(new Vector2(offset.x, offset.y));
				}
			}
			else
			{
				if(Input.GetMouseButtonDown(0))
				{
					prevMousePos = touchPos;
				}
				else if(Input.GetMouseButton(0))
				{
					Vector3 offset = (prevMousePos - touchPos) * dragSpeed * 1000 * ((float)camera.orthographicSize/1000.0f);
					Scroll(new Vector2(offset.x, offset.y));
				}
			}
			// Updated every frame so each drag step uses only the last frame's movement.
			prevMousePos = touchPos;
		}
	}

	/// <summary>
	/// A positive delta shrinks the size (zoom in) down to maxZoomIn; a negative one grows it up to
	/// maxZoomOut. When zooming out, a map edge that shows inside the pixel rect pulls the camera
	/// back inward by the size growth, scaled by aspect on x. Each axis checks the max side first.
	/// </summary>
	public void ZoomInOut(float delta) {
		if(delta < 0)	{
			float currentZoomSize = camera.orthographicSize;
			camera.orthographicSize = Mathf.Min(camera.orthographicSize - delta, maxZoomOut);
			float diff = camera.orthographicSize - currentZoomSize;
			Rect rect = camera.pixelRect;
			float ratio = rect.width/rect.height;


			Rect worldBoundary = new Rect();
			worldBoundary.xMin = camera.WorldToScreenPoint(new Vector2(mapBoundMinX, 0)).x;
			worldBoundary.xMax = camera.WorldToScreenPoint(new Vector2(mapBoundMaxX, 0)).x;
            worldBoundary.yMin = camera.WorldToScreenPoint(new Vector2(0, mapBoundMinY)).y;
            worldBoundary.yMax = camera.WorldToScreenPoint(new Vector2(0, mapBoundMaxY)).y;
			
			if(rect.Contains(new Vector2(worldBoundary.xMax, 0)))
			{
				Vector2 movable = new Vector2(-diff * ratio ,0);
				camera.transform.Translate(movable);
			}
			else if(rect.Contains(new Vector2(worldBoundary.xMin, 0)))
			{
				Vector2 movable = new Vector2(diff * ratio ,0);
				camera.transform.Translate(movable);				
			}

            if (rect.Contains(new Vector2(0, worldBoundary.yMax)))
			{
				Vector2 movable = new Vector2(0 ,-diff);
				camera.transform.Translate(movable);
			}
			else if(rect.Contains(new Vector2(0, worldBoundary.yMin)))
			{
				Vector2 movable = new Vector2(0 ,diff);
				camera.transform.Translate(movable);				
			}
		}
		else {
			camera.orthographicSize = Mathf.Max(camera.orthographicSize - delta, maxZoomIn);
		}

		OutBoundaryCharacter();
		// Later shakes end at the new position rather than at an older one.
		posBeforeShake = transform.position;

		if(BattleController.instance && BattleController.instance.battleUIManager &&
			BattleController.instance.battleUIManager.mapZoomSlider)
		{
			// The slider callback is detached while the value is set so the change does not feed
			// back, with 0 at maxZoomIn and 1 at maxZoomOut.
			UISlider.OnValueChange tmp = BattleController.instance.battleUIManager.mapZoomSlider.onValueChange;
			BattleController.instance.battleUIManager.mapZoomSlider.onValueChange = null;
			BattleController.instance.battleUIManager.mapZoomSlider.sliderValue = (camera.orthographicSize - maxZoomIn)/(maxZoomOut - maxZoomIn);
			BattleController.instance.battleUIManager.mapZoomSlider.onValueChange = tmp;
		}
	}

	#region mapControl
	/// <summary>
	/// Scrolls the camera to the pos easing. (Curved path movement)
	/// </summary>
	/// <param name='moveTo'>
	/// Move to.
	/// </param>
	public Vector2 ScrollTo(Vector2 moveTo, float scrollSpeed = 0.15f) {
		// Moves scrollSpeed of the way toward moveTo and returns the delta actually applied; steps
		// of 0.1 or less are skipped and return zero.
		Vector3 nextPos = Vector3.Lerp(camera.transform.position, moveTo, scrollSpeed);
		Vector2 delta = new Vector3(nextPos.x, nextPos.y, 0) - camera.transform.position;
		if(delta.magnitude > 0.1f)
		{
			delta = Scroll(delta);
		}
		else
		{
			delta = Vector2.zero;
		}
		
		return delta;
	}

	/// <summary>
	/// Uses the second bounds set and leaves posBeforeShake unchanged.
	/// </summary>
	public void ForceScroll(Vector2 delta, float scrollSpeed) {
		Vector2 movable = delta*scrollSpeed;
		Rect rect = camera.pixelRect;
		
		
		Rect worldBoundary = new Rect();
		worldBoundary.xMin = camera.WorldToScreenPoint(new Vector2(mapBoundMinX2, 0)).x;
		worldBoundary.xMax = camera.WorldToScreenPoint(new Vector2(mapBoundMaxX2, 0)).x;
        worldBoundary.yMin = camera.WorldToScreenPoint(new Vector2(0, mapBoundMinY2)).y;
        worldBoundary.yMax = camera.WorldToScreenPoint(new Vector2(0, mapBoundMaxY2)).y;
		
		
		movable.x = GetAxisDeltaWithinBoundary(movable.x, rect.xMin, rect.xMax, worldBoundary.xMin, worldBoundary.xMax);
		movable.y = GetAxisDeltaWithinBoundary(movable.y, rect.yMin, rect.yMax, worldBoundary.yMin, worldBoundary.yMax);
		
		
		camera.transform.Translate(movable);
	}
	#endregion
	
	
	public void SetMapSize(Bounds mapBound, Vector3 mapScale)
	{
		mapBoundMaxX = mapBound.max.x * mapScale.x;
		mapBoundMinX = mapBound.min.x * mapScale.x;
		mapBoundMaxY = mapBound.max.y * mapScale.y;
		mapBoundMinY = mapBound.min.y * mapScale.y;
		
		// x is the half-height (orthographic size) and y the half-width. Both shrink in proportion
		// until the width fits mapBoundMaxX and the height fits mapBoundMaxY.
		float x = maxZoomOut;
		float y = maxZoomOut * camera.aspect;
		if(y > mapBoundMaxX)
		{
			x *= mapBoundMaxX/y;
			y = mapBoundMaxX;
		}
		
		if(x > mapBoundMaxY)
		{
			y *= mapBoundMaxY/x;
			x = mapBoundMaxY;
		}

		// Example: 750 at 16:9 gives a half-width of 1333; with mapBoundMaxX 1000, x becomes about
		// 562.5, so maxZoomOut becomes about 542.5 and the camera snaps to it. Each call starts
		// from the already lowered value.
		maxZoomOut = x - 20;
		if(maxZoomOut < defaultZoom)
		{

			savedCameraOrthographicSize = Mathf.Min(defaultZoom, maxZoomOut);
			camera.orthographicSize = savedCameraOrthographicSize;
		}
	}

	public void SetCameraOutBound(Bounds bound, Vector3 mapScale)
	{
		mapBoundMaxX2 = bound.max.x * mapScale.x;
		mapBoundMinX2 = bound.min.x * mapScale.x;
		mapBoundMaxY2 = bound.max.y * mapScale.y;
		mapBoundMinY2 = bound.min.y * mapScale.y;
	}
	public void SetSavedCameraSize(float size)
	{
		savedCameraOrthographicSize = size;
	}
	
	public float PlayLastAttackZoomIn()
	{
		return PlayCameraSizeChange(LastAttackZoomInSize);
	}
	
	public float PlayLastAttackZoomOut()
	{
		return PlayCameraSizeChange(LastAttackZoomOutSize);
	}
	
	public float PlayCameraZoom(float zoomRate = 1.0f, float duration = 0.3f)
	{
		// zoomRate 0 maps to maxZoomIn and 1 to maxZoomOut; 0.5 with 500/750 gives 625.
		float size = maxZoomIn + (maxZoomOut - maxZoomIn) * zoomRate / 1.0f;
		return PlayCameraSizeChange(size, duration);
	}
	
	public float PlayCameraOnlyZoomOut(float zoomRate = 1.0f, float duration = 0.3f)
	{
		float size = maxZoomIn + (maxZoomOut - maxZoomIn) * zoomRate / 1.0f;
		// The target size is never below the user's saved size.
		if(size < savedCameraOrthographicSize)
		{
			return PlayCameraSizeChange(savedCameraOrthographicSize, duration);
		}
		else
		{
			return PlayCameraSizeChange(size, duration);
		}
	}
	
	public float PlaySavedCameraSizeZoom(float duration = 0.3f)
	{
		return PlayCameraSizeChange(savedCameraOrthographicSize, duration);
	}
	
	/// <summary>
	/// Returns the size before the change and starts a new tween from the current size, replacing
	/// any tween already running.
	/// </summary>
	public float PlayCameraSizeChange(float cameraSize, float duration = 0.3f) {
		float size = camera.orthographicSize;
		
		startSize = camera.orthographicSize;
		endSize = cameraSize;
		deltaTime = 0;
		this.duration = duration;
		IsZoomPlaying = true;
		
		return size;
	}
	
	#region Utility function
	//검은색 종이 BG오브젝트 
	public GameObject blackBG;
	
	/// <summary>
	/// Limits each axis of a move with GetAxisDeltaWithinBoundary, using the map edges projected to
	/// screen space.
	/// </summary>
	Vector2 GetPositionDeltaWithinBoundary(Vector2 delta)
	{
		float deltaX = delta.x;
		float deltaY = delta.y;
		
		Rect rect = camera.pixelRect;
		Rect worldBoundary = new Rect();
		worldBoundary.xMin = camera.WorldToScreenPoint(new Vector2(mapBoundMinX, 0)).x;
		worldBoundary.xMax = camera.WorldToScreenPoint(new Vector2(mapBoundMaxX, 0)).x;
        worldBoundary.yMin = camera.WorldToScreenPoint(new Vector2(0, mapBoundMinY)).y;
        worldBoundary.yMax = camera.WorldToScreenPoint(new Vector2(0, mapBoundMaxY)).y;
		
		deltaX = GetAxisDeltaWithinBoundary(deltaX, rect.xMin, rect.xMax, worldBoundary.xMin, worldBoundary.xMax);
		deltaY = GetAxisDeltaWithinBoundary(deltaY, rect.yMin, rect.yMax, worldBoundary.yMin, worldBoundary.yMax);
		
		return new Vector2(deltaX, deltaY);
	}

	/// <summary>
	/// A move that would carry the rect edge past a boundary is cut to the remaining gap, and gaps
	/// under 10 become 0. E.g. rectMax 1280, boundary 1300, delta 50 gives 20; a boundary of 1285
	/// gives 0. The min side is checked last and can override the result.
	/// </summary>
	float GetAxisDeltaWithinBoundary(float axisDelta, float rectMin, float rectMax, float boundaryMinPixels, float boundaryMaxPixels)
	{
		if(rectMax + axisDelta > boundaryMaxPixels)
		{
			axisDelta = boundaryMaxPixels - rectMax;
			if(axisDelta < 10.0f) axisDelta = 0.0f;
		}
		if(rectMin + axisDelta < boundaryMinPixels)
		{
			axisDelta = boundaryMinPixels - rectMin;
			if(axisDelta > -10.0f) axisDelta = 0.0f;
		}
		return axisDelta;
	}

	/// <summary>
	/// Every bounded scroll also records the resting position that ShakeStop returns to.
	/// </summary>
	Vector2 Scroll(Vector2 delta)
	{
		Vector2 moveable = GetPositionDeltaWithinBoundary(delta);
		camera.transform.Translate(moveable);
		
		// 흔들리고 난 후의 위치 보관
		posBeforeShake = transform.position;
		
		OutBoundaryCharacter();

		return moveable;
	}

	/// <summary>
	/// Chases the transform.
	/// </summary>
	/// <returns>
	/// 해당 Transform 가는 스피드 리턴
	/// </returns>
	/// <param name='target'>
	/// Target.
	/// </param>
	public Transform targetTransform { get; private set; }
	private bool autoStopOption = true;
	private float chaseSpeed = 1.0f;
	/// <summary>
	/// Passing null ends the chase. The returned speed is sqrt(distance) × frame time / 10, clamped
	/// to 0.03–0.15; 400 units at 0.016s gives 0.032.
	/// </summary>
	public float ChaseTransform(Transform target, bool autoStop = true) {
		if (this.cantchangeChase == true) {
			return 0;
		}

		targetTransform = target;
		autoStopOption = autoStop;
		chaseSpeed = 0.15f;

		#region time relative chase speed
		if(target)
		{
			Vector2 delta = target.localPosition - transform.localPosition;
			chaseSpeed = Mathf.Sqrt(delta.magnitude) * Time.deltaTime / 10;
		}
		if(chaseSpeed > 0.15f) chaseSpeed = 0.15f;
		if (chaseSpeed < 0.03f) chaseSpeed = 0.03f;
		#endregion
		
		return chaseSpeed;
	}
	
	public bool isChasingTransform()
	{
		return (targetTransform != null) ? true : false;
	}

	public float criticalXPositionShake = 80;
	public float criticalShakeTime = 1.0f;
	public int criticalShakeSpeed = 50;
	/// <summary>
	/// Ignored while an important shake runs; any earlier shake is stopped first, which restores
	/// the resting position.
	/// </summary>
	public void PlayCriticalShake() {
		if(importantShake) return;

		ShakeStop();
		
		shakeSpeed = criticalShakeSpeed;
		shakeTime = criticalShakeTime;
		xPositionShake = criticalXPositionShake;

		isShaking = true;
	}

	public float normalXPositionShake = 20;
	public float normalShakeTime = 1.0f;
	public int normalShakeSpeed = 50;
	public void PlayNormalShake() {
		if(importantShake) return;

		ShakeStop();

		shakeSpeed = normalShakeSpeed;
		shakeTime = normalShakeTime;
		xPositionShake = normalXPositionShake;
		isShaking = true;
	}

	private float xPositionShake = 5;
	private float shakeTime = 1.0f;
	private int shakeSpeed = 50;
	/// <summary>
	/// An important shake can be replaced only by another important one. Starting a shake cancels
	/// any chase, since Update blocks input while either runs.
	/// </summary>
	public void PlayShake(float time = 1.0f, float x = 30, int speed = 50, bool important = false) {
		if(importantShake) {
			if(important) {
				targetTransform = null;
				importantShake = important;
			} else {
				return;
			}
		} else {
			importantShake = important;
			targetTransform = null;
		}

		ShakeStop();


		shakeSpeed = speed;
		shakeTime = time;
		xPositionShake = x;
		isShaking = true;
	}

	private bool importantShake = false;
	private bool isShaking = false;
	private Vector3 posBeforeShake;	// 흔들리기 전의 위치 받아놓는 변수
	float shakeCurTime = 0.0f;	// 흔드는 도중 받아놓는 변수

	/// <summary>
	/// Restores x and y from posBeforeShake and keeps z.
	/// </summary>
	void ShakeStop() {
		shakeCurTime = 0.0f;
		transform.position = new Vector3(posBeforeShake.x, posBeforeShake.y, transform.position.z);
		isShaking = false;
	}
	

	public void OutBoundaryCharacter()
	{
		return;
	}
	
	List<Vector3> eventPositions;
	
	
	public void Set3dCamera(BattleCamera3D cam3d)
	{
		this.camera3d = cam3d;
	}
	
	#endregion
}
