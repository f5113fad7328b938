/*
 * Holds a rectangular grid of cells and converts between world positions, cell coordinates, flat
 * indexes and segment indexes, with the grid centred on the world origin. Cells live in the
 * row-major map array at index y * Width + x. Subclasses fill the map and the serialized build and
 * collider geometry in GenerateRandomMap, and Build runs Clear before it. MapUpdated raises
 * onMapUpdated, which GridMapGenerator listens to so it can rebuild its meshes. Heights for
 * positions come from the height map object, resolved lazily through the HeightMap property.
 */
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    public abstract class GridMap : RandomGenerator
    {
        [SerializeField, Tooltip("The size of the map"), Header("Dimensions")]
        protected Int2 size = new Int2(100, 100);

        [SerializeField, Tooltip("The max height of the map")]
        protected float maxHeight = 100;

        [SerializeField, Tooltip("The size of each tile used in the map")]
        protected float cellSize = 1;

        [SerializeField, Tooltip("The amount of cells that fit into a segment")
            , Range(5, 100)]
        protected int segmentSize = 5;

        [SerializeField, Tooltip("The height map to use"), Header("Map")]
        private Object heightMapObject;

        /// <summary>
        /// Every generated cell in row-major order, serialized but hidden so the generated data
        /// stays with the object.
        /// </summary>
        [SerializeField, HideInInspector]
        protected MapBit[] map;

        [SerializeField, HideInInspector]
        protected BuildTile[] colliderTiles;

        [SerializeField, HideInInspector]
        protected BuildVertex[] colliderVertices;

        [SerializeField, HideInInspector]
        protected BuildTile[] buildTiles;

        [SerializeField, HideInInspector]
        protected BuildVertex[] buildVertices;

        protected static readonly Vector3 Z_FIGHT_FIX = new Vector3(-0.01f, 0f, -0.01f);

        private IHeightMap heightMap;
        /// <summary>
        /// Resolves heightMapObject through Validate the first time the result is non-null and
        /// caches it; a null result is tried again on the next access.
        /// </summary>
        private IHeightMap HeightMap
        {
            get
            {
                if (heightMap == null)
                    heightMap = heightMapObject.Validate<IHeightMap>(ref heightMapObject);
                return heightMap;
            }
        }

        public int Count { get { return size.x * size.y; } }

        public int Width { get { return size.x; } }

        public int Length { get { return size.y; } }

        public int SegmentSize { get { return segmentSize; } }

        public int SegmentTileCount { get { return segmentSize * segmentSize; } }

        public int SegmentCount
        {
            // Counts whole segments only, e.g. a 100 by 100 map with segmentSize 5 gives 10000 /
            // 25 = 400.
            get { return Count / (segmentSize * segmentSize); }
        }

        public MapBit[] Map
        {
            get { return map; }
        }

        public float CellSize
        {
            get { return cellSize; }
        }

        public BuildTile[] ColliderTiles
        {
            get { return colliderTiles; }
        }

        public BuildVertex[] ColliderVertices
        {
            get { return colliderVertices; }
        }

        public BuildTile[] BuildTiles
        {
            get { return buildTiles; }
        }

        public BuildVertex[] BuildVertices
        {
            get { return buildVertices; }
        }

        /// <summary>
        /// Half the width, rounded down; subtracting it centres the columns on the origin, so with
        /// width 100 column 50 sits at x = 0.
        /// </summary>
        protected int xOffset
        {
            get
            {
                return size.x / 2;
            }
        }

        protected int yOffset
        {
            get
            {
                return size.y / 2;
            }
        }

        public event StateChanged onMapUpdated;
        public void MapUpdated()
        {
            if (onMapUpdated != null)
                onMapUpdated();
        }

        public Int2 GetCoordinates(Vector3 position)
        {
            // Inverse of GetPosition on x and z; the int cast truncates toward zero, so with
            // cellSize 1 and width 100 both x = -0.5 and x = 0.5 land in column 50.
            return new Int2((int)(position.x / cellSize) + xOffset, (int)(position.z / cellSize) + yOffset);
        }

        public Int2 GetSegmentCoordinates(Vector3 position)
        {
            return new Int2((int)(position.x / cellSize / segmentSize + xOffset / segmentSize),
                (int)(position.z / cellSize / segmentSize + yOffset / segmentSize));
        }

        public Int2 GetCoordinates(int index)
        {
            return new Int2(index % size.x, index / size.x);
        }

        public Int2 GetSegmentCoordinates(int index)
        {
            return new Int2(index % (size.x / segmentSize), index / (size.x / segmentSize));
        }

        public int GetIndex(int x, int y)
        {
            // Returns -1 for any coordinate off the grid, so callers can test the result before
            // indexing map.
            return x < size.x && y < size.y && x >= 0 && y >= 0 ? y * size.x + x : -1;
        }

        public int GetSegmentIndex(int x, int y)
        {
            // Segments per row is size.x / segmentSize, e.g. 20 for width 100 and segment 5;
            // off-grid segment coordinates give -1.
            return x < size.x / segmentSize && y < size.y / segmentSize && x >= 0 && y >= 0
                ? y * (size.x / segmentSize) + x
                : -1;
        }

        public Vector3 GetPosition(int x, int y)
        {
            // Column 0 of a width-100 map with cellSize 2 lands at x = -100; the height is read
            // from the height map in cell units.
            return new Vector3((x - xOffset) * cellSize, HeightMap.GetHeightAtCoordinates(x, y, Width, Length), (y - yOffset) * cellSize);
        }

        public virtual Quaternion GetRotation(int x, int y)
        {
            return Quaternion.identity;
        }

        /// <summary>
        /// The offset grows with the cell coordinate, e.g. cell (10, 3) gives (-0.1, 0, -0.03).
        /// </summary>
        public Vector3 GetZFightFix(int x, int y)
        {
            return new Vector3(Z_FIGHT_FIX.x * x, 0, Z_FIGHT_FIX.z * y);
        }

        public void SetCellID(int index, byte id)
        {
            map[index].id = id;
        }

        public void Build()
        {
            Clear();
            GenerateRandomMap();
        }

        public void Save()
        {

        }

        public abstract void GenerateRandomMap();

        public abstract void Clear();

        protected void AddMapPiece(byte tileID, Int2 coordinates)
        {
            // The variant is a draw in 0..65534 from psuedoRandom, so it follows the same seeded
            // sequence as the rest of generation; the coordinates must be on the grid, because
            // GetIndex returns -1 otherwise and the array write throws.
            MapBit piece = new MapBit(tileID, (ushort)psuedoRandom.Next(ushort.MaxValue));
            map[GetIndex(coordinates.x, coordinates.y)] = piece;
        }

        protected void AddEmptyMapPiece(Int2 coordinates)
        {
            // A default MapBit has notEmpty false, which marks the cell as empty.
            map[GetIndex(coordinates.x, coordinates.y)] = new MapBit();
        }
    }
}
