/*
 * Describes one piece of a fracturable container mesh: its pose relative to the container, copies
 * of its triangles, vertices and normals in container space, its offsets into the container's
 * combined lists, and its links to neighbouring pieces. FractureMesh builds chunks from child mesh
 * filters and assigns their offsets through SetIndexes, which also collects connections. It
 * broadcasts each removal, and every remaining chunk uses it to shift its offsets and connection
 * indexes. When the container breaks, a chunk becomes either a pooled object with a rigidbody or a
 * particle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrovan.Serialization;
using Zenrovan.Particles;

namespace Zenrovan.Generation.Demolition
{
    [Serializable]
    public class MeshChunk
    {
        public enum RenderMode
        {
            GAME_OBJECT,
            PARTICLE,
        }

        public string name;
        public Vector3 localPosition;
        public Vector3 localScale;
        public Quaternion localRotation;
        public float mass;
        /// <summary>
        /// These are the chunk's start offsets in the container's combined lists. SetIndexes sets
        /// them, and they shift down when a chunk stored before them is removed.
        /// </summary>
        public int vertexIndex;
        public int triangleIndex;
        public int normalIndex;
        public int uvIndex;
        public Mesh mesh;
        /// <summary>
        /// containerTriangles index the container's vertex list, offset by vertexIndex;
        /// localTriangles keep the mesh's own indexes into containerVertices.
        /// </summary>
        public int[] containerTriangles;
        public int[] localTriangles;
        /// <summary>
        /// Vertices and normals are held in the container's local space.
        /// </summary>
        public Vector3[] containerVertices;
        public Vector3[] containerNormals;
        public RenderMode renderMode;

        [SerializeField]
        private FractureMesh fractureMesh;

        [SerializeField]
        private RigidbodyData rigidbodyData;

        [SerializeField]
        private ColliderType colliderType;

        [SerializeField]
        private List<Connection> connections = new List<Connection>();

        [Serializable]
        public class Connection
        {
            public int index;
            public Vector3 direction;
            public float distance;
            public float strength;

            /// <summary>
            /// direction and distance run from the first chunk's pivot to the other's and are fixed
            /// at creation.
            /// </summary>
            public Connection(int otherIndex, MeshChunk chunk, MeshChunk other, float strength)
            {
                index = otherIndex;
                this.strength = strength;
                direction = (other.localPosition - chunk.localPosition).normalized;
                distance = Vector3.Distance(chunk.localPosition, other.localPosition);
            }

            /// <summary>
            /// Torque is distance times force magnitude times the sine of the angle between
            /// connection and force. With distance 2, a force of 100 at right angles gives 200,
            /// which breaks a connection of strength 100. A force along the connection gives zero
            /// torque and never breaks it.
            /// </summary>
            public bool TestForce(Vector3 force, bool debug)
            {
                float torque = distance * force.magnitude * Mathf.Sin(Vector3.Angle(direction, force.normalized) * Mathf.Deg2Rad);

                if (debug && torque > strength)
                    Debug.Log($"Connection broken with force {force} which generated torque: \n{distance} * {force.magnitude} * sin ({Vector3.Angle(direction, force.normalized)}) = {torque}");

                return torque > strength;
            }
        }

        /// <summary>
        /// Mesh.triangles, vertices and normals return new arrays on each read. So the two triangle
        /// arrays are independent, and the copies can change without touching the shared mesh.
        /// </summary>
        public MeshChunk(FractureMesh fractureMesh, MeshFilter chunk, RigidbodyData rigidbodyData, Bounds bounds)
        {
            this.fractureMesh = fractureMesh;
            this.rigidbodyData = rigidbodyData;
            localScale = chunk.transform.localScale;
            localRotation = chunk.transform.localRotation;
            localPosition = chunk.transform.localPosition;

            mesh = chunk.sharedMesh;
            localTriangles = mesh.triangles;
            containerTriangles = mesh.triangles;
            containerVertices = mesh.vertices;
            containerNormals = mesh.normals;
            name = chunk.name;

            for (int i = 0; i < containerVertices.Length; i++)
            {
                // Goes through world space so both the child's transform and the container's
                // transform are applied.
                containerVertices[i] = fractureMesh.transform.InverseTransformPoint(chunk.transform.TransformPoint(containerVertices[i]));
            }

            for (int i = 0; i < containerNormals.Length; i++)
            {
                // TransformDirection ignores position and scale, so normals are only rotated into
                // container space.
                containerNormals[i] = fractureMesh.transform.InverseTransformDirection(chunk.transform.TransformDirection(containerNormals[i]));
            }
        }

        public Vector3 Position => fractureMesh.transform.TransformPoint(localPosition);
        public Quaternion Rotation => fractureMesh.transform.rotation * localRotation;
        public Bounds Bounds => mesh.bounds;

        /// <summary>
        /// Removing before adding leaves a single subscription however often this is called.
        /// </summary>
        public void Initialize(FractureMesh fractureMesh)
        {
            fractureMesh.onChunkRemoved -= OnChunkRemoved;
            fractureMesh.onChunkRemoved += OnChunkRemoved;
        }

        public void OnDestroy(FractureMesh fractureMesh)
        {
            fractureMesh.onChunkRemoved -= OnChunkRemoved;
        }

        public void SetIndexes(int vertexIndex, int triangleIndex, int normalIndex, int uvIndex)
        {
            this.vertexIndex = vertexIndex;
            this.triangleIndex = triangleIndex;
            this.normalIndex = normalIndex;
            this.uvIndex = uvIndex;

            // Turns the mesh's own vertex indexes into indexes into the container's vertex list.
            for (int i = 0; i < containerTriangles.Length; i++)
            {
                containerTriangles[i] += vertexIndex;
            }

            // Find all the other chunks that this one touches
            // Add their index to the list of connections
            connections = fractureMesh.FindConnections(this);
        }

        public void SetConnectionsStrength(float strength)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                connections[i].strength = strength;
            }
        }

        /// <summary>
        /// The spawned object must carry a ChunkInitializer. The chunk appears at its world pose
        /// with its original local scale and shares the container's material.
        /// </summary>
        public ChunkInitializer CreateChunkObject(Pool chunkPool, bool setActive)
        {
            // Spawn the chunk object
            var spawned = chunkPool.Spawn(Position, Rotation, setActive);
            var initializer = spawned.GetComponent<ChunkInitializer>();

            // Setup the chunk's scale
            initializer.Transform.localScale = localScale;

            // Initalize the object
            initializer.Initialize();

            // Set up the rendering properties
            initializer.MeshFilter.sharedMesh = mesh;
            initializer.MeshRenderer.sharedMaterial = fractureMesh.SharedMaterial;

            // Setup the collider
            if (initializer.MeshColl) initializer.MeshColl.sharedMesh = mesh;

            // Setup the rigidbody
            if (rigidbodyData) rigidbodyData.Apply(initializer.Rigidbody);

            // Mass is written after rigidbodyData.Apply, so the share set by the container is the
            // value that remains.
            if (initializer.Rigidbody)
            {
                initializer.Rigidbody.mass = mass;
            }

            return initializer;
        }

        public void CreateChunkParticle(ParticlesMeshRenderer renderer)
        {
            renderer.Emit(Position, Rotation, mesh);
        }

        /// <summary>
        /// triangleIndex is the first of three entries in localTriangles, so it is a multiple of 3;
        /// the result is the triangle's centroid in container space.
        /// </summary>
        public Vector3 GetTrianglePosition(int triangleIndex)
        {
            return (containerVertices[localTriangles[triangleIndex]] + containerVertices[localTriangles[triangleIndex + 1]] + containerVertices[localTriangles[triangleIndex + 2]]) / 3.0f;
        }

        /// <summary>
        /// Returns false as soon as any connection breaks, and also when there are no connections.
        /// Only a chunk with at least one connection and none broken passes.
        /// </summary>
        public bool TestConnections(Vector3 force, bool debug)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].TestForce(force, debug)) return false;
            }

            return connections.Count != 0;
        }

        private void OnTrianglesRemoved(int index, int count)
        {
            if (triangleIndex > index)
            {
                triangleIndex -= count;
            }
        }

        private void OnChunkRemoved(MeshChunk chunk, int index)
        {
            // The removed chunk receives its own notification and ignores it; the offsets below
            // then move down by the removed chunk's sizes.
            if (this == chunk) return;

            // Other chunks were removed, we need to update metadata accordingly
            if (vertexIndex > chunk.vertexIndex)
            {
                vertexIndex -= chunk.containerVertices.Length;
            }

            if (triangleIndex > chunk.triangleIndex)
            {
                triangleIndex -= chunk.localTriangles.Length;
            }

            if (normalIndex > chunk.normalIndex)
            {
                normalIndex -= chunk.containerNormals.Length;
            }

            if (uvIndex > chunk.uvIndex)
            {
                uvIndex -= chunk.mesh.uv.Length;
            }

            // Connections to the removed index are dropped, and higher indexes drop by one to
            // match the shortened list; removing index 2 turns a link to 5 into 4. i steps back
            // after RemoveAt so the next entry is not skipped.
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].index > index)
                {
                    connections[i].index--;
                }
                else if (connections[i].index == index)
                {
                    connections.RemoveAt(i);
                    i--;
                }
            }
        }

        private void OnNormalsRemoved(int index, int count)
        {
            if (normalIndex > index)
            {
                normalIndex -= count;
            }
        }

        private void OnUVsRemoved(int index, int count)
        {
            if (uvIndex > index)
            {
                uvIndex -= count;
            }
        }
    }
}
