/*
 * Turns prebuilt per-cell geometry into vertex, uv and triangle lists for a chosen set of cells,
 * and builds them on a thread pool thread. The constructor wraps every BuildVertex in one
 * DynamicVertex, and every BuildTile in a DynamicTile that points at those shared objects. As a
 * result, a vertex used by several tiles is emitted once per build. Generate queues GenerateTiles,
 * which under a lock rebuilds the lists, increments Version and hands onMeshUpdated to the
 * Dispatcher. Readers compare Version to detect new data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

namespace Zenrovan.Generation.MapBuilding
{
    [Serializable]
    public class MapMesh
    {
        public DynamicTile[] tiles;
        public List<Vector3> vertices;
        public List<Vector2> uvs;
        public List<int> triangles;

        public List<DynamicVertex> displayedVertices;

        public int Version { get; private set; }

        private readonly object threadLock = new object();

        public event StateChanged onMeshUpdated;

        public MapMesh(BuildTile[] tiles, BuildVertex[] vertices, int size)
        {
            Initialize(tiles, vertices, size);
        }

        public void Generate(List<int> indexes)
        {
            // The lambda captures the caller's list itself, so the indexes are read later on the
            // worker thread.
            ThreadPool.QueueUserWorkItem(state =>
            {
                GenerateTiles(indexes);
            });
        }

        private void Initialize(BuildTile[] tiles, BuildVertex[] vertices, int size)
        {
            lock (threadLock)
            {
                this.vertices = new List<Vector3>(size * 12);
                displayedVertices = new List<DynamicVertex>(size * 12);
                uvs = new List<Vector2>(size * 12);
                triangles = new List<int>(size * 18);

                // The array position must equal each BuildVertex.index, because DynamicTile looks
                // vertices up by that index.
                DynamicVertex[] dynamicVertices = vertices
                    .Select(item => new DynamicVertex(item.index, item.position, item.uv))
                    .ToArray();
                // Tiles keep their input order, so tiles[i] must be the geometry of map cell i for
                // the indexes passed to Generate to match.
                this.tiles = tiles.Select(item => new DynamicTile(this, item, dynamicVertices)).ToArray();
            }
        }

        private void GenerateTiles(List<int> indexes)
        {
            // A foreground thread keeps the process alive until this build finishes.
            Thread.CurrentThread.IsBackground = false;

            lock (threadLock)
            {
                vertices.Clear();
                triangles.Clear();
                uvs.Clear();

                // The showing flags live on vertex objects that are shared across builds, so
                // without this reset, vertices shown last time would be skipped and triangles
                // would point at stale slots.
                for (int i = 0; i < displayedVertices.Count; i++)
                    displayedVertices[i].showing = false;
                displayedVertices.Clear();

                for (int i = 0; i < indexes.Count; i++)
                    tiles[indexes[i]].AddTile(this);

                Version++;

                if (onMeshUpdated != null)
                    Dispatcher.Instance.InvokeAsync(() => { onMeshUpdated(); });
            }
        }
    }

    [Serializable]
    public class DynamicTile
    {
        public DynamicVertex[] dynamicVerts;
        public DynamicVertex[] dynamicTriangles;

        public DynamicTile(MapMesh map, BuildTile tile, DynamicVertex[] dynamicVertices)
        {
            // The vertices are the tile's vertex list, or its four corners when that list is
            // empty.
            dynamicVerts = new DynamicVertex[tile.Vertices.Length];

            for (int i = 0; i < dynamicVerts.Length; i++)
                dynamicVerts[i] = dynamicVertices[tile.Vertices[i].index];

            dynamicTriangles = new DynamicVertex[tile.triangles.Count];

            // Maps each triangle corner to its shared DynamicVertex, so the indexes can be
            // rewritten on every build.
            for (int i = 0; i < dynamicTriangles.Length; i++)
                dynamicTriangles[i] = dynamicVertices[tile.triangles[i]];
        }

        public void AddTile(MapMesh map)
        {
            for (int i = 0; i < dynamicVerts.Length; i++)
                if (!dynamicVerts[i].showing)
                {
                    dynamicVerts[i].showing = true;
                    // A vertex gets the next free slot the first time any tile shows it in a
                    // build, e.g. the first quad takes 0 to 3, and a second tile that shares two
                    // of its corners adds only two new slots, 4 and 5.
                    dynamicVerts[i].dynamicIndex = map.vertices.Count;

                    map.vertices.Add(dynamicVerts[i].position);
                    map.uvs.Add(dynamicVerts[i].uv);
                    map.displayedVertices.Add(dynamicVerts[i]);
                }

            for (int i = 0; i < dynamicTriangles.Length; i++)
                map.triangles.Add(dynamicTriangles[i].dynamicIndex);
        }

        public void Reset()
        {
            for (int i = 0; i < dynamicVerts.Length; i++)
                dynamicVerts[i].dynamicIndex = 0;
        }
    }

    [Serializable]
    public class BuildTile
    {
        public BuildVertex topLeft;
        public BuildVertex topRight;
        public BuildVertex bottomRight;
        public BuildVertex bottomLeft;

        public List<int> triangles = new List<int>();
        public List<BuildVertex> vertices = new List<BuildVertex>();

        public BuildVertex[] Vertices
        {
            // Falls back to the four named corners when the vertex list was never filled, in the
            // order topLeft, topRight, bottomRight, bottomLeft.
            get { return vertices.Count == 0 ? new[] { topLeft, topRight, bottomRight, bottomLeft } : vertices.ToArray(); }
        }

        public void AddTriangle(int a, int b, int c)
        {
            triangles.Add(a);
            triangles.Add(b);
            triangles.Add(c);
        }

        public void AddQuad()
        {
            // Uses the last four vertices added, forming triangles (0, 1, 2) and (0, 2, 3) of that
            // four. With the corner order topLeft, topRight, bottomRight, bottomLeft this winds
            // clockwise seen from above. There must be at least four vertices.
            triangles.Add(vertices[vertices.Count - 4].index);
            triangles.Add(vertices[vertices.Count - 3].index);
            triangles.Add(vertices[vertices.Count - 2].index);
            triangles.Add(vertices[vertices.Count - 4].index);
            triangles.Add(vertices[vertices.Count - 2].index);
            triangles.Add(vertices[vertices.Count - 1].index);
        }
    }

    [Serializable]
    public class DynamicVertex : BuildVertex
    {
        /// <summary>
        /// Per-build state that MapMesh resets before each rebuild: whether the vertex has already
        /// been emitted, and its slot in the output list.
        /// </summary>
        public bool showing;

        public int dynamicIndex;

        public DynamicVertex(int index, Vector3 position, Vector2 uv) : base(index, position, uv) { }

        private void OnVertexRemoved(int dynamicIndex)
        {
            if (this.dynamicIndex > dynamicIndex)
                this.dynamicIndex--;
        }
    }

    [Serializable]
    public class BuildVertex
    {
        public int index;

        public Vector3 position;

        public Vector2 uv;

        public BuildVertex(int index, Vector3 position, Vector2 uv)
        {
            this.index = index;
            this.position = position;
            this.uv = uv;
        }
    }
}
