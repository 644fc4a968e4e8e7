// Stand-in for 2D Toolkit 1.x (tk2d): the tile map and the tk2dRuntime.TileMap parts that
// src/tk2dRuntime/TileMap/RenderMeshBuilder.cs builds from.
using tk2dRuntime.TileMap;
using UnityEngine;

/// <summary>Tile map settings: tile size and offset, draw order, prefabs and layer settings.</summary>
public class tk2dTileMapData : ScriptableObject
{
	public enum SortMethod
	{
		BottomLeft,
		TopLeft,
		BottomRight,
		TopRight,
	}

	public enum TileType
	{
		Rectangular,
		Isometric,
	}

	public Vector3 tileSize = Vector3.one;
	public TileType tileType = TileType.Rectangular;
	public SortMethod sortMethod = SortMethod.TopLeft;
	public Object[] tilePrefabs = new Object[0];
	public LayerInfo[] Layers = new LayerInfo[0];

	public int NumLayers { get { return Layers.Length; } }

	/// <summary>Shift of odd rows, in cells: half a cell in x for isometric maps.</summary>
	public void GetTileOffset(out float x, out float y)
	{
		x = tileType == TileType.Isometric ? 0.5f : 0f;
		y = 0f;
	}
}

/// <summary>A tile map: its data, sprite collection, layers of chunks and colour channel.</summary>
public class tk2dTileMap : MonoBehaviour
{
	public tk2dTileMapData data;
	public tk2dSpriteCollectionData SpriteCollectionInst;
	public ColorChannel ColorChannel = new ColorChannel();
	public Layer[] Layers = new Layer[0];
	public int partitionSizeX = 32;
	public int partitionSizeY = 32;
	public bool serializeRenderData = false;

	public Mesh GetOrCreateMesh()
	{
		return new Mesh();
	}

	/// <summary>Marks a rebuilt mesh as changed; nothing keeps track of it here.</summary>
	public void TouchMesh(Mesh mesh)
	{
	}
}

namespace tk2dRuntime.TileMap
{
	/// <summary>Per-layer settings of the map data.</summary>
	[System.Serializable]
	public class LayerInfo
	{
		public string name = "";
		public bool useColor = true;
		public bool skipMeshGeneration = false;
	}

	/// <summary>The tiles of one partition of a layer and the object drawing them.</summary>
	[System.Serializable]
	public class SpriteChunk
	{
		public int[] spriteIds = new int[0];
		public GameObject gameObject;
		public Mesh mesh;
		public bool Dirty;

		/// <summary>True when no tile is set.</summary>
		public bool IsEmpty
		{
			get
			{
				foreach (int id in spriteIds)
					if (id >= 0)
						return false;
				return true;
			}
		}
	}

	/// <summary>One layer: a grid of numColumns x numRows chunks, each divX x divY tiles.</summary>
	[System.Serializable]
	public class Layer
	{
		public int numColumns, numRows;
		public int divX = 32, divY = 32;
		public SpriteChunk[] spriteChannel = new SpriteChunk[0];

		public bool IsEmpty
		{
			get
			{
				foreach (SpriteChunk c in spriteChannel)
					if (c != null && !c.IsEmpty)
						return false;
				return true;
			}
		}

		public SpriteChunk GetChunk(int x, int y)
		{
			return spriteChannel[y * numColumns + x];
		}
	}

	/// <summary>Corner colours of one partition.</summary>
	[System.Serializable]
	public class ColorChunk
	{
		public Color32[] colors = new Color32[0];
		public bool Dirty;
	}

	/// <summary>The map's vertex colours, chunked like the layers.</summary>
	[System.Serializable]
	public class ColorChannel
	{
		public Color clearColor = Color.white;
		public int numColumns, numRows;
		public ColorChunk[] chunks = new ColorChunk[0];

		public bool IsEmpty { get { return chunks.Length == 0; } }

		public ColorChunk GetChunk(int x, int y)
		{
			int i = y * numColumns + x;
			return i >= 0 && i < chunks.Length ? chunks[i] : null;
		}
	}

	public static class BuilderUtil
	{
		/// <summary>Loop bounds over a w x h chunk in the map's draw order.</summary>
		public static void GetLoopOrder(tk2dTileMapData.SortMethod sortMethod, int w, int h, out int x0, out int x1, out int dx, out int y0, out int y1, out int dy)
		{
			bool right = sortMethod == tk2dTileMapData.SortMethod.BottomRight || sortMethod == tk2dTileMapData.SortMethod.TopRight;
			bool top = sortMethod == tk2dTileMapData.SortMethod.TopLeft || sortMethod == tk2dTileMapData.SortMethod.TopRight;
			x0 = right ? w - 1 : 0;
			x1 = right ? -1 : w;
			dx = right ? -1 : 1;
			y0 = top ? h - 1 : 0;
			y1 = top ? -1 : h;
			dy = top ? -1 : 1;
		}
	}
}
