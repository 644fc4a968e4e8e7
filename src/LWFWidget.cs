/*
 * Hosts an LWF animation as a child of this GameObject. Play activates the object, loads the movie
 * from the bytes path into a new child LWFObject, and registers one ProgramObjectRenderer per
 * listed prefab. It then scales the movie to the first NGUI root's height or a width derived from
 * it. Stop deactivates the object, destroys the child and hides every listed prefab. Each frame,
 * ProgramObjectRenderer maps the LWF matrix and alpha onto its prefab's transform, active state
 * and UIPanel alpha.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections.Generic;

public class LWFWidget : MonoBehaviour
{
	public enum ScaleType
	{
		NORMAL = 0,				// 일반적으로 사용하는 평범한 상태
		FIT_FOR_HEIGHT = 1,		// 세로 기준으로 화면에 꽉차도록 보이게함, 상하, 좌우가 벗어날 여지가 있음
		FIT_FOR_WIDTH = 2,		// 가로 기준으로 화면에 꽉차도록 보이게함, 상하, 좌우가 벗어날 여지가 있음
		SCALE_FOR_HEIGHT = 3,	// 세로 기준으로 Scale을 하여 좌우가 남는 공간이 생김
		SCALE_FOR_WIDTH = 4,	// 가로 기준으로 Scale을 하여 상하로 남는 공간이 생김
	}
	
	protected	LWFObject	_lwfObject = null;
	
	[SerializeField]
	protected	string		_path = null;
	/// <summary>
	/// Not serialized, so it stays 0 unless code sets it. It is passed to Load as the render queue
	/// offset.
	/// </summary>
	protected	int			_renderQueueOffset = 0;
	[SerializeField]
	protected	float		_zOffset = -100.0f;
	[SerializeField]
	protected	float		_zRate = 1.0f;
	[SerializeField]
	protected	ScaleType	_scaleType = ScaleType.SCALE_FOR_HEIGHT;
	[SerializeField]
	public List<GameObject> _programObjectList = new List<GameObject>();

	public bool IsEndFrame()
	{
		// Returns false while the object is inactive or nothing is loaded. Returns true only when
		// the root movie's current frame equals its total frame count.
		if(!gameObject.activeSelf || _lwfObject == null || _lwfObject.lwf == null)
			return false;
			
		if(_lwfObject.lwf.rootMovie.currentFrame == _lwfObject.lwf.rootMovie.totalFrames)
		{
			return true;
		}	
		
		return false;
	}
	
	public void Play()
	{
		// The active state doubles as the playing flag, so a second Play does not rebuild the
		// movie.
		if(gameObject.activeSelf == true)
			return;
		
		gameObject.SetActive(true);
		
		_InitLWF ();
	}
	
	public void GotoEndFrame()
	{
		// Requires the movie loaded by Play.
		_lwfObject.lwf.rootMovie.GotoAndPlay (_lwfObject.lwf.rootMovie.totalFrames);
	}
	
	public void Stop()
	{
		if(gameObject.activeSelf == false)
			return;
		
		gameObject.SetActive(false);
		
		_DestroyLWF ();
	}
	
	protected void Destroy()
	{
		_DestroyLWF ();
	}
	
	protected void _InitLWF()
	{
		// 초기화 
		_DestroyLWF();
		
		// 체크 
		if ( String.IsNullOrEmpty(_path) ) {
			CommonTools.LogWarning ("UILWFObject: path should be a correct lwf bytes path");
			return ;
		}
		
		// 데이타 경로 
		string directory = Path.GetDirectoryName(_path);
		// A bare file name leaves the directory empty. For example, "anim/intro" gives "anim/" for
		// Load's directory argument.
		if ( 0 < directory.Length ) {
			directory += "/";
		}
		
		// 생성 
		GameObject lwfGo = new GameObject(_path);
		lwfGo.layer = gameObject.layer;
		lwfGo.transform.parent = gameObject.transform;
		lwfGo.transform.localPosition = Vector3.zero;
		lwfGo.transform.localRotation = Quaternion.identity;
		lwfGo.transform.localScale = Vector3.one;
		
		Camera camera = NGUITools.FindCameraForLayer(lwfGo.layer);
		
		_lwfObject = lwfGo.AddComponent<LWFObject>();
		_lwfObject.UseDrawMeshRenderer();
		
		_lwfObject.Load(_path, directory, string.Empty, _zOffset, _zRate, _renderQueueOffset, camera, true, null, null, null, null, null, null);

		int cnt = 0;
		int len = _programObjectList.Count;
		// Registration follows Load, and constructors are looked up by prefab name.
		while(cnt < len)
		{
			GameObject prefabObj = _programObjectList[cnt];
			ProgramObjectRenderer renderer = new ProgramObjectRenderer(_lwfObject.lwf, _lwfObject.factory, prefabObj);
			_lwfObject.SetProgramObjectConstructor(prefabObj.name, renderer.Construct);
			
			++cnt;
		}

		// Height is the first UIRoot's manualHeight and width follows the screen aspect, so UIRoot.list must not be empty.
		int height = UIRoot.list[0].manualHeight;
		// For example, a manualHeight of 640 on a 1920x1080 screen gives 640*1920/1080 = 1137.8,
		// rounded to 1138.
		int width = Mathf.RoundToInt(height * (float)Screen.width / Screen.height);
		
		
		// NORMAL has no case, so no scaling call is made.
		switch(_scaleType)
		{
			case ScaleType.FIT_FOR_HEIGHT:
				_lwfObject.FitForHeight(height);
				break;
				
			case ScaleType.FIT_FOR_WIDTH:
				_lwfObject.FitForWidth(width);
				break;
				
			case ScaleType.SCALE_FOR_HEIGHT:
				_lwfObject.ScaleForHeight(height);
				break;
				
			case ScaleType.SCALE_FOR_WIDTH:
				_lwfObject.ScaleForWidth(width);
				break;
		}
	}
	
	protected void _DestroyLWF()
	{
		// 파괴 
		if ( _lwfObject != null ) {
			// Destroy is deferred in play mode. Edit mode needs DestroyImmediate.
			if ( Application.isPlaying ) {
				Destroy(_lwfObject.gameObject);
			} else {
				DestroyImmediate(_lwfObject.gameObject);
			}
			_lwfObject = null;
		}
		
		// Prefabs stay hidden until a renderer shows them.
		foreach(GameObject prefabObj in _programObjectList)
		{
			prefabObj.SetActive(false);
		}
	}
}

/// <summary>
/// One renderer per prefab. Construct returns this same instance, so every program object with that
/// name drives one shared prefab.
/// </summary>
class ProgramObjectRenderer : LWF.Renderer
{
	private GameObject				_particle = null;
	private Vector3					_beginLocalScale;
	private Vector2					_halfSize;
	private LWF.UnityRenderer.Factory _factory = null;
	private float						_depth;
	private UIPanel[]				_panelS;
	
	
	public ProgramObjectRenderer(LWF.LWF _lwf, LWF.UnityRenderer.Factory _factory, GameObject _particle) : base(_lwf)
	{
		this._particle = _particle;
		// The starting scale is captured so the movie's scale multiplies it rather than
		// compounding each frame.
		this._beginLocalScale = _particle.transform.localScale;
		this._particle.SetActive(false);
		
		_panelS = _particle.GetComponentsInChildren<UIPanel>();
		_panelS = _particle.GetComponents<UIPanel> ();

		this._factory = _factory;
	}
	
	public LWF.Renderer Construct(LWF.ProgramObject _projObj, int _id, int _width, int _height)
	{
		// Half the program object's size is stored so the position maps its centre, not its
		// corner.
		_halfSize.x = _width * 0.5f;
		_halfSize.y = _height * 0.5f;
		
		return this;
	}
	
	public override void Destruct()
	{
		base.Destruct();
	}
	
	public override void Update(LWF.Matrix _matrix, LWF.ColorTransform _colorTransform)
	{
		// Update refreshes only an already active prefab. Render decides visibility each frame.
		if(_particle.activeSelf == false)
			return;
		
		implRender(_matrix, _colorTransform, true);
	}
	
	public override void Render(LWF.Matrix _matrix, LWF.ColorTransform _colorTransform, int _renderingIndex, int _renderingCount, bool _visible)
	{
		// depth 계산 
		_depth = _factory.zOffset;
		// Later-drawn objects get smaller depth offsets. For example, zOffset -100, zRate 1 and
		// index 2 of 5 give -100 + 3 = -97.
		_depth += (_renderingCount - _renderingIndex) * _factory.zRate;
		
		implRender(_matrix, _colorTransform, _visible);
	}
	
	private void implRender(LWF.Matrix _matrix, LWF.ColorTransform _colorTransform, bool _visible)
	{
		// Alpha at or below 0.05 hides the prefab completely.
		bool visible = _visible && _colorTransform.multi.alpha > 0.05f;
		
		_particle.SetActive(visible);
		
		if(visible == false)
			return;
		
		if(_panelS != null)
		{
			int cnt = 0;
			int len = _panelS.Length;
			while(cnt < len)
			{
				_panelS[cnt].alpha = _colorTransform.multi.alpha;
				++cnt;
			}
		}
		
		// The half-size vector is passed through the matrix to find the centre. Y is negated to
		// flip LWF's vertical axis into Unity's.
		float x = _matrix.translateX + (_matrix.scaleX * _halfSize.x - _matrix.skew0 * _halfSize.y);
		float y = -_matrix.translateY + (-_matrix.skew1 * _halfSize.x - _matrix.scaleY * _halfSize.y);
		// Each axis scale is the length of a matrix row, so rotation does not change it.
		float scaleX = Mathf.Sqrt(_matrix.scaleX  * _matrix.scaleX + _matrix.skew0  * _matrix.skew0);
		float scaleY = Mathf.Sqrt(_matrix.skew1 * _matrix.skew1 + _matrix.scaleY * _matrix.scaleY);
		// Rotation is derived from the matrix's transformed up vector.
		Vector3 upwards = new Vector3(-_matrix.skew0, _matrix.scaleY, 0.0f);
		Transform dest = _particle.transform;
		
		dest.localPosition = new Vector3(x, y, _depth);
		dest.localRotation = Quaternion.LookRotation(Vector3.forward, upwards);
		// Only x and y take the movie's scale; z keeps its starting value.
		dest.localScale = new Vector3(
			_beginLocalScale.x * scaleX,
			_beginLocalScale.y * scaleY,
			_beginLocalScale.z);
	}
}
