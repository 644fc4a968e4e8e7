/*
 * Rebuilds tile map render meshes chunk by chunk. Build walks each non-empty layer's chunk grid,
 * skips chunks whose sprite and color data are both clean unless the build is forced, clears each
 * chosen chunk's mesh and calls BuildForChunk. BuildForChunk visits cells in the order the sort
 * method gives. It copies each valid sprite's vertices, offset to the cell, and colors them either
 * by blending the cell's four corner colors or with one default color. It groups the triangle
 * indices by material. Only materials that received triangles become submeshes and renderer
 * materials, both in material order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public static class RenderMeshBuilder
	{
		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk, bool useColor, bool skipPrefabs, int baseX, int baseY)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Color> colors = new List<Color>();
			List<Vector2> uvs = new List<Vector2>();

			int[] chunkSpriteIds = chunk.spriteIds;
			Vector3 cellSize = tileMap.data.tileSize;
			int definitionCount = tileMap.SpriteCollectionInst.spriteDefinitions.Length;
			Object[] prefabs = tileMap.data.tilePrefabs;

			// Taken before useColor may be switched off below, so a layer with color on but an
			// empty color chunk still gets the clear color instead of white.
			Color32 defaultColor = (useColor && tileMap.ColorChannel != null) ? tileMap.ColorChannel.clearColor : Color.white;

			if (colorChunk == null || colorChunk.colors.Length == 0)
			{
				useColor = false;
			}

			int startX, endX, stepX, startY, endY, stepY;
			// The loops test != end, so each end is one past the last index in that walk
			// direction.
			BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, tileMap.partitionSizeX, tileMap.partitionSizeY, out startX, out endX, out stepX, out startY, out endY, out stepY);

			float rowOffsetX = 0.0f;
			float rowOffsetY = 0.0f;
			tileMap.data.GetTileOffset(out rowOffsetX, out rowOffsetY);

			List<int>[] indicesPerMaterial = new List<int>[tileMap.SpriteCollectionInst.materials.Length];
			for (int index = 0; index < indicesPerMaterial.Length; index++)
			{
				indicesPerMaterial[index] = new List<int>();
			}

			// Colors sit at cell corners, so a row has one more color than tiles. With
			// partitionSizeX 32, rows hold 33 colors, and the cell at row 2, column 5 reads
			// indices 71, 72, 104 and 105.
			int colorRowLength = tileMap.partitionSizeX + 1;
			for (int row = startY; row != endY; row += stepY)
			{
				// Parity uses the absolute row. With baseY 16 and row 3, 19 & 1 = 1, so the row is
				// shifted by rowOffsetX tiles; even rows get no shift.
				float shift = ((baseY + row) & 1) * rowOffsetX;
				for (int column = startX; column != endX; column += stepX)
				{
					int spriteId = chunkSpriteIds[row * tileMap.partitionSizeX + column];
					Vector3 cellOrigin = new Vector3(cellSize.x * (column + shift), cellSize.y * row, 0.0f);

					// Ids outside the definition range are skipped and produce no geometry.
					if (spriteId < 0 || spriteId >= definitionCount)
					{
						continue;
					}
					// Called with skipPrefabs as !editMode, so prefab tiles are drawn only in edit
					// mode.
					if (skipPrefabs && prefabs[spriteId])
					{
						continue;
					}

					tk2dSpriteDefinition definition = tileMap.SpriteCollectionInst.spriteDefinitions[spriteId];
					// Definition indices are local to the sprite, so they are offset by the number
					// of vertices already added.
					int firstVertex = vertices.Count;
					for (int vertex = 0; vertex < definition.positions.Length; vertex++)
					{
						if (useColor)
						{
							Color bottomLeft = colorChunk.colors[row * colorRowLength + column];
							Color bottomRight = colorChunk.colors[row * colorRowLength + column + 1];
							Color topLeft = colorChunk.colors[(row + 1) * colorRowLength + column];
							Color topRight = colorChunk.colors[(row + 1) * colorRowLength + (column + 1)];

							// Puts the vertex within the cell as 0 to 1 on each axis. With a tile
							// width of 64, a vertex 16 from center gives (16 + 32) / 64 = 0.75.
							// The clamp gives edge colors to vertices that lie outside the cell.
							Vector3 fromCenter = definition.positions[vertex] - definition.untrimmedBoundsData[0];
							Vector3 inCell = fromCenter + tileMap.data.tileSize * 0.5f;
							float blendX = Mathf.Clamp01(inCell.x / tileMap.data.tileSize.x);
							float blendY = Mathf.Clamp01(inCell.y / tileMap.data.tileSize.y);

							Color blended = Color.Lerp(Color.Lerp(bottomLeft, bottomRight, blendX), Color.Lerp(topLeft, topRight, blendX), blendY);
							colors.Add(blended);
						}
						else
						{
							colors.Add(defaultColor);
						}

						vertices.Add(cellOrigin + definition.positions[vertex]);
						uvs.Add(definition.uvs[vertex]);
					}

					// materialId picks the bucket, so tiles sharing a material end up in one
					// submesh.
					List<int> targetIndices = indicesPerMaterial[definition.materialId];
					for (int index = 0; index < definition.indices.Length; index++)
					{
						targetIndices.Add(firstVertex + definition.indices[index]);
					}
				}
			}

			// The mesh is created only on first build, and later builds reuse it.
			if (chunk.mesh == null)
			{
				chunk.mesh = tileMap.GetOrCreateMesh();
			}

			chunk.mesh.vertices = vertices.ToArray();
			chunk.mesh.uv = uvs.ToArray();
			chunk.mesh.colors = colors.ToArray();

			List<Material> usedMaterials = new List<Material>();
			int materialIndex = 0;
			int usedCount = 0;
			foreach (List<int> indices in indicesPerMaterial)
			{
				if (indices.Count > 0)
				{
					usedMaterials.Add(tileMap.SpriteCollectionInst.materials[materialIndex]);
					usedCount++;
				}
				materialIndex++;
			}

			// When no cell produced triangles, the submesh count and materials are left as they
			// were.
			if (usedCount > 0)
			{
				chunk.mesh.subMeshCount = usedCount;
				chunk.gameObject.renderer.materials = usedMaterials.ToArray();

				int subMesh = 0;
				// Uses the same order and the same non-empty test as the pass above, so submesh i
				// matches usedMaterials[i].
				foreach (List<int> indices in indicesPerMaterial)
				{
					if (indices.Count > 0)
					{
						chunk.mesh.SetTriangles(indices.ToArray(), subMesh);
						subMesh++;
					}
				}
			}

			chunk.mesh.RecalculateBounds();
			// Normals are computed only when render data is serialized.
			if (tileMap.serializeRenderData)
			{
				chunk.mesh.RecalculateNormals();
			}

			MeshFilter filter = chunk.gameObject.GetComponent<MeshFilter>();
			filter.sharedMesh = chunk.mesh;
		}

		/// <summary>
		/// editMode includes prefab tiles and ignores skipMeshGeneration; forceBuild also rebuilds
		/// clean chunks.
		/// </summary>
		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild)
		{
			bool skipPrefabs = !editMode;
			bool onlyDirty = !forceBuild;

			int layerCount = tileMap.data.NumLayers;
			for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
			{
				Layer layer = tileMap.Layers[layerIndex];
				if (layer.IsEmpty)
				{
					continue;
				}

				LayerInfo info = tileMap.data.Layers[layerIndex];
				bool useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layerIndex].useColor;

				for (int chunkRow = 0; chunkRow < layer.numRows; chunkRow++)
				{
					// Chunk origin in tiles, passed on so that row parity follows the whole map
					// rather than the chunk.
					int originY = chunkRow * layer.divY;
					for (int chunkColumn = 0; chunkColumn < layer.numColumns; chunkColumn++)
					{
						int originX = chunkColumn * layer.divX;
						SpriteChunk chunk = layer.GetChunk(chunkColumn, chunkRow);
						ColorChunk colorChunk = tileMap.ColorChannel.GetChunk(chunkColumn, chunkRow);
						bool colorDirty = colorChunk != null && colorChunk.Dirty;

						if (onlyDirty && !colorDirty && !chunk.Dirty)
						{
							continue;
						}

						// Cleared before the empty check, so a chunk that has become empty loses
						// its old geometry.
						if (chunk.mesh != null)
						{
							chunk.mesh.Clear();
						}

						if (chunk.IsEmpty)
						{
							continue;
						}

						// Outside edit mode, a layer flagged skipMeshGeneration keeps only the
						// cleared mesh.
						if (editMode || !info.skipMeshGeneration)
						{
							BuildForChunk(tileMap, chunk, colorChunk, useColor, skipPrefabs, originX, originY);
						}

						if (chunk.mesh != null)
						{
							tileMap.TouchMesh(chunk.mesh);
						}
					}
				}
			}
		}
	}
}
