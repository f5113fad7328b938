/*
 * Defines the triangle and vertex nodes of the SmartMesh graph. Each node holds references to its
 * neighbours, and Initialize recomputes them from the owning SmartMesh's lists. Triangle
 * neighbourhood is decided by matching point positions rather than shared vertex objects, so split
 * vertices at one point still count as joined. The Correct...Reference methods let SmartMesh swap
 * a merged vertex or edge for its survivor in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Zenrovan.Rendering.Meshes
{
    public class SmartTriangle
    {
        /// <summary>
        /// The triangle's position in the flat index array divided by three; MeshIndex multiplies
        /// it back, so index 2 gives 6.
        /// </summary>
        public int index;
        public SmartVertex[] vertices;

        public SmartEdge[] edges;

        public SmartTriangle[] connectedTriangles;
        public SmartTriangle[] adjacentTriangles;

        /// <summary>
        /// Not normalized: its length is twice the triangle's area, and its direction follows the
        /// winding of corners 0, 1, 2.
        /// </summary>
        public Vector3 normal;
        public int MeshIndex { get { return index * 3; } }
        public Vector3 Position { get { return (vertices[0].point + vertices[1].point + vertices[2].point) / 3f; } }

        public SmartTriangle(int index, SmartEdge[] edges, SmartVertex[] vertices)
        {
            this.index = index;
            this.vertices = vertices;
            this.edges = edges;

            this.normal = Vector3.Cross(vertices[1].point - vertices[0].point, vertices[2].point - vertices[0].point);
        }

        /// <summary>
        /// A triangle sharing exactly one point with this one is connected, and one sharing two
        /// points (an edge) is adjacent. The triangle itself matches all three of its points and so
        /// lands in neither array.
        /// </summary>
        public virtual void Initialize(SmartMesh smartMesh)
        {
            Stack<SmartTriangle> connectedTriangles = new Stack<SmartTriangle>();
            for (int i = 0; i < smartMesh.SmartTriangles.Count; i++)
            {
                if (smartMesh.SmartTriangles[i].GetSharedVertexCount(this) == 1)
                    connectedTriangles.Push(smartMesh.SmartTriangles[i]);
            }
            this.connectedTriangles = connectedTriangles.ToArray();

            Stack<SmartTriangle> adjacentTriangles = new Stack<SmartTriangle>();
            for (int i = 0; i < smartMesh.SmartTriangles.Count; i++)
            {
                if (smartMesh.SmartTriangles[i].GetSharedVertexCount(this) == 2)
                    adjacentTriangles.Push(smartMesh.SmartTriangles[i]);
            }
            this.adjacentTriangles = adjacentTriangles.ToArray();
        }

        public void SetIndex(int index)
        {
            this.index = index;
        }

        public void CorrectVertexReference(SmartVertex oldVertex, SmartVertex newVertex)
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i] == oldVertex)
                    vertices[i] = newVertex;
            }
        }
        public void CorrectEdgeReference(SmartEdge oldEdge, SmartEdge newEdge)
        {
            for (int i = 0; i < edges.Length; i++)
            {
                if (edges[i].Matches(oldEdge))
                {
                    edges[i] = newEdge;
                    // The surviving edge also records this triangle, so its triangle list stays
                    // complete after the swap.
                    newEdge.AddConnectedTriangle(this);
                }
            }
        }
        /// <summary>
        /// Compares vertex objects by reference, so a different vertex at the same point does not
        /// count.
        /// </summary>
        public bool UsesEdge(SmartEdge edge)
        {
            return vertices.Contains(edge.vertexX) && vertices.Contains(edge.vertexY);
        }
        public int GetSharedVertexCount(SmartTriangle other)
        {
            int result = 0;
            
            for (int i = 0; i < vertices.Length; i++)
            {
                for (int o = 0; o < other.vertices.Length; o++)
                {
                    // Unity's Vector3 == allows a small tolerance, so nearly coincident corners
                    // also count as shared.
                    if (vertices[i].point == other.vertices[o].point)
                    {
                        result++;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Swapping corners 1 and 2 reverses the winding, which flips the sign of the normal. The
        /// Unity mesh is unchanged until UpdateMesh runs.
        /// </summary>
        public void Flip()
        {
            vertices.Swap(1, 2);
            this.normal = Vector3.Cross(vertices[1].point - vertices[0].point, vertices[2].point - vertices[0].point);
        }
    }
    public class SmartVertex
    {
        /// <summary>
        /// Must equal this vertex's position in SmartVertices, because Initialize reads
        /// SmartVertices[index] to find its own point.
        /// </summary>
        public int index;
        public Vector3 point;
        public Vector2 uv;

        public SmartVertex[] jointVertices;
        public SmartEdge[] connectingEdges;

        public SmartVertex(int index, Vector3 point, Vector2 uv)
        {
            this.index = index;
            this.point = point;
            this.uv = uv;
        }

        /// <summary>
        /// The joint list includes this vertex itself, since its point equals its own.
        /// </summary>
        public void Initialize(SmartMesh smartMesh)
        {
            Stack<SmartVertex> jointVertices = new Stack<SmartVertex>();
            for (int i = 0; i < smartMesh.SmartVertices.Count; i++)
            {
                if (smartMesh.SmartVertices[index].point == smartMesh.SmartVertices[i].point)
                    jointVertices.Push(smartMesh.SmartVertices[i]);
            }
            this.jointVertices = jointVertices.ToArray();

            Stack<SmartEdge> edges = new Stack<SmartEdge>();
            for (int i = 0; i < smartMesh.SmartEdges.Count; i++)
            {
                if (smartMesh.SmartEdges[i].UsesVertex(this))
                    edges.Push(smartMesh.SmartEdges[i]);
            }
            this.connectingEdges = edges.ToArray();
        }

        public void CorrectEdgeReference(SmartEdge oldEdge, SmartEdge newEdge)
        {
            for (int i = 0; i < connectingEdges.Length; i++)
            {
                if (connectingEdges[i].Matches(oldEdge))
                    connectingEdges[i] = newEdge;
            }
        }
        /// <summary>
        /// The parameter is a position in jointVertices, not a vertex index; the array is rebuilt
        /// without that entry.
        /// </summary>
        public void RemoveJointVertex(int index)
        {
            List<SmartVertex> newJointVertices = new List<SmartVertex>(jointVertices);
            newJointVertices.RemoveAt(index);
            jointVertices = newJointVertices.ToArray();
        }
    }
}
