/*
 * Builds a map's node grid by dividing dimensions into square cells whose side is twice
 * nodeRadius, placing each node at its cell centre around the map's position, and passing the grid
 * to Map.SetGrid, which computes neighbours. Example: dimensions of 10 by 6 with radius 0.5 give a
 * 10 by 6 grid. A leftover width smaller than a cell is dropped by the integer cast. It runs in
 * Awake, then each node takes its terrain weight and the weights are blurred; obstacles mark the
 * grid from their OnEnable, so the generator must be created before them.
 */
using UnityEngine;

namespace Zenrovan.Navigation.AStar {
	public class MapGenerator : BaseMonoBehaviour {
		[SerializeField, Tooltip("The map that we are generating for")]
		Map map;
		
		[SerializeField, Tooltip("The area that we are going to generate the nodes in")]
		Vector2 dimensions;
		
		[SerializeField, Tooltip("The amount of nodes that fit in each unit")]
		float nodeRadius = .5f;
		
		void Awake() {
			GenerateMap();
		}

		void OnDrawGizmos() {
			if(!debug) {
				return;
			}
			
			Gizmos.DrawWireCube(transform.position, new Vector3(dimensions.x, 1, dimensions.y));
		}

		void GenerateMap() {
			float nodeDiameter = nodeRadius * 2;
			int nodeCountX = (int)(dimensions.x / nodeDiameter);
			int nodeCountY = (int)(dimensions.y / nodeDiameter);

			Vector3 bottomLeft = map.transform.position - Vector3.right * dimensions.x/2 - Vector3.forward * dimensions.y/2;

			Node[] grid = new Node[nodeCountX * nodeCountY];
			for (int x = 0; x < nodeCountX; x ++) {
				for (int y = 0; y < nodeCountY; y ++) {
					Vector3 worldPoint = bottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.forward * (y * nodeDiameter + nodeRadius);
					// Uses the same row-major layout as Map.GetIndex, so the two must stay in
					// step.
					int index = (y * nodeCountX) + x;
					Node tempNode = new Node(true, x, y, worldPoint);
					grid[index] = tempNode;
				}
			}
			
			map.SetGrid(grid, dimensions, nodeCountX, nodeCountY);
			foreach(Node node in grid) {
				node.CalculateWeight(map);
			}
			map.BlurNodeWeights();
		}
	}
}
