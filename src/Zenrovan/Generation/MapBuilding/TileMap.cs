/*
 * Generates a tile map asset from a seed and also serves as its own height map. GenerateRandomMap
 * reseeds psuedoRandom and fills a temporary style array with rarity-weighted picks, using style 0
 * on the edge. It then smooths that array several times, merges regions smaller than their style's
 * minRegionSize into their neighbours, and writes one MapBit per cell. When a height texture is
 * set, it is copied into editedHeightMap and the edge rows and columns are raised. BuildQuadTiles
 * then places one quad per cell at its height, and rendering and collision share those quads.
 * Height reads and writes use the grayscale of editedHeightMap scaled by maxHeight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    [CreateAssetMenu(menuName = "Scriptable Object/Generation/Tile Map")]
    public class TileMap : GridMap, IHeightMap
    {
        [SerializeField, Header("Tiles"), Tooltip("All of the tile styles to generate")]
        private TileStyle[] tileStyles = new TileStyle[0];

        [SerializeField, Tooltip("The amount of smoothing passes to take"), Header("Generation")]
        private int smoothPasses = 5;

        [SerializeField, Tooltip("The size of the edge around the map")]
        private int edgeSize = 1;

        /// <summary>
        /// x and y are the lower and upper bounds of the random height added along the edge.
        /// </summary>
        [SerializeField, Tooltip("The heights to select between for the map edges")]
        private Vector2 edgeHeight;

        /// <summary>
        /// This source texture is only read; generation copies it into editedHeightMap, which the
        /// height setters change.
        /// </summary>
        [SerializeField, Tooltip("Heightmap to use for the map design")]
        private Texture2D heightMap;
        [SerializeField, HideInInspector]
        private Texture2D editedHeightMap;

        public TileStyle[] Styles { get { return tileStyles; } }

        public override Quaternion GetRotation(int x, int y)
        {
            // Reads the rotation of the prefab for the cell's style, so the map must be generated
            // and the coordinates must be on the grid.
            return tileStyles[map[GetIndex(x, y)].id].prefab.transform.rotation;
        }

        public float GetHeightAtCoordinates(int x, int y, float width, float height)
        {
            if (editedHeightMap == null)
                return 0;

            // Scales cell coordinates to pixels, e.g. a 512-pixel texture over 100 cells gives
            // 5.12, so cell 50 reads pixel 256; the grayscale, from 0 to 1, times maxHeight gives
            // the height.
            float xMultiplier = editedHeightMap.width / width;
            float yMultiplier = editedHeightMap.height / height;

            return (editedHeightMap.GetPixel((int)(x * xMultiplier), (int)(y * yMultiplier)).grayscale) * maxHeight;
        }

        public float GetHeightAtCoordinates(int x, int y)
        {
            return GetHeightAtCoordinates(x, y, Width, Length);
        }

        public void SetHeightAtCoordinates(int x, int y, float height)
        {
            if (editedHeightMap == null)
                return;

            // Pixel (x, y) is written as given, without the texture scaling the getter applies; a
            // height of 25 with maxHeight 100 stores grayscale 0.25.
            float grayscale = height / maxHeight;
            editedHeightMap.SetPixel(x, y, new Color(grayscale, grayscale, grayscale));
        }

        public void SetHeightAtIndex(int index, float height)
        {
            Int2 coordinates = GetCoordinates(index);

            SetHeightAtCoordinates(coordinates.x, coordinates.y, height);
        }

        public void SetStyle(int index, byte style)
        {
            // There is no bounds check; style must be a valid index into tileStyles for
            // GetRotation to find a style.
            map[index].id = style;
        }

        public void SetStyle(int x, int y, byte style)
        {
            map[GetIndex(x, y)].id = style;
        }

        public override void Clear()
        {
            colliderTiles = null;
            map = null;
        }

        public override void GenerateRandomMap()
        {
            TileStyle[] mapTiles = new TileStyle[Count];
            map = new MapBit[Count];
            // Reseeding makes the style picks and variants repeat for the same seed and settings.
            psuedoRandom = new System.Random(seed);

            // The order matters: smoothing sees the raw picks, region removal sees the smoothed
            // result, and variants are drawn only after all the style picks.
            CreateMap(mapTiles);
            for (int i = 0; i < smoothPasses; i++)
                SmoothMap(mapTiles);
            RemoveIsolatedRegions(mapTiles);

            for (int i = 0; i < Count; i++)
                AddMapPiece((byte)System.Array.IndexOf(tileStyles, mapTiles[i]), GetCoordinates(i));

            if (heightMap)
            {
                editedHeightMap = new Texture2D(heightMap.width, heightMap.height);
                for (int x = 0; x < heightMap.width; x++)
                    for (int y = 0; y < heightMap.height; y++)
                        editedHeightMap.SetPixel(x, y, heightMap.GetPixel(x, y));
                SetEdgeHeights();
            }

            // Runs after the heights are set, so the vertex positions include them.
            BuildQuadTiles();
        }

        /// <summary>
        /// Builds a flat quad at each cell's position, used for both rendering and collision
        /// </summary>
        private void BuildQuadTiles()
        {
            float half = cellSize / 2;
            buildTiles = new BuildTile[Count];
            // Each cell has four vertices at slots i * 4 to i * 4 + 3, e.g. cell 3 uses 12 to 15,
            // which matches the index MapMesh looks vertices up by.
            buildVertices = new BuildVertex[Count * 4];

            for (int i = 0; i < Count; i++)
            {
                Int2 coordinates = GetCoordinates(i);
                Vector3 position = GetPosition(coordinates.x, coordinates.y);
                BuildTile tile = buildTiles[i] = new BuildTile();

                // The corners sit half a cell from the centre, with uv (0,0) at the bottom-left
                // and (1,1) at the top-right.
                tile.vertices.Add(tile.topLeft = new BuildVertex(i * 4, position + new Vector3(-half, 0, half), new Vector2(0, 1)));
                tile.vertices.Add(tile.topRight = new BuildVertex(i * 4 + 1, position + new Vector3(half, 0, half), new Vector2(1, 1)));
                tile.vertices.Add(tile.bottomRight = new BuildVertex(i * 4 + 2, position + new Vector3(half, 0, -half), new Vector2(1, 0)));
                tile.vertices.Add(tile.bottomLeft = new BuildVertex(i * 4 + 3, position + new Vector3(-half, 0, -half), new Vector2(0, 0)));
                tile.vertices.CopyTo(buildVertices, i * 4);
                tile.AddQuad();
            }

            colliderTiles = buildTiles;
            colliderVertices = buildVertices;
        }

        private void CreateMap(TileStyle[] mapTiles)
        {
            int[] styleOds = GetStyleOds();

            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Length; y++)
                {
                    int index = GetIndex(x, y);
                    byte styleIndex = 0;
                    // Edge cells keep style 0 and take no random draw, so only inner cells consume
                    // psuedoRandom here.
                    if (!IsEdgeTile(x, y))
                         styleIndex = (byte)styleOds[psuedoRandom.Next(0, styleOds.Length)];

                    mapTiles[index] = tileStyles[styleIndex];
                }
        }

        private int[] GetStyleOds()
        {
            // Repeats each style index rarity times, e.g. rarities 50 and 10 give 60 entries, so
            // five in six picks land on style 0; there must be at least one style.
            List<int> styleOds = new List<int>();

            for (int i = 0; i < tileStyles.Length; i++)
                for (int j = 0; j < tileStyles[i].rarity; j++)
                    styleOds.Add(i);

            return styleOds.ToArray();
        }

        private Quaternion GetRotationAtPosition(int x, int y)
        {
            return Quaternion.identity;
        }

        private void SmoothMap(TileStyle[] mapStyles)
        {
            // Changes apply in place during the pass, so later cells see neighbours that were
            // already smoothed in this pass.
            for (int i = 0; i < mapStyles.Length; i++)
            {
                Int2 coordinates = GetCoordinates(i);
                TileStyle style = mapStyles[i];
                TileStyle[] surroundingTiles = GetSurroundingTiles(mapStyles, coordinates.x, coordinates.y);

                // With smooth 4, a cell that has only three matching neighbours becomes the most
                // common neighbouring style. Side and corner cells have five or three neighbours,
                // so they fall below the threshold more easily.
                if (GetStyleCount(surroundingTiles, style) < style.smooth)
                    mapStyles[i] = GetPredominantStyle(surroundingTiles);
            }
        }

        private TileStyle[] GetSurroundingTiles(TileStyle[] mapStyles, int x, int y)
        {
            // Collects up to eight on-grid neighbours; Stack.ToArray returns them in reverse push
            // order, which decides ties in GetPredominantStyle.
            Stack<TileStyle> surroundingTiles = new Stack<TileStyle>();

            for (int neighbourX = x - 1; neighbourX <= x + 1; neighbourX++)
                for (int neighbourY = y - 1; neighbourY <= y + 1; neighbourY++)
                    if (IsOnMapAndNotSameTile(x, y, neighbourX, neighbourY))
                    {
                        int index = GetIndex(neighbourX, neighbourY);

                        if (index != -1)
                            surroundingTiles.Push(mapStyles[index]);
                    }

            return surroundingTiles.ToArray();
        }

        private int[] GetSurroundingTileIndexes(int x, int y)
        {
            Stack<int> surroundingTiles = new Stack<int>();
            for (int neighbourX = x - 1; neighbourX <= x + 1; neighbourX++)
                for (int neighbourY = y - 1; neighbourY <= y + 1; neighbourY++)
                    if (IsOnMapAndNotSameTile(x, y, neighbourX, neighbourY))
                        surroundingTiles.Push(GetIndex(neighbourX, neighbourY));

            return surroundingTiles.ToArray();
        }

        private void RemoveIsolatedRegions(TileStyle[] mapTiles)
        {
            // Regions are computed once, so styles replaced in earlier iterations show up when
            // later borders are read.
            int[][] regions = GetRegions(mapTiles);

            for (int i = 0; i < regions.Length; i++)
            {
                // The first element is the region's lowest cell index, and it still holds the
                // region's style because regions do not overlap.
                TileStyle regionTile = mapTiles[regions[i][0]];

                if (regions[i].Length < regionTile.minRegionSize)
                {
                    int[] regionBorder = GetRegionBorder(regionTile, regions[i]);
                    TileStyle surroundingTile = null;
                    if (regionBorder.Length > 0)
                        surroundingTile = GetPredominantStyle(regionBorder.Select(index => mapTiles[index]).ToArray());
                    else
                        surroundingTile = mapTiles[regions[(i + 1) % regions.Length][0]];

                        for (int j = 0; j < regions[i].Length; j++)
                        mapTiles[regions[i][j]] = surroundingTile;
                }
            }
        }

        private int[] GetRegionTiles(TileStyle[] mapTiles, int x, int y, bool[] flags, List<int> regionIndexes = null)
        {
            if (regionIndexes == null)
                regionIndexes = new List<int>();

            // Depth-first flood fill over the eight neighbours that share the same style; cells
            // are flagged before recursing so none is visited twice, and all the calls share one
            // index list.
            int regionIndex = GetIndex(x, y);
            int[] surroundingTiles = GetSurroundingTileIndexes(x, y);
            TileStyle style = mapTiles[regionIndex];
            flags[GetIndex(x, y)] = true;

            regionIndexes.Add(regionIndex);

            for (int i = 0; i < surroundingTiles.Length; i++)
                if (!flags[surroundingTiles[i]] && mapTiles[surroundingTiles[i]] == style)
                {
                    Int2 coordinates = GetCoordinates(surroundingTiles[i]);

                    GetRegionTiles(mapTiles, coordinates.x, coordinates.y, flags, regionIndexes);
                }

            return regionIndexes.ToArray();
        }

        private int[][] GetRegions(TileStyle[] mapTiles)
        {
            // Each cell ends up in exactly one region, each started from the lowest unvisited
            // index.
            bool[] flags = new bool[Count];
            List<int[]> regions = new List<int[]>();

            for (int i = 0; i < Count; i++)
                if (!flags[i])
                {
                    Int2 coordinates = GetCoordinates(i);
                    int[] regionIndexes = GetRegionTiles(mapTiles, coordinates.x, coordinates.y, flags);
                    regions.Add(regionIndexes);
                }

            return regions.ToArray();
        }

        private int[] GetRegionBorder(TileStyle regionTile, int[] region)
        {
            Stack<int> borderTiles = new Stack<int>();

            for (int i = 0; i < region.Length; i++)
            {
                Int2 coordinates = GetCoordinates(region[i]);
                int[] surroundingTiles = GetSurroundingTileIndexes(coordinates.x, coordinates.y);

                for (int j = 0; j < surroundingTiles.Length; j++)
                {
                    if (!region.Contains(surroundingTiles[j]) && !borderTiles.Contains(surroundingTiles[j]))
                        borderTiles.Push(surroundingTiles[j]);
                }
            }

            return borderTiles.ToArray();
        }

        private int GetStyleCount(TileStyle[] styles, TileStyle style)
        {
            return styles.Count(item => item == style);
        }

        private TileStyle GetPredominantStyle(TileStyle[] styles)
        {
            // Ties go to the style seen first in the array, since GroupBy keeps first-seen order
            // and OrderByDescending is stable; an empty array throws from First.
            return styles
                .GroupBy(style => style)
                .OrderByDescending(style => style.Count())
                .First().Key;
        }

        private bool IsOnMapAndNotSameTile(int x, int y, int neighbourX, int neighbourY)
        {
            return (x != neighbourX || y != neighbourY) && GetIndex(neighbourX, neighbourY) != -1;
        }

        private void SetEdgeHeights()
        {
            // Each edge row takes the height of the row one step inward plus a random offset in
            // edgeHeight's range. Rows go outermost first, so each reads the inner value before
            // that row changes. Columns run after the rows and overwrite the corners.
            for (int i = 0; i < edgeSize; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    // Uses UnityEngine.Random rather than the seeded psuedoRandom, so these
                    // offsets do not follow seed.
                    SetHeightAtCoordinates(j, i, GetHeightAtCoordinates(j, 1 + i) + Random.Range(edgeHeight.x, edgeHeight.y));
                    SetHeightAtCoordinates(j, Length - 1 - i, GetHeightAtCoordinates(j, Length - 2 - i) + Random.Range(edgeHeight.x, edgeHeight.y));
                }
            }

            for (int i = 0; i < edgeSize; i++)
            {
                for (int j = 0; j < Length; j++)
                {
                    SetHeightAtCoordinates(i, j, GetHeightAtCoordinates(1 + i, j) + Random.Range(edgeHeight.x, edgeHeight.y));
                    SetHeightAtCoordinates(Width - 1 - i, j, GetHeightAtCoordinates(Width - 2 - i, j) + Random.Range(edgeHeight.x, edgeHeight.y));
                }
            }
        }

        private bool IsEdgeTile(int x, int y)
        {
            // With edgeSize 1 and width 100, columns 0 and 99 are edge; edgeSize 0 marks no cell
            // as edge.
            return (x < edgeSize || x >= Width - edgeSize || y < edgeSize || y >= Length - edgeSize);
        }
    }
}
