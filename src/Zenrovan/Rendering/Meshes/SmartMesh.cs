/*
 * Wraps a Unity Mesh in a graph of SmartVertex, SmartEdge and SmartTriangle objects that can be
 * edited and then written back to the mesh. GenerateSmartObjects rebuilds all three lists from the
 * mesh arrays and then runs an Initialize pass over each list. Operations that replace mesh data
 * end by calling GenerateSmartObjects. Operations that edit the lists end with the three Update
 * passes instead. Changes to the lists reach the Unity mesh only when UpdateMesh copies positions,
 * triangle indices and UVs back. Each SmartVertex.index is used as that vertex's position in the
 * vertex array, so code that adds or removes vertices renumbers index to match list position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 
namespace Zenrovan.Rendering.Meshes
{
    public class SmartMesh
    {
        /// <summary>
        /// ExtrudeEdges replaces this with a new Mesh object, so a caller still holding the old
        /// Mesh reference does not see the extrusion.
        /// </summary>
        private Mesh mesh;

        public Mesh Mesh { get { return mesh; } }

        public List<SmartVertex> SmartVertices { get; private set; }
        public List<SmartTriangle> SmartTriangles { get; private set; }
        public List<SmartEdge> SmartEdges { get; private set; }

        public SmartMesh(Mesh mesh)
        {
            this.mesh = mesh;

            GenerateSmartObjects();
        }

        /// <summary>
        /// Gives every triangle corner its own vertex, so no two triangles share an index and
        /// RecalculateNormals yields one flat normal per face. For example, a quad with 4 vertices
        /// and 6 indices becomes 6 vertices with indices 0 to 5. Only submesh 0 is read and
        /// written, and only positions and UVs are copied.
        /// </summary>
        public void SplitSharedVertices()
        {
            int[] triangles = mesh.GetTriangles(0);
            Vector3[] vertices = mesh.vertices;
            Vector2[] uv = mesh.uv;

            int[] newTriangles = new int[triangles.Length];
            Vector3[] newVertices = new Vector3[triangles.Length];
            Vector2[] newUV = new Vector2[triangles.Length];

            for (int i = 0; i < triangles.Length; i++)
            {
                newTriangles[i] = i;
                newVertices[i] = vertices[triangles[i]];
                // Falls back to a zero UV when the mesh has fewer UVs than vertices, for example
                // when it has none at all.
                newUV[i] = triangles[i] < uv.Length ? uv[triangles[i]] : Vector2.zero;
            }

            mesh.vertices = newVertices;
            mesh.uv = newUV;
            mesh.SetTriangles(newTriangles, 0);
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            
            // Every index has changed, so the smart lists are rebuilt from scratch instead of
            // being patched.
            GenerateSmartObjects();
        }

        /// <summary>
        /// Folds vertices that sit at the same point into one, then drops edges that became
        /// duplicates. When compareNormals is set, a pair is merged only if EqualsVector reports
        /// their normals equal within vectorTolerance. Only the smart lists change; UpdateMesh has
        /// to be called to write the result to the mesh.
        /// </summary>
        public void MergeSharedVertices(float vectorTolerance = 0.01f, bool compareNormals = true)
        {
            Vector3[] meshNormals = Mesh.normals;
            // Each vertex's normal by the index it had before any merge
            Dictionary<SmartVertex, Vector3> normals = SmartVertices.ToDictionary(vertex => vertex, vertex => meshNormals[vertex.index]);

            for (int x = 0; x < SmartVertices.Count; x++)
            {
                SmartVertex sv = SmartVertices[x];
                // jointVertices, filled by Initialize, holds every vertex at the same point as sv,
                // sv itself included.
                for (int i = 0; i < sv.jointVertices.Length; i++)
                {
                    SmartVertex jVertex = sv.jointVertices[i];
                    // A joint vertex merged into another one earlier in the loop is already gone
                    if (x != jVertex.index && SmartVertices.Contains(jVertex))
                    {
                        if (!compareNormals || normals[sv].EqualsVector(normals[jVertex], vectorTolerance))
                        {
                            // Removing jVertex shifts each later list entry down by one, so
                            // indices above it drop by one to stay equal to list positions. For
                            // example, removing index 4 turns index 5 into 4.
                            for (int v = 0; v < SmartVertices.Count; v++)
                            {
                                if (SmartVertices[v].index > jVertex.index)
                                    SmartVertices[v].index--;
                            }
                            // Edges and triangles that pointed at the removed vertex are
                            // redirected to the survivor sv.
                            for (int y = 0; y < SmartEdges.Count; y++)
                                SmartEdges[y].CorrectVertexReference(jVertex, sv);
                            for (int t = 0; t < SmartTriangles.Count; t++)
                                SmartTriangles[t].CorrectVertexReference(jVertex, sv);

                            sv.RemoveJointVertex(i);
                            SmartVertices.Remove(jVertex);
                            // RemoveJointVertex shrank the array, so the next joint vertex slid
                            // into slot i and must be visited again.
                            i--;
                        }
                    }
                }
            }

            // After the merge, some edges join the same vertices. For each such pair the later
            // edge is dropped, and vertices and triangles that referred to it are pointed at
            // SmartEdges[x].
            for (int x = 0; x < SmartEdges.Count; x++)
            {
                for (int i = 0; i < SmartEdges.Count; i++)
                {
                    if (x != i && SmartEdges[x].Matches(SmartEdges[i]))
                    {
                        for (int v = 0; v < SmartVertices.Count; v++)
                        {
                            SmartVertices[v].CorrectEdgeReference(SmartEdges[i], SmartEdges[x]);
                        }
                        for (int t = 0; t < SmartTriangles.Count; t++)
                        {
                            SmartTriangles[t].CorrectEdgeReference(SmartEdges[i], SmartEdges[x]);
                        }
                        SmartEdges.RemoveAt(i);
                        // RemoveAt moved the following edge into slot i, so the loop steps back to
                        // check it.
                        i--;
                    }
                }
            }
            
            // Neighbour arrays are rebuilt from the changed lists, in the same vertex, edge,
            // triangle order that GenerateSmartObjects uses.
            UpdateVertices();
            UpdateEdges();
            UpdateTriangles();
        }

        /// <summary>
        /// Removes the triangles from the list only. Their vertices and edges stay in SmartVertices
        /// and SmartEdges, and the remaining triangles keep their index values. The Update passes
        /// then recompute the neighbour arrays without the removed triangles.
        /// </summary>
        public void RemoveTriangles(SmartTriangle[] smartTriangles)
        {
            for (int i = 0; i < smartTriangles.Length; i++)
            {
                SmartTriangles.Remove(smartTriangles[i]);
            }

            UpdateVertices();
            UpdateEdges();
            UpdateTriangles();
        }
        /// <summary>
        /// Appends the triangles along with any of their vertices and edges that Contains does not
        /// find in the lists. A new vertex gets the list count as its index before it is added, so
        /// with 10 vertices already present it becomes index 10, which matches its list position.
        /// </summary>
        public void AddTriangles(SmartTriangle[] smartTriangles)
        {
            SmartTriangles.AddRange(smartTriangles);

            for (int i = 0; i < smartTriangles.Length; i++)
            {
                for (int v = 0; v < smartTriangles[i].vertices.Length; v++)
                {
                    if (!SmartVertices.Contains(smartTriangles[i].vertices[v]))
                    {
                        SmartVertex sv = smartTriangles[i].vertices[v];
                        sv.index = SmartVertices.Count;
                        SmartVertices.Add(sv);
                    }
                }
                for (int e = 0; e < smartTriangles[i].edges.Length; e++)
                {
                    if (!SmartEdges.Contains(smartTriangles[i].edges[e]))
                        SmartEdges.Add(smartTriangles[i].edges[e]);
                }
            }

            UpdateVertices();
            UpdateEdges();
            UpdateTriangles();
        }

        /// <summary>
        /// Returns the edges whose connectingTriangles holds exactly one triangle. Because they
        /// pass through a stack, the array lists them in reverse of their SmartEdges order.
        /// </summary>
        public SmartEdge[] GetOutsideEdge()
        {
            Stack<SmartEdge> edges = new Stack<SmartEdge>();

            for (int i = 0; i < SmartEdges.Count; i++)
            {
                if (SmartEdges[i].connectingTriangles.Length == 1)
                    edges.Push(SmartEdges[i]);
            }

            return edges.ToArray();
        }

        /// <summary>
        /// Builds one quad per edge from the edge's two end points and the same two points moved by
        /// amount, then combines the quads with the current mesh into a new Mesh. Each quad uses
        /// four new vertices, so s advances by 4. With edges e0 and e1, e1 uses vertices 4 to 7
        /// and, when not reversed, triangles 6,5,4 and 7,6,4.
        /// </summary>
        public void ExtrudeEdges(SmartEdge[] edges, Vector3 amount, bool reverse)
        {
            List<Vector3> newVertices = new List<Vector3>();
            List<int> newTriangles = new List<int>();
            List<Vector2> newUVs = new List<Vector2>();
            // The winding of the two new triangles of each quad
            int[] quad = reverse ? new int[] { 0, 1, 2, 0, 2, 3 } : new int[] { 2, 1, 0, 3, 2, 0 };

            int s = 0;
            for (int e = 0; e < edges.Length; e++)
            {
                int av = edges[e].vertexX.index;
                int bv = edges[e].vertexY.index;

                newVertices.Add(SmartVertices[av].point);
                newVertices.Add(SmartVertices[bv].point);
                newVertices.Add(SmartVertices[bv].point + amount);
                newVertices.Add(SmartVertices[av].point + amount);

                // The moved points copy the UVs of the points they came from, so texture
                // coordinates do not change along amount.
                newUVs.Add(SmartVertices[av].uv);
                newUVs.Add(SmartVertices[bv].uv);
                newUVs.Add(SmartVertices[bv].uv);
                newUVs.Add(SmartVertices[av].uv);

                for (int t = 0; t < quad.Length; t++)
                    newTriangles.Add(s + quad[t]);
                
                s += 4;
            }

            Mesh newMesh = new Mesh();
            newMesh.vertices = newVertices.ToArray();
            newMesh.triangles = newTriangles.ToArray();
            newMesh.uv = newUVs.ToArray();
            
            newMesh.RecalculateNormals();
            newMesh.RecalculateBounds();

            Mesh combined = new Mesh();

            // The extrusion comes first, so every original vertex index moves up by four times the
            // edge count; with 3 edges, original vertex 0 becomes 12. Because mergeSubMeshes is
            // false, the extrusion becomes submesh 0 and the old mesh's submesh 0 becomes submesh
            // 1. Because useMatrices is false, transforms are ignored.
            var combinedMesh = new CombineInstance[2];
            combinedMesh[0].mesh = newMesh;
            combinedMesh[1].mesh = Mesh;

            combined.CombineMeshes(combinedMesh, false, false);

            mesh = combined;

            // Mesh.triangles spans all submeshes, so the rebuilt lists cover both the extrusion
            // and the original faces.
            GenerateSmartObjects();
        }

        /// <summary>
        /// Writes the lists back to the mesh: positions in SmartVertices order, and three indices
        /// per triangle taken from each corner's index. For example, entry i = 7 comes from
        /// triangle 2, corner 1.
        /// </summary>
        public void UpdateMesh()
        {
            Vector3[] newVertices = SmartVertices.Select(vertex => vertex.point).ToArray();
            int[] newTriangles = new int[SmartTriangles.Count * 3];
            
            for (int i = 0; i < newTriangles.Length; i++)
            {
                newTriangles[i] = SmartTriangles[i / 3].vertices[i % 3].index;
            }

            // Unity checks triangle indices against the current vertex count. When the new indices
            // reach past the old count, the vertices are assigned first. Otherwise the triangles
            // go first, so that shrinking the vertex array never leaves the old triangles pointing
            // beyond its end.
            if (newTriangles.Max() >= mesh.vertexCount)
            {
                mesh.vertices = newVertices;
                mesh.triangles = newTriangles;
            }
            else
            {
                mesh.triangles = newTriangles;
                mesh.vertices = newVertices;
            }
            mesh.uv = SmartVertices.Select(vertex => vertex.uv).ToArray();

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }
        /// <summary>
        /// Treats triangleIndex as a position in the flat index array, so 7 selects triangle 2.
        /// Each spread step adds one ring of neighbours that share two points with a triangle
        /// already found, and spread 0 returns only the start triangle. ToList collects each ring
        /// before AddRange, so result is not modified while it is being enumerated.
        /// </summary>
        public List<SmartTriangle> GetTriangleSpread(int triangleIndex, int spread)
        {
            List<SmartTriangle> result = new List<SmartTriangle>();
            result.Add(SmartTriangles[triangleIndex / 3]);

            // Add the neighbours of the triangles found so far, once per step of spread
            for (int step = 0; step < spread; step++)
                result.AddRange(result.SelectMany(triangle => triangle.adjacentTriangles).Where(triangle => !result.Contains(triangle)).Distinct().ToList());

            return result;
        }

        /// <summary>
        /// The order matters. Edges are built from the vertex objects, and triangles look up both
        /// edges and vertices. The Initialize passes come last because each one reads the complete
        /// lists.
        /// </summary>
        private void GenerateSmartObjects()
        {
            Vector3[] vertices = Mesh.vertices;
            int[] triangles = Mesh.triangles;
            Vector2[] uv = Mesh.uv;

            SmartVertices = GenerateSmartVertices(vertices, uv, triangles);
            SmartEdges = GenerateSmartEdges(triangles, SmartVertices);
            SmartTriangles = GenerateSmartTriangles(triangles, SmartEdges, SmartVertices);
            
            UpdateVertices();
            UpdateEdges();
            UpdateTriangles();
        }

        /// <summary>
        /// Each vertex's index is its array position, which keeps index equal to list position from
        /// the start.
        /// </summary>
        private List<SmartVertex> GenerateSmartVertices(Vector3[] vertices, Vector2[] uvCoordinates, int[] triangles)
        {
            List<SmartVertex> result = new List<SmartVertex>();
            
            for (int i = 0; i < vertices.Length; i++)
            {
                result.Add(new SmartVertex(i, vertices[i], i < uvCoordinates.Length ? uvCoordinates[i] : Vector2.zero));
            }

            return result;
        }
        /// <summary>
        /// Emits three edges per triangle, then removes any later edge that Matches an earlier one.
        /// Two triangles sharing an index pair produce 6 edges and keep 5 if Matches treats that
        /// pair as equal.
        /// </summary>
        private List<SmartEdge> GenerateSmartEdges(int[] triangles, List<SmartVertex> vertices)
        {
            List<SmartEdge> result = new List<SmartEdge>();

            for (int i = 0; i < triangles.Length / 3; i++)
            {
                int x = i * 3;

                result.Add(new SmartEdge(vertices[triangles[x]], vertices[triangles[x + 1]]));
                result.Add(new SmartEdge(vertices[triangles[x + 1]], vertices[triangles[x + 2]]));
                result.Add(new SmartEdge(vertices[triangles[x + 2]], vertices[triangles[x]]));
            }

            for (int x = 0; x < result.Count; x++)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    if (x != i && result[x].Matches(result[i]))
                    {
                        result.RemoveAt(i);
                        i--;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Each triangle takes, in SmartEdges order, the edges whose UsesVertices accepts its three
        /// corners. If fewer than three match, the remaining slots stay null.
        /// </summary>
        private List<SmartTriangle> GenerateSmartTriangles(int[] triangles, List<SmartEdge> edges, List<SmartVertex> vertices)
        {
            List<SmartTriangle> result = new List<SmartTriangle>();

            for (int i = 0; i < triangles.Length / 3; i++)
            {
                int x = i * 3;

                SmartVertex[] tVertices = new SmartVertex[] { vertices[triangles[x]], vertices[triangles[x + 1]], vertices[triangles[x + 2]] };
                SmartEdge[] tEdges = new SmartEdge[3];

                int k = 0;
                
                for (int j = 0; j < edges.Count; j++)
                {
                    if (edges[j].UsesVertices(tVertices))
                    {
                        tEdges[k] = edges[j];
                        k++;
                    }
                }

                result.Add(new SmartTriangle(i, tEdges, tVertices));
            }

            return result;
        }
        /// <summary>
        /// Recomputes each triangle's neighbour arrays against the whole current triangle list.
        /// </summary>
        private void UpdateTriangles()
        {
            for (int i = 0; i < SmartTriangles.Count; i++)
            {
                SmartTriangles[i].Initialize(this);
            }
        }
        private void UpdateEdges()
        {
            for (int i = 0; i < SmartEdges.Count; i++)
            {
                SmartEdges[i].Initialize(this);
            }
        }
        private void UpdateVertices()
        {
            for (int i = 0; i < SmartVertices.Count; i++)
            {
                SmartVertices[i].Initialize(this);
            }
        }
    }
}
