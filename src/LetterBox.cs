/*
 * Keeps the game at the aspect ratio of baseResolution. Every other camera is fitted into a
 * centred viewport, and the rest of the screen is filled by a camera that draws nothing but clears
 * to letterBoxColor. Start decides once, from the screen size, whether bars are needed and where,
 * then sets the viewport and a scale factor and applies them through UpdateCamera. GetMousePos
 * uses the same values to map screen input into base-resolution units.
 */
using UnityEngine;

public class LetterBox : MonoBehaviour 
{
	public static LetterBox instance;
	
	public Vector2 	baseResolution = new Vector2(960.0f,640.0f);
	public Color 	letterBoxColor = Color.black;
	public bool		onlyWideMode = false;
	
	Camera	_letterBoxCamera;
	
	bool 	_letterBoxMode = false;
	/// <summary>
	/// Multiplier from screen pixels to base-resolution units, applied by GetMousePos.
	/// </summary>
	float	_sizeRatio = 1.0f;
	
	bool	_portrait = false;
	
	Rect	_viewportRect;
	
	void Awake()
	{
		instance = this;
		
		if(camera != null)
		{
			_letterBoxCamera = camera;
		}
		else
		{
			_letterBoxCamera = gameObject.AddComponent<Camera>();
		}
	}
	
	void Start () 
	{
		_letterBoxCamera.clearFlags = CameraClearFlags.SolidColor;
		_letterBoxCamera.backgroundColor = letterBoxColor;
		// A culling mask of 0 draws no objects, so this camera only paints the clear colour behind
		// the viewport.
		_letterBoxCamera.cullingMask = 0;
		
		_letterBoxCamera.transform.localPosition = Vector3.zero;
		_letterBoxCamera.transform.localRotation = Quaternion.identity;
		_letterBoxCamera.transform.localScale    = Vector3.one;
		
		float screenTextureRatio = (float)Screen.width / (float)Screen.height;
		float screenTextureRatioRev = (float)Screen.height / (float)Screen.width;
				
		float baseRatio = baseResolution.x / baseResolution.y;
		float baseRatioRev = baseResolution.y / baseResolution.x;
		
		_portrait = false;
		
		if(baseResolution.x < baseResolution.y)
		{
			_portrait = true;
		}

		// Set when the screen is relatively longer on the base's short axis (taller for landscape,
		// wider for portrait); bars then run across that axis and the scale follows the long side.
		bool bExpandTexture = false;
		
		if(_portrait)
		{
			if(screenTextureRatio > baseRatio)
			{
				bExpandTexture = true;
			}
		}
		else
		{
			if(screenTextureRatio < baseRatio)
			{
				bExpandTexture = true;
			}
		}
				
		// With onlyWideMode set, only the bExpandTexture case is letterboxed; a screen that
		// differs the other way keeps full-screen cameras and is scaled by width.
		if( screenTextureRatio == baseRatio || (!bExpandTexture && onlyWideMode) ) // letterBox off
		{
			camera.enabled = false;
			
			_sizeRatio = baseResolution.x / Screen.width;
		}
		else	// letterBox on
		{
			_letterBoxMode = true;
			
			if(_portrait)
			{
				if( bExpandTexture )
				{
					float viewportWidth = screenTextureRatioRev * baseRatio;
				    float viewportMargin = (1.0f - viewportWidth) * 0.5f;
					
					_viewportRect = new Rect(viewportMargin, 0.0f, viewportWidth, 1.0f);
					
					_sizeRatio = baseResolution.y / Screen.height;
				}
				else
				{
					if(!onlyWideMode)
					{
					    float viewportHeight = screenTextureRatio * baseRatioRev;
					    float viewportMargin = (1.0f - viewportHeight) * 0.5f;
						
						_viewportRect = new Rect(0.0f, viewportMargin, 1.0f, viewportHeight);
						
						_sizeRatio = baseResolution.x / Screen.width;
					}
				}
			}
			else
			{
				if(bExpandTexture)
				{
				    // Example: a 960x640 base on a 1024x768 screen gives a viewport height of
				    // 1.333 * 0.667 = 0.889, margins of 0.056 at top and bottom, and a size ratio
				    // of 960 / 1024 = 0.9375.
				    float viewportHeight = screenTextureRatio * baseRatioRev;
				    float viewportMargin = (1.0f - viewportHeight) * 0.5f;
					
					_viewportRect = new Rect(0.0f, viewportMargin, 1.0f, viewportHeight);
					
					_sizeRatio = baseResolution.x / Screen.width;
				}
				else
				{
					if(!onlyWideMode)
					{
					    // Example: the same base on a 16:9 screen gives a viewport width of 0.5625
					    // * 1.5 = 0.844 with side margins of 0.078, scaled by 640 / screen height.
					    float viewportWidth = screenTextureRatioRev * baseRatio;
					    float viewportMargin = (1.0f - viewportWidth) * 0.5f;
						
						_viewportRect = new Rect(viewportMargin, 0.0f, viewportWidth, 1.0f);
						
						_sizeRatio = baseResolution.y / Screen.height;
					}
				}
			}
			
			UpdateCamera(true);
		}
	}
	
	public void UpdateCamera( bool cameraFlagChange = false )
	{
		Camera [] cameras = Camera.allCameras;

		float minimumDepth = float.MaxValue;
		Camera minDepthCamera = null;
		
		// Every other camera gets the viewport; this object's camera keeps its full-screen rect
		// and is left out of the depth search.
		for(int i = 0; i < cameras.Length; ++i )
		{
			if( cameras[i].gameObject == gameObject )
			{
				continue;
			}
			
			// depth 

			if(cameras[i].depth < minimumDepth)
			{
				minimumDepth = cameras[i].depth;
				minDepthCamera = cameras[i];
			}
			
			cameras[i].rect = _viewportRect;
		}
		
		if( minDepthCamera != null )
		{
			// Placing the bar camera just below the lowest camera makes it clear the screen first.
			_letterBoxCamera.depth = minimumDepth - 1.0f;
			
			// A lowest camera that only clears depth would let the bar colour show inside the
			// viewport, so it is switched to skybox clearing, but only when asked, as Start does.
			if( cameraFlagChange && minDepthCamera.clearFlags == CameraClearFlags.Depth )
			{
				minDepthCamera.clearFlags = CameraClearFlags.Skybox;
			}
		}
	}
	
	public Vector3 GetMousePos(Vector3 mousePosition)
	{
		if(_letterBoxMode)
		{
			Vector2 viewportSize = new Vector2( Screen.width * _viewportRect.width, Screen.height * _viewportRect.height );
			// Shifting into viewport-relative pixels and clamping makes clicks on the bars land on
			// the viewport's edge. Example: on 1024x768 a y of 50 becomes 50 - 42.7 = 7.3, then
			// 7.3 * 0.9375 = 6.9; the top edge maps to 640.
			mousePosition = mousePosition - new Vector3( Screen.width * _viewportRect.x, Screen.height * _viewportRect.y,0.0f);
			
			mousePosition.x = Mathf.Clamp( mousePosition.x, 0.0f, viewportSize.x);
			mousePosition.y = Mathf.Clamp( mousePosition.y, 0.0f, viewportSize.y);
		}
		
		mousePosition.x = mousePosition.x * _sizeRatio;
		mousePosition.y = mousePosition.y * _sizeRatio;
		return mousePosition;
	}
}
