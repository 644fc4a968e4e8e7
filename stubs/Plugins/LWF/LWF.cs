// Stand-in for LWF (the Flash-animation player for Unity): the objects src/LWFWidget.cs uses. No
// renderer and no LWF data reader: a loaded animation is one frame long.
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
	/// <summary>LWF's 2D affine matrix.</summary>
	public class Matrix
	{
		public float scaleX = 1f, scaleY = 1f, skew0, skew1, translateX, translateY;
	}

	/// <summary>LWF's colour with named channels.</summary>
	public class Color
	{
		public float red = 1f, green = 1f, blue = 1f, alpha = 1f;
	}

	/// <summary>Multiplied (and added) colour of a display object.</summary>
	public class ColorTransform
	{
		public Color multi = new Color();
		public Color add = new Color { red = 0f, green = 0f, blue = 0f, alpha = 0f };
	}

	/// <summary>A program object of the animation data, drawn by a game-supplied renderer.</summary>
	public class ProgramObject
	{
	}

	/// <summary>Draws one display object: told its matrix and colour each update and render.</summary>
	public class Renderer
	{
		protected LWF lwf;

		public Renderer(LWF lwf)
		{
			this.lwf = lwf;
		}

		public virtual void Destruct()
		{
		}

		public virtual void Update(Matrix matrix, ColorTransform colorTransform)
		{
		}

		public virtual void Render(Matrix matrix, ColorTransform colorTransform, int renderingIndex, int renderingCount, bool visible)
		{
		}
	}

	public delegate Renderer ProgramObjectConstructor(ProgramObject programObject, int objectId, int width, int height);

	/// <summary>A movie clip: its frame (1-based) and length.</summary>
	public class Movie
	{
		public int currentFrame = 1;
		public int totalFrames = 1;

		public void GotoAndPlay(int frameNo)
		{
			currentFrame = Mathf.Clamp(frameNo, 1, totalFrames);
		}
	}

	/// <summary>A loaded animation: the root movie.</summary>
	public class LWF
	{
		public Movie rootMovie = new Movie();
	}
}

namespace LWF.UnityRenderer
{
	/// <summary>Renderer settings of a loaded animation: depth offset and depth step between objects.</summary>
	public class Factory
	{
		public float zOffset;
		public float zRate = 1f;
	}
}

/// <summary>LWF's Unity component: loads an animation and keeps the program-object renderers for it.</summary>
public class LWFObject : MonoBehaviour
{
	public LWF.LWF lwf;
	public LWF.UnityRenderer.Factory factory;

	readonly Dictionary<string, LWF.ProgramObjectConstructor> mConstructors = new Dictionary<string, LWF.ProgramObjectConstructor>();

	/// <summary>Draws with Graphics.DrawMesh instead of mesh objects; nothing is drawn here.</summary>
	public void UseDrawMeshRenderer()
	{
	}

	/// <summary>Loads the animation at path; the depth settings go to the factory.</summary>
	public bool Load(string path, string texturePrefix, string fontPrefix, float zOffset, float zRate, int renderQueueOffset,
		Camera camera, bool autoUpdate, object handler, object textureLoader, object textureUnloader, object lwfDataCallback, object lwfCallback, object lwfDataLoader)
	{
		factory = new LWF.UnityRenderer.Factory { zOffset = zOffset, zRate = zRate };
		lwf = new LWF.LWF();
		return true;
	}

	public void SetProgramObjectConstructor(string programObjectName, LWF.ProgramObjectConstructor constructor)
	{
		mConstructors[programObjectName] = constructor;
	}

	/// <summary>Fit and scale to the screen size: the stage size comes from the LWF data, which is not read here.</summary>
	public void FitForHeight(int stageHeight) { }
	public void FitForWidth(int stageWidth) { }
	public void ScaleForHeight(int stageHeight) { }
	public void ScaleForWidth(int stageWidth) { }
}
