/*
 * Holds a flat row-major grid of nodes, answers A* path queries between world positions, and blurs
 * per-node movement weights. Nodes are supplied by SetGrid, which also makes each node compute its
 * neighbour indices, so SetGrid must run before GetNode or FindPath. World positions map to cells
 * by their x and z offsets within dimensions, and paths come back as simplified waypoint arrays
 * ordered from start toward target. Terrain layers and their weights come from mapRegions, while
 * obstacles change node availability directly through GetNode.
 */
using UnityEngine;
using Zenrovan.Collections;
using System.Collections.Generic;
using System;

namespace Zenrovan.Navigation.AStar {
	public class Map : BaseMonoBehaviour {
		/// <summary>
		/// A straight step costs 10 and a diagonal step 14, integer approximations of 1 and the
		/// square root of 2.
		/// </summary>
		const int ADJACENT_DISTANCE = 10;
		const int DIAGONAL_DISTANCE = 14;
		
		/// <summary>
		/// MapAgent searches again whenever this differs from the version its current path was
		/// built with.
		/// </summary>
		public int Version {get; private set;}

		[SerializeField, HideInInspector]
		Node[] grid;
		[SerializeField, HideInInspector]
		Vector2 dimensions;
		[SerializeField, HideInInspector]
		int sizeX;
		public int SizeX {
			get {
				return sizeX;
			}
		}

		[SerializeField, HideInInspector]
		int sizeY;
		public int SizeY {
			get {
				return sizeY;
			}
		}

		public int Size {
			get {
				return sizeX * sizeY;
			}
		}
		
		public Node[] Grid {
			get {
				return grid;
			}
		}
		
		[Serializable]
		public class MapTerrainType {
			public LayerMask layer;
			[Range(0, int.MaxValue)]
			public int weight;
		}

		[SerializeField, Tooltip("All of the terrain types that exist in this map")]
        MapTerrainType[] mapRegions;

		Dictionary<int, int> regions;
		public Dictionary<int, int> Regions {
			get {
				// Outside play mode the dictionary is rebuilt on every access so that inspector
				// edits show up. Each layer mask becomes a layer index by base-2 log, so a mask of
				// 256 gives layer 8; this expects one layer per region, and a repeated layer makes
				// Add throw.
				if(regions == null || !Application.isPlaying) {
					regions = new Dictionary<int, int>();

					foreach(MapTerrainType region in mapRegions) {
						regions.Add((int)Mathf.Log(region.layer.value, 2), region.weight);
					}
				}

				return regions;
			}
		}

		LayerMask mapMask;
		public LayerMask MapMask {
			get {
				// An all-zero mask counts as not yet built, so a map whose regions combine to zero
				// recomputes on every access.
				if(mapMask == 0 || !Application.isPlaying) {
					mapMask = 0;
				
					foreach(MapTerrainType region in mapRegions) {
						mapMask.value |= region.layer.value;
					}
				}

				return mapMask;
			}
		}

		[SerializeField, Tooltip("The weight if an object wants to move close to an obstacle")]
		int obstacleProximityWeight = 10;
		public int ObstacleProximityWeight {
			get {
				return obstacleProximityWeight;
			}
		}

		[SerializeField, Tooltip("How much we should blur weights into each other")]
		[Range(1, 10)]
		int weightBlurSize = 1;
		[SerializeField, HideInInspector]
		int penaltyMin = int.MaxValue;
		[SerializeField, HideInInspector]
		int penaltyMax = int.MinValue;

		void OnDrawGizmos() {
			if (!debug) {
				return;
			}
			
			if(grid != null) {
				foreach(Node node in grid) {
					// Nodes shade from white at the lowest recorded blurred penalty to black at
					// the highest, and unavailable nodes are drawn red.
					Gizmos.color = Color.Lerp(Color.white, Color.black, Mathf.InverseLerp(penaltyMin, penaltyMax, node.weight));
					Gizmos.color = node.available ? Gizmos.color : Color.red;
					Gizmos.DrawCube(node.position, Vector3.one/2);
				}
			}
		}

		public void SetGrid(Node[] grid, Vector2 dimensions, int width, int height) {
			this.grid = grid;
			this.dimensions = dimensions;
			sizeX = width;
			sizeY = height;
			for(int x = 0; x < sizeX; x++) {
				for(int y = 0; y < sizeY; y++) {
					grid[GetIndex(x, y)].FindNeighbours(this);
				}
			 }
		}

