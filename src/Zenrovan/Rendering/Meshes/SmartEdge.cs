using System.Collections.Generic;
using System.Linq;

namespace Zenrovan.Rendering.Meshes
{
	public class SmartEdge 
	{
		public SmartVertex vertexX;
		public SmartVertex vertexY;
		public SmartEdge[] connectedEdges;
		public SmartTriangle[] connectingTriangles;

		#region Constructors

		public SmartEdge (SmartVertex vertexX, SmartVertex vertexY)
		{
			this.vertexX = vertexX;
			this.vertexY = vertexY;
		}
		#endregion

		/// <summary>
		/// With all other edges in the smart mesh, calculate edges that share vertices with this edge
		/// </summary>
		/// <param name="smartMesh">The smart mesh with all of the edges</param>
		public void Initialize (SmartMesh smartMesh)
		{
			// Find edges that share this edges vertices
			Stack<SmartEdge> connectingEdges = new Stack<SmartEdge> ();
			for (int i = 0; i < smartMesh.SmartEdges.Count; i++) {
				// If the edge shares one of this vertices
				if (smartMesh.SmartEdges [i].SharesVertex (this))
					connectingEdges.Push (smartMesh.SmartEdges [i]);
			}

			// Convert stack to array
			connectedEdges = connectingEdges.ToArray ();

			// Find connecting triangles that this edge is apart of
			Stack<SmartTriangle> connectingTriangles = new Stack<SmartTriangle> ();
			for (int i = 0; i < smartMesh.SmartTriangles.Count; i++) {
				// If the triangle is using this edge
				if (smartMesh.SmartTriangles [i].edges.Contains (this))
					connectingTriangles.Push (smartMesh.SmartTriangles [i]);
			}

			// Convert stack to array
			this.connectingTriangles = connectingTriangles.ToArray ();
		}

		/// <summary>
		/// See if a passed in edge matches this edge
		/// </summary>
		/// <returns><c>true</c>, if is shared was matched, <c>false</c> otherwise.</returns>
		/// <param name="edge">edge that we want to compare to for matches</param>
		public bool Matches (SmartEdge edge)
		{
			return (edge.vertexX.point == vertexX.point && edge.vertexY.point == vertexY.point) || (edge.vertexX.point == vertexY.point && edge.vertexY.point == vertexX.point);
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="SmartEdge"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// See if this edges shares any verticies with another edge
		/// </summary>
		public bool SharesVertex (SmartEdge other)
		{
			return other != this && (UsesVertex (other.vertexX) || UsesVertex (other.vertexY));
		}

		/// <summary>
		/// See if this edge uses a specified vertex
		/// </summary>
		public bool UsesVertex (SmartVertex vertex)
		{
			return vertex.point == vertexX.point || vertex.point == vertexY.point;
		}

		/// <summary>
		/// See if this edge uses a list of verticies
		/// </summary>
		/// <returns><c>true</c>, if verticies was used, <c>false</c> otherwise.</returns>
		/// <param name="vertices">Vertices.</param>
		public bool UsesVertices (params SmartVertex[] vertices)
		{
			int count = 0;
			for (int i = 0; i < vertices.Length; i++) {
				// if this edge uses the vertex
				if (UsesVertex (vertices [i])) {
					count++;
					if (count >= 2)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// If the passed in vertex matches one in this edge - insert the new instance into the edge
		/// replacing the old reference
		/// </summary>
		/// <param name="oldVertex">The old references to vertex</param>
		/// <param name="newVertex">The new instance to insert into the edge</param>
		public void CorrectVertexReference (SmartVertex oldVertex, SmartVertex newVertex)
		{
			if (vertexX == oldVertex)
				vertexX = newVertex;
			
			if (vertexY == oldVertex)
				vertexY = newVertex;
		}

		/// <summary>
		/// Add the new triangle to the connecting triangles array
		/// </summary>
		/// <param name="triangle">The triangle that we are adding</param>
		public void AddConnectedTriangle (SmartTriangle triangle)
		{
			Stack<SmartTriangle> temp = new Stack<SmartTriangle> (connectingTriangles);
			temp.Push (triangle);
			connectingTriangles = temp.ToArray ();
		}
	}
}
