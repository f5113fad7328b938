/*
 * Builds one renderable, collidable mesh out of child mesh pieces and breaks it apart under force.
 * BakeChunks wraps each child filter in a chunk. MergeChunks appends each chunk's container-space
 * geometry to shared vertex, triangle, normal and UV lists and records the chunk's offsets.
 * UpdateMesh pushes those lists into a dynamic mesh used by both the filter and the collider.
 * ApplyForce tests chunk connections; once one chunk fails, every chunk becomes a pooled object or
 * a particle, and the emptied container destroys itself. Removing single chunks cuts their ranges
 * from the lists, notifies the remaining chunks through onChunkRemoved, and defers the rebuild to
 * Update through a version counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using UnityEngine;
using Zenrovan.FauxPhysics;
using Zenrovan.Serialization;
using Zenrovan.Particles;

namespace Zenrovan.Generation.Demolition
{
    /// <summary>
    /// ExecuteInEditMode lets Update and OnEnable rebuild the mesh in the editor too, which is why
    /// play-only work is guarded by Application.isPlaying.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshCollider))]
    [ExecuteInEditMode]
    public class FractureMesh : MonoBehaviour, IForceReceiver
    {
        [Header("General")]

        [Tooltip("If we should debug this object")]
        [SerializeField]
        private bool debug;

        [Tooltip("The health object that can affect how strong the structure is")]
        [SerializeField]
        private UnityEngine.Object healthObject;

        [Tooltip("How much we should alter the positions of vertices in the mesh to try avoid precision errors")]
        [SerializeField, Range(0, 0.1f)]
        private float vertexPrecision = 0.01f;

        [Tooltip("The distance that chunks must be from each other to form a connection")]
        [SerializeField, Range(0.1f, 10)]
        private float connectionThreshold = 0.1f;

        [Tooltip("The strength of the connections between chunks")]
        [SerializeField, Range(0, 1000)]
        private float connectionStregnth = 100;

        [Header("Chunk Generation")]

        [Tooltip("If we should remove chunks after the mesh merge")]
        [SerializeField]
        private bool removeChunks;

        [Header("Rendering")]

        [Tooltip("The rendering mode to use for the chunks")]
        [SerializeField]
        private MeshChunk.RenderMode renderMode;

        [Tooltip("If we should use global or local particle system")]
        [DisplayIf("renderMode", MeshChunk.RenderMode.PARTICLE)]
        [SerializeField]
        private bool useGlobalParticleSystem;

        [SerializeField, DisplayIf("useGlobalParticleSystem", true)]
        [Tooltip("If we should use global or local particle system")]
        private Key particleRendererKey;

        [Tooltip("The particle renderer to use")]
        [DisplayIf("useGlobalParticleSystem", false)]
        [SerializeField]
        private ParticlesMeshRenderer particleRenderer;

        [DisplayIf("renderMode", MeshChunk.RenderMode.GAME_OBJECT)]
        [SerializeField]
        [Tooltip("The chunk object used for pooling")]
        private Poolable chunkPoolable;

        [Header("Physics")]

        [Tooltip("The force to apply when seperating random chunks")]
        [SerializeField]
        private float defaultSeperationForce = 10;

        [SerializeField]
        [DisplayIf("renderMode", MeshChunk.RenderMode.GAME_OBJECT)]
        [Tooltip("All of the rigidbody infomration for this object")]
        private RigidbodyData rigidbodyData;

        /// <summary>
        /// Component references are cached here and filled on first access by the properties below.
        /// </summary>
        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        private MeshCollider meshCollider;
        private Material sharedMaterial;

        /// <summary>
        /// Serialized so that baked chunks, their offsets and their connections survive without
        /// re-baking. List order matches the order of their geometry in the combined lists, and it
        /// is the index used by connections and onChunkRemoved.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<MeshChunk> chunks = new List<MeshChunk>();

        /// <summary>
        /// Raised once per removed chunk with the chunk and its index in chunks before it is taken
        /// out, so listeners can shift indexes above it.
        /// </summary>
        public Action<MeshChunk, int> onChunkRemoved;
        /// <summary>
        /// Raised with the number of chunks the mesh held just before a full fracture clears them.
        /// </summary>
        public Action<int> onFracture;
        private Mesh mesh;
        /// <summary>
        /// RemoveChunks raises latestVersion and Update rebuilds when currentVersion lags behind,
        /// so several removals in one frame cost a single rebuild.
        /// </summary>
        private int latestVersion = 0;
        private int currentVersion = 0;

        [SerializeField, HideInInspector]
        private List<Vector3> vertices = new List<Vector3>();
        // vertices of mesh (one list for faster modification)

        [HideInInspector, SerializeField]
        private List<int> triangles = new List<int>();
        // triangles of mesh (one list for faster modification)

        [HideInInspector, SerializeField]
        private List<Vector3> normals = new List<Vector3>();
        // normals of mesh (one list for faster modification)

        [SerializeField, HideInInspector]
        List<Vector2> uvs = new List<Vector2>();
        // uvs of mesh (one list for faster modification)

        private Pool chunkPool;

        /// <summary>
        /// Resolved from healthObject in OnValidate; while it is null, connection strength does not
        /// follow health.
        /// </summary>
        private IHealth health;

        /// <summary>
        /// Cached on first read and refreshed in OnEnable; chunk objects spawned from this mesh
        /// share it.
        /// </summary>
        public Material SharedMaterial
        {
            get
            {
                if (!sharedMaterial) sharedMaterial = MeshRenderer.sharedMaterial;
                return sharedMaterial;
            }
        }

        public RigidbodySerializer RbodyData => rigidbodyData.data;

        private MeshRenderer MeshRenderer
        {
            get
            {
                if (!meshRenderer) meshRenderer = GetComponent<MeshRenderer>();
                return meshRenderer;
            }
        }
        private MeshFilter MeshFilter
        {
            get
            {
                if (!meshFilter) meshFilter = GetComponent<MeshFilter>();
                return meshFilter;
            }
        }
        private MeshCollider MeshCollider
        {
            get
            {
                if (!meshCollider) meshCollider = GetComponent<MeshCollider>();
                return meshCollider;
            }
        }

        private void Start()
        {
            if (!Application.isPlaying) return;

            if (renderMode == MeshChunk.RenderMode.PARTICLE && useGlobalParticleSystem)
            {
                // With the global option, the renderer comes from the system registered under
                // particleRendererKey and replaces any serialized one.
                particleRenderer = GlobalParticleSystem.GetSystem(particleRendererKey).GetComponent<ParticlesMeshRenderer>();
                if (!particleRenderer) Debug.LogError("Could not find particle system for " + name);
            }

            if (renderMode == MeshChunk.RenderMode.GAME_OBJECT)
            {
                // Only game-object mode needs a pool; in particle mode chunkPool stays null.
                chunkPool = PoolManager.GetPool(chunkPoolable);
                if (!chunkPool) Debug.LogError("Could not find pool for " + name);
            }

            // OnValidate is an editor-only callback, so it is called here to resolve health in
            // builds as well; the health subscription below depends on it.
            OnValidate();

            // Masses are only spread over chunks when rigidbody data exists, because each is a
            // fraction of its total mass.
            if (rigidbodyData) RecalculateChunkPhysics();

            if (health != null) health.OnHealthChanged += RecalculateChunkConnections;
        }

        private void OnEnable()
        {
            if (Application.isPlaying)
            {
                // Delegate subscriptions are not serialized, so each chunk re-registers its
                // onChunkRemoved handler whenever the component is enabled in play mode.
                for (int i = 0; i < chunks.Count; i++)
                {
                    chunks[i].Initialize(this);
                }
            }

            sharedMaterial = MeshRenderer.sharedMaterial;

            // The Mesh object is created at runtime and not stored, so it is rebuilt here from the
            // serialized lists.
            if (chunks.Count > 0) UpdateMesh();
        }

        private void OnValidate()
        {
            // Converts healthObject to an IHealth through the Validate extension, which takes the
            // field by ref.
            health = healthObject.Validate<IHealth>(ref healthObject);
        }

        private void OnDestroy()
        {
            // Removes the same handler added in Start so the health object stops calling into a
            // destroyed component.
            if (health != null) health.OnHealthChanged -= RecalculateChunkConnections;

            if (Application.isPlaying)
            {
                for (int i = 0; i < chunks.Count; i++)
                {
                    chunks[i].OnDestroy(this);
                }
            }
        }

        private void Update()
        {
            // Applies at most one pending rebuild per frame, however many removals raised
            // latestVersion.
            if (currentVersion < latestVersion)
            {
                currentVersion = latestVersion;
                UpdateMesh();
            }

            if (!Application.isPlaying)
            {
                return;
            }
        }

        /// <summary>
        /// Makes a chunk of each child mesh filter and merges them into this mesh
        /// </summary>
        public void BakeChunks()
        {
            chunks.Clear();
            foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>(true))
            {
                // GetComponentsInChildren includes this object's own filter, which holds the
                // merged mesh and must not become a chunk.
                if (filter == MeshFilter) continue;
                // The chunk copies the child mesh's vertices and normals into this object's local
                // space and keeps the shared mesh for its bounds and UVs.
                MeshChunk chunk = new MeshChunk(this, filter, rigidbodyData, filter.sharedMesh.bounds);
                chunk.Initialize(this);
                chunks.Add(chunk);
            }

            // Every chunk is listed before merging because merging a chunk scans the whole list
            // for its connections.
            MergeChunks();
        }

		/// <summary>
		/// Rebuilds the combined lists from nothing, appending chunks in list order; pass false to
		/// defer pushing them to the mesh.
		/// </summary>
		public void MergeChunks(bool updateMesh = true)
        {
            vertices.Clear();
            triangles.Clear();
            normals.Clear();
            uvs.Clear();

            for (int i = 0; i < chunks.Count; i++)
            {
                MergeChunk(chunks[i]);
            }

            RoundVertices();

            if (updateMesh)
                UpdateMesh();
        }

        public void MergeChunk(MeshChunk chunk)
        {
            // Offsets are the list lengths before appending, so a chunk merged after one with 24
            // vertices gets vertexIndex 24 and its triangle indexes are shifted by 24.
            chunk.SetIndexes(vertices.Count, triangles.Count, normals.Count, uvs.Count);
            vertices.AddRange(chunk.containerVertices);
            triangles.AddRange(chunk.containerTriangles);
            normals.AddRange(chunk.containerNormals);
            // UVs come straight from the chunk's mesh, since texture coordinates need no space
            // conversion.
            uvs.AddRange(chunk.mesh.uv);
        }

        /// <summary>
        /// Snaps nearby vertices together so touching chunks share exact positions. Each vertex not
        /// yet moved pulls every other unmoved vertex closer than vertexPrecision onto itself and
        /// marks it as moved, so no vertex moves twice. With precision 0.01, vertices at (0,0,0)
        /// and (0.005,0,0) both end up at the origin. The scan is quadratic in vertex count, and a
        /// precision of 0 skips it.
        /// </summary>
        public void RoundVertices()
        {
            bool[] handled = new bool[vertices.Count];

            if (vertexPrecision != 0)
            {
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (!handled[i])
                    {
                        for (int j = 0; j < vertices.Count; j++)
                        {
                            if (j != i && !handled[j] && Vector3.Distance(vertices[i], vertices[j]) < vertexPrecision)
                            {
                                vertices[j] = vertices[i];
                                handled[j] = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan by chunk pivot in this object's local space. A chunk exactly at radius is
        /// excluded, and so is ourChunk when it is given.
        /// </summary>
        public List<MeshChunk> FindChunks(Vector3 localPosition, float radius, MeshChunk ourChunk = null)
        {
            List<MeshChunk> foundChunks = new List<MeshChunk>();

            for (int i = 0; i < chunks.Count; i++)
            {
                if (chunks[i] != ourChunk && Vector3.Distance(chunks[i].localPosition, localPosition) < radius)
                {
                    foundChunks.Add(chunks[i]);
                }
            }

            return foundChunks;
        }

        /// <summary>
        /// Copies the combined lists into a dynamic mesh shared by the filter and the collider.
        /// When no chunks remain, it clears the mesh and destroys this game object.
        /// </summary>
        public void UpdateMesh()
        {
            if (!mesh)
            {
                mesh = new Mesh();
                mesh.MarkDynamic();
            }

            if (chunks.Count != 0)
            {
                // Unity checks triangle indexes against the current vertex count when they are
                // set. If the new triangles reach past the old vertex count, the vertices go
                // first. Otherwise the triangles go first, so a shrinking vertex list never leaves
                // old triangles pointing past its end.
                if (triangles.Max() >= mesh.vertexCount)
                {
                    mesh.SetVertices(vertices);
                    mesh.SetTriangles(triangles, 0);
                }
                else
                {
                    mesh.SetTriangles(triangles, 0);
                    mesh.SetVertices(vertices);
                }

                mesh.SetNormals(normals);
                mesh.SetUVs(0, uvs);
            }
            else
            {
                mesh.Clear();
                Destroy(gameObject);
                return;
            }

            // The collider gets the same mesh so hits match the chunks still visible.
            MeshFilter.sharedMesh = mesh;
            MeshCollider.sharedMesh = mesh;
        }

        /// <summary>
        /// Needs at least one chunk. The impulse points from this object's pivot out through the
        /// chunk's pivot and is scaled by defaultSeperationForce.
        /// </summary>
        public void SeperateRandom()
        {
            MeshChunk chunk = chunks[UnityEngine.Random.Range(0, chunks.Count)];

            Seperate(chunk.Position, (chunk.Position - transform.position).normalized * defaultSeperationForce, chunk);
        }

        /// <summary>
        /// Spawns each chunk from chunkPool, which Start only sets in game-object mode. It pushes
        /// each rigidbody at the given world position, then cuts all the chunks from the merged
        /// geometry in one call, with the rebuild deferred to Update.
        /// </summary>
        private void Seperate(Vector3 position, Vector3 force, params MeshChunk[] seperateChunks)
        {
            for (int i = 0; i < seperateChunks.Length; i++)
            {
                // Spawn the chunk object
                ChunkInitializer initializer = seperateChunks[i].CreateChunkObject(chunkPool, true);

                // Apply force to it
                if (initializer.Rigidbody) initializer.Rigidbody.AddForceAtPosition(force, position, ForceMode.Impulse);
            }

            RemoveChunks(true, seperateChunks);
        }

        /// <summary>
        /// Turns every chunk into a pooled object pushed outward from this object's pivot, then
        /// empties the container.
        /// </summary>
        public void SeperateAllAsObjects()
        {
            for (int i = 0; i < chunks.Count; i++)
            {
                // Spawn the chunk object
                ChunkInitializer initializer = chunks[i].CreateChunkObject(chunkPool, true);

                // Apply force to it
                if (initializer.Rigidbody)
                {
                    // The direction runs from this object's pivot to the spawned rigidbody, which
                    // the pool placed at the chunk's world position.
                    Vector3 dir = (initializer.Rigidbody.position - transform.position).normalized;
                    initializer.Rigidbody.AddForce(dir * defaultSeperationForce, ForceMode.Impulse);
                }
            }

            RemovedAll();
        }

        /// <summary>
        /// Emits every chunk into particleRenderer instead of spawning objects, so no rigidbody or
        /// pool is involved.
        /// </summary>
        public void SeperateAllAsParticles()
        {
            for (int i = 0; i < chunks.Count; i++)
            {
                // Spawn the chunk object
                chunks[i].CreateChunkParticle(particleRenderer);
            }

            RemovedAll();
        }

        /// <summary>
        /// One failing chunk fractures the whole mesh, not just that chunk. A chunk fails when a
        /// connection's torque exceeds its strength, and also when it has no connections at all, so
        /// one isolated chunk shatters everything on any call.
        /// </summary>
        public void ApplyForce(Vector3 position, Vector3 force)
        {
            for (int i = 0; i < chunks.Count; i++)
            {
                if (!chunks[i].TestConnections(force, debug))
                {
                    if (renderMode == MeshChunk.RenderMode.GAME_OBJECT)
                    {
                        SeperateAllAsObjects();
                    }
                    else
                    {
                        SeperateAllAsParticles();
                    }

                    // Stops scanning because RemovedAll has already cleared the chunk list.
                    break;
                }
            }
        }

        public MeshChunk GetChunk(int index)
        {
            return chunks[index];
        }

        /// <summary>
        /// Two chunks connect when any triangle centre of one lies closer than connectionThreshold
        /// to any triangle centre of the other. The check runs pairwise over both chunks' triangles
        /// and stops at the first hit. Each connection stores the other chunk's current index in
        /// chunks, which OnChunkRemoved later keeps in step.
        /// </summary>
        public List<MeshChunk.Connection> FindConnections(MeshChunk chunk)
        {
            List<MeshChunk.Connection> connections = new List<MeshChunk.Connection>();

            for (int i = 0; i < chunks.Count; i++)
            {
                if (chunks[i] != chunk)
                {
                    bool connected = false;
                    MeshChunk test = chunks[i];

                    // Steps by 3 because each triangle takes three entries; local indexes are used
                    // because the centres are looked up in each chunk's own vertex array.
                    for (int j = 0; j < chunk.localTriangles.Length && !connected; j += 3)
                    {
                        for (int k = 0; k < test.localTriangles.Length && !connected; k += 3)
                        {
                            if (Vector3.Distance(chunk.GetTrianglePosition(j), test.GetTrianglePosition(k)) < connectionThreshold)
                            {
                                connected = true;
                            }
                        }
                    }

                    if (connected) connections.Add(new MeshChunk.Connection(i, chunk, test, connectionStregnth));
                }
            }

            return connections;
        }

        /// <summary>
        /// Splits the rigidbody's total mass across chunks in proportion to the diagonal length of
        /// each mesh's bounds. Two chunks with diagonals 1 and 3 and a total mass of 8 get masses 2
        /// and 6. At least one chunk needs non-empty bounds for the total to be above zero.
        /// </summary>
        private void RecalculateChunkPhysics()
        {
            float totalVolume = 0;

            // First pass, calculate total volume
            for (int i = 0; i < chunks.Count; i++)
            {
                totalVolume += chunks[i].Bounds.size.magnitude;
            }

            for (int i = 0; i < chunks.Count; i++)
            {
                chunks[i].mass = chunks[i].Bounds.size.magnitude / totalVolume * RbodyData.mass;
            }
        }

        /// <summary>
        /// Gives every connection the same strength, scaled by health. With HealthPercent 0.5 and
        /// the default strength 100, each connection breaks above a torque of 50.
        /// </summary>
        private void RecalculateChunkConnections()
        {
            float strength = health.HealthPercent * connectionStregnth;

            for (int i = 0; i < chunks.Count; i++)
            {
                chunks[i].SetConnectionsStrength(strength);
            }
        }

        /// <summary>
        /// Removed the specified chunk from save this mesh
        /// </summary>
        private void RemoveChunks(bool updateMesh, params MeshChunk[] removeChunks)
        {
            // Locks on the mesh object while the lists and the chunk list change. The mesh must
            // already exist, and UpdateMesh creates it once the component is enabled with chunks.
            lock (mesh)
            {
                for (int i = 0; i < removeChunks.Length; i++)
                {
                    MeshChunk chunk = removeChunks[i];

                    // Remove the mesh information from our mesh
                    vertices.RemoveRange(chunk.vertexIndex, chunk.mesh.vertexCount);
                    // Each range starts at the chunk's recorded offset, which is still valid
                    // because earlier removals in this loop already shifted it through
                    // onChunkRemoved.
                    triangles.RemoveRange(chunk.triangleIndex, chunk.containerTriangles.Length);
                    normals.RemoveRange(chunk.normalIndex, chunk.containerNormals.Length);
                    uvs.RemoveRange(chunk.uvIndex, chunk.mesh.uv.Length);

                    // Raised before the chunk leaves the list, so IndexOf still finds it and
                    // listeners get its old index.
                    onChunkRemoved?.Invoke(chunk, chunks.IndexOf(chunk));

                    // Remove the chunk
                    chunks.Remove(chunk);

                    // Update triangle info (shuffle all down the same amount)
                    for (int j = 0; j < triangles.Count; j++)
                    {
                        // Vertex indexes past the removed block drop by its vertex count; removing
                        // 8 vertices from offset 16 turns index 30 into 22.
                        if (triangles[j] > chunk.vertexIndex) triangles[j] -= chunk.mesh.vertexCount;
                    }
                }
            }

            if (updateMesh) latestVersion++;
        }

        /// <summary>
        /// Reports how many chunks were split off, then clears them. UpdateMesh with no chunks
        /// clears the mesh and destroys this object.
        /// </summary>
        private void RemovedAll()
        {
            onFracture?.Invoke(chunks.Count);
            chunks.Clear();
            UpdateMesh();
        }
    }
}