		public Node GetNode(Vector3 position) {
			// Positions are measured against a rectangle of size dimensions centred on the map.
			// Example: with the map at the origin, dimensions.x of 20 and sizeX of 20, x of -10
			// gives 0 percent and column 0, and x of 10 gives column 19. Positions outside the
			// rectangle clamp to the edge node.
			float percentX = Mathf.Clamp01((position.x - transform.position.x + dimensions.x/2) / dimensions.x);
			float percentY = Mathf.Clamp01((position.z - transform.position.z + dimensions.y/2) / dimensions.y);

			int x = Mathf.RoundToInt((sizeX - 1) * percentX);
			int y = Mathf.RoundToInt((sizeY - 1) * percentY);
			
			return grid[GetIndex(x, y)];
		}

		/// <summary>
		/// A* search: the heap yields the open node ordered first by Node.CompareTo, which is the
		/// lowest f cost with ties going to the lower h cost. Closed and unavailable nodes are
		/// skipped, and a neighbour is updated when a cheaper g cost is found or when it is not yet
		/// open. Costs and parents are stored on the shared nodes, so two searches must not run at
		/// the same time. Returns null when the open set empties without reaching the target.
		/// </summary>
		public Vector3[] FindPath(Vector3 startPos, Vector3 targetPos) {
			Node startNode = GetNode(startPos);
			Node endNode = GetNode(targetPos);
			
			Heap<Node> open = new Heap<Node>(Size);
			HashSet<Node> closed = new HashSet<Node>();
			
			open.Add(startNode);
			
			while(open.Count > 0) {
				Node current = open.RemoveFirst();
				closed.Add(current);
				
				if(current == endNode) {
					return RetracePath(startNode, endNode);
				}
				
				for(int i = 0; i < current.neighbours.Count; i++) {
					Node neighbour = grid[current.neighbours[i]];
					if(!neighbour.available || closed.Contains(neighbour)) {
						continue;
					}
					
					int newMovementCost = current.gCost + GetDistance(current, neighbour) + neighbour.weight;
					// h and parent are set before Add or UpdateItem so the heap orders the node by
					// its new f cost.
					if(newMovementCost < neighbour.gCost || !open.Contains(neighbour)) {
						neighbour.gCost = newMovementCost;
						neighbour.hCost = GetDistance(neighbour, endNode);
						neighbour.parent = current;
						
						if(!open.Contains(neighbour)) {
							open.Add(neighbour);
						} else {
							open.UpdateItem(neighbour);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Marks the grid as changed, so agents search their paths again
		/// </summary>
		public void UpdateVersion() {
			Version++;
		}

		/// <summary>
		/// Walks parent links back from the end node to the start node, which only gives the first
		/// step its direction, so when start and end are the same node the result is empty.
		/// </summary>
		public Vector3[] RetracePath(Node startNode, Node endNode) {
			List<Node> path = new List<Node>();
			Node currentNode = endNode;

			while(currentNode != startNode) {
				path.Add(currentNode);
				currentNode = currentNode.parent;
			}
			path.Add(startNode);

			Vector3[] waypoints = SimplifyPath(path);
			Array.Reverse(waypoints);
			return waypoints;
		}

		public int GetDistance(Node nodeA, Node nodeB) {
			int distX = Mathf.Abs(nodeA.x - nodeB.x);
			int distY = Mathf.Abs(nodeA.y - nodeB.y);
			
			// Takes as many diagonal steps as the shorter axis and straight steps for the rest.
			// Example: dx 5 and dy 2 give 14*2 + 10*3 = 58.
			if(distX > distY) {
				return DIAGONAL_DISTANCE * distY + ADJACENT_DISTANCE * (distX - distY);
			}

			return DIAGONAL_DISTANCE * distX + ADJACENT_DISTANCE * (distY - distX);
		}

		/// <summary>
		/// Row-major layout, so (3, 2) on a grid 10 wide is index 23. Out-of-range coordinates give
		/// -1.
		/// </summary>
		public int GetIndex(int x, int y) {
			if(x < sizeX && y < sizeY && x >= 0 && y >= 0) {
				return (y * sizeX) + x;
			}

			if(debug) {
				Debug.LogError("Could not find index at coordinates: " + x + " - " + y);
			}

			return -1;
		}
		
		/// <summary>
		/// Box blur with a square kernel of side 2*weightBlurSize+1, done as a horizontal pass and
		/// then a vertical pass. Each pass slides a window: a cell's sum is the previous cell's sum
		/// minus the sample leaving the window plus the one entering, with indices clamped at the
		/// edges. Sums are divided by the kernel area, so weightBlurSize 1 gives a 3 by 3 kernel
		/// and division by 9. The pass also records the min and max blurred weights used to colour
		/// the gizmos.
		/// </summary>
		public void BlurNodeWeights() {
			penaltyMin = int.MaxValue;
			penaltyMax = int.MinValue;

			int kernelSize = weightBlurSize * 2 + 1;
			int kernelExtents = (kernelSize - 1) / 2;

			int[,] weightsHorizontalPass = new int[sizeX,sizeY];
			int[,] weightsVerticalPass = new int[sizeX,sizeY];
			
			for (int y = 0; y < SizeY; y++) {
				for (int x = -kernelExtents; x <= kernelExtents; x++) {
					int sampleX = Mathf.Clamp(x, 0, kernelExtents);
					weightsHorizontalPass[0,y] += grid[GetIndex(sampleX, y)].weight;
				}
				
				for (int x = 1; x < sizeX; x++) {
					int removeIndex = Mathf.Clamp(x - kernelExtents - 1, 0, sizeX);
					int addIndex = Mathf.Clamp(x + kernelExtents, 0, sizeX - 1);

					weightsHorizontalPass[x,y] = weightsHorizontalPass[x-1,y] - grid[GetIndex(removeIndex, y)].weight + grid[GetIndex(addIndex, y)].weight;
				}
			}
			
			for (int x = 0; x < sizeX; x++) {
				for (int y = -kernelExtents; y <= kernelExtents; y++) {
					int sampleY = Mathf.Clamp(y, 0, kernelExtents);
					weightsVerticalPass[x,0] += weightsHorizontalPass[x,sampleY];
				}

				int blurredWeight = Mathf.RoundToInt((float)weightsVerticalPass[x,0] / (kernelSize * kernelSize));
				grid[GetIndex(x, 0)].weight = blurredWeight;

				for (int y = 1; y < sizeY; y++) {
					int removeIndex = Mathf.Clamp(y - kernelExtents - 1, 0, sizeY);
					int addIndex = Mathf.Clamp(y + kernelExtents, 0, sizeY - 1);

					weightsVerticalPass[x,y] = weightsVerticalPass[x,y-1] - weightsHorizontalPass[x,removeIndex] + weightsHorizontalPass[x,addIndex];
					blurredWeight = Mathf.RoundToInt((float)weightsVerticalPass[x,y] / (kernelSize * kernelSize));
					grid[GetIndex(x, y)].weight = blurredWeight;
					
					if (blurredWeight > penaltyMax) {
						penaltyMax = blurredWeight;
					}
					if (blurredWeight < penaltyMin) {
						penaltyMin = blurredWeight;
					}
				}
			}
		}

		/// <summary>
		/// Casts a ray two units long from one unit above the transform, along its own down axis,
		/// and returns the Map on whatever it hits in mapLayer, or null if nothing is hit.
		/// </summary>
		public static Map FindMap(Transform transform, LayerMask mapLayer) {
			RaycastHit hit;
			Map tempMap = null;

            if(Physics.Raycast(transform.position + transform.up, -transform.up, out hit, 2, mapLayer)) {
                tempMap = hit.transform.GetComponent<Map>();
            }

			return tempMap;
		}

		/// <summary>
		/// Keeps a node's position only where the step direction differs from the next step's, so
		/// straight runs collapse to their turning points and the end node is always kept. The input
		/// list runs from the end node back to the start. Example: nodes at x 5, 4, 3 along one row
		/// give a single waypoint at node 5.
		/// </summary>
		Vector3[] SimplifyPath(List<Node> path) {
			List<Vector3> waypoints = new List<Vector3>();
			Vector2 oldDirection = Vector2.zero;
			
			for(int i = 1; i < path.Count; i++) {
				Vector2 newDirection = new Vector2(path[i-1].x - path[i].x, path[i-1].y - path[i].y);
				
				if(newDirection != oldDirection) {
					waypoints.Add(path[i-1].position);
				}
				
				oldDirection = newDirection;
			}

			return waypoints.ToArray();
		}
	}
}
