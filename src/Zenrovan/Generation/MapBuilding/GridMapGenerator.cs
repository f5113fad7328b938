/*
 * Keeps a render mesh and a collider mesh that show only the cells around a target, and rebuilds
 * them when the target moves into another cell. Refresh must run before any update: it creates two
 * MapMesh instances from the map's build and collider geometry, the cell list and the Unity
 * meshes. IntervalUpdate calls UpdateMap, which turns the target position into cell coordinates,
 * widens them into inclusive bounds, gathers the on-grid indexes and passes them to both MapMesh
 * objects. Those build on worker threads and call back UpdateMesh and UpdateCollider. These copy
 * the lists into the Unity meshes once the version has moved on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    [ExecuteInEditMode,
        RequireComponent(typeof(MeshRenderer)),
        RequireComponent(typeof(MeshFilter)),
        RequireComponent(typeof(MeshCollider))]
    public class GridMapGenerator : FastBehaviour
    {
        [SerializeField, Tooltip("The map that we are going to generate")]
        private GridMap map;

        [SerializeField, Tooltip("The target from which we are generating the map")]
        private Transform target;

        [SerializeField, Tooltip("Size of the map to generate at once")]
        private Int2 generationSize;

        private Int2 currentCoordinates = new Int2();

        private Int2 minBounds;
        private Int2 maxBounds;

        private MapMesh mapCollider;
        private MapMesh mapMesh;

        private Mesh colliderMesh;
        private Mesh renderMesh;

        private MeshCollider meshCollider;
        private MeshFilter meshFilter;

        private List<int> displayedCells;

        private int mapVersion;
        private int colliderVersion;

        public GridMap Map
        {
            get { return map; }
        }

        public Int2 GenerationSize
        {
            get { return generationSize; }
        }

        /// <summary>
        /// Rounds each axis to an odd count that matches the inclusive range in SetBounds, e.g.
        /// generationSize (10, 7) gives 11 * 7 = 77 cells.
        /// </summary>
        public int Size { get { return (generationSize.x / 2 * 2 + 1) * ((generationSize.y / 2 * 2 + 1)); } }

        private Vector3 TargetPosition
        {
            // A null target or this object's own transform means the generator's own position;
            // otherwise it uses the target's position minus this object's, ignoring rotation and
            // scale.
            get { return target == transform || target == null ? transform.position : target.position - transform.position; }
        }

        /// <summary>
        /// Refresh runs at start only in play mode; in edit mode it waits for the map's update
        /// event.
        /// </summary>
        void Start()
        {
            if (map)
                map.onMapUpdated += Refresh;

            if (Application.isPlaying)
                Refresh();
        }

        protected override void IntervalUpdate()
        {
            UpdateMap();
        }

        private void OnDestroy()
        {
            if (map)
                map.onMapUpdated -= Refresh;
        }

        public void UpdateMap()
        {
            if (Map != null)
            {
                Int2 coordinates = map.GetCoordinates(TargetPosition);

                // Rebuilds only when the target changes cell, and keeps the previous mesh while
                // the target is off the grid.
                if (currentCoordinates != coordinates && map.GetIndex(coordinates.x, coordinates.y) != -1)
                {
                    currentCoordinates = coordinates;
                    SetBounds();
                    GenerateMap();
                }
            }
        }

        void SetBounds()
        {
            // Half-sizes round down, so a generationSize of 7 spans 3 cells on each side plus the
            // centre.
            minBounds.x = currentCoordinates.x - generationSize.x / 2;
            maxBounds.x = currentCoordinates.x + generationSize.x / 2;
            minBounds.y = currentCoordinates.y - generationSize.y / 2;
            maxBounds.y = currentCoordinates.y + generationSize.y / 2;
        }

        void GenerateMap()
        {
            int index = 0;
            // The bounds may reach past the grid edge; GetIndex filters those cells out below.
            displayedCells.Clear();

            for (int x = minBounds.x; x <= maxBounds.x; x++)
            {
                for (int y = minBounds.y; y <= maxBounds.y; y++)
                {
                    index = map.GetIndex(x, y);
                    if (index != -1)
                        displayedCells.Add(index);
                }
            }

            mapCollider.Generate(displayedCells);
            mapMesh.Generate(displayedCells);
        }

        void UpdateMesh()
        {
            // The version check skips callbacks for builds that have already been copied; Refresh
            // resets mapVersion to 0 so the first build always passes.
            if (mapVersion < mapMesh.Version)
            {
                mapVersion = mapMesh.Version;
                // Clearing first lets the new vertex list be shorter than the old triangles
                // without Unity rejecting the triangle indexes.
                renderMesh.Clear();

                renderMesh.SetVertices(mapMesh.vertices);
                renderMesh.SetTriangles(mapMesh.triangles, 0);
                renderMesh.SetUVs(0, mapMesh.uvs);
                renderMesh.RecalculateBounds();
                renderMesh.RecalculateNormals();
                meshFilter.sharedMesh = renderMesh;
            }
        }

        void UpdateCollider()
        {
            if (colliderVersion < mapCollider.Version)
            {
                colliderVersion = mapCollider.Version;
                colliderMesh.Clear();

                colliderMesh.SetVertices(mapCollider.vertices);
                colliderMesh.SetTriangles(mapCollider.triangles, 0);
                colliderMesh.RecalculateBounds();
                colliderMesh.RecalculateNormals();
                // Reassigning sharedMesh after the data changes lets the collider pick up the new
                // geometry.
                meshCollider.sharedMesh = colliderMesh;
            }
        }

        public void Refresh()
        {
            // Needs map to be assigned and already built, because its build and collider arrays
            // are read here; the new MapMesh objects replace any earlier ones.
            displayedCells = new List<int>(Size);

            if (!meshCollider)
                meshCollider = GetComponent<MeshCollider>();
            if (!meshFilter)
                meshFilter = GetComponent<MeshFilter>();

            mapCollider = new MapMesh(map.ColliderTiles, map.ColliderVertices, Size);
            mapCollider.onMeshUpdated += UpdateCollider;
            colliderMesh = new Mesh();
            colliderVersion = 0;

            mapMesh = new MapMesh(map.BuildTiles, map.BuildVertices, Size);
            mapMesh.onMeshUpdated += UpdateMesh;
            renderMesh = new Mesh();
            mapVersion = 0;

            // Resetting the tracked cell makes the next UpdateMap rebuild, unless the target sits
            // exactly on the reset coordinates.
            currentCoordinates = new Int2();
        }
    }
}
