/*
 * One grid cell, holding its availability, world position and coordinates, its A* search state (g
 * and h costs, parent, heap slot) and a movement weight. The map supplies neighbour indices and
 * terrain weights, and CompareTo gives the ordering used by the heap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenrovan.Collections;

namespace Zenrovan.Navigation.AStar {
	[Serializable]
	public class Node : IHeapItem<Node>, IComparable<Node> {
		public bool available;
		public Vector3 position;
		public int x, y;

		public int gCost;
		public int hCost;
		public int weight;
		
		public List<int> neighbours;

		public Node parent;

		[HideInInspector, SerializeField]
		int heapIndex;

		public int FCost {
			get {
				return gCost + hCost;
			}
		}
		public int HeapIndex {
			get {
				return heapIndex;
			}
			set {
				heapIndex = value;
			}
		}

		public Node(bool available, int x, int y, Vector3 position) {
			this.available = available;
			this.x = x;
			this.y = y;
			this.position = position;
		}

		/// <summary>
		/// Collects up to eight surrounding indices, with fewer on edges; a corner node gets 3.
		/// </summary>
		public void FindNeighbours(Map map) {
			neighbours = new List<int>();
			for(int x = this.x-1; x <= this.x + 1; x++) {
				for(int y = this.y-1; y <= this.y + 1; y++) {
					if(x == this.x && y == this.y) {
						continue;
					}
					
					if(x >= 0 && x < map.SizeX && y >= 0 && y < map.SizeY) {
						neighbours.Add(map.GetIndex(x, y));
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a positive value when this node has the lower f cost, or an equal f cost and a
		/// lower h cost, which reverses the natural order.
		/// </summary>
		public int CompareTo(Node other) {
			int compare = FCost.CompareTo(other.FCost);
			if(compare == 0) {
				compare = hCost.CompareTo(other.hCost);
			}
			
			return -compare;
		}

		/// <summary>
		/// Casts two units down from one unit above the node along the map's up axis and takes the
		/// weight registered for the hit collider's layer. The weight is 0 if nothing is hit or
		/// that layer has no region. Unavailable nodes then add the obstacle proximity weight.
		/// </summary>
		public void CalculateWeight(Map map) {
            weight = 0;

            Ray ray = new Ray(position + map.transform.up, Vector3.down);

            RaycastHit hit;
            if(Physics.Raycast(ray, out hit, 2, map.MapMask)) {
                map.Regions.TryGetValue(hit.collider.gameObject.layer, out weight);
            }

			if(!available) {
				weight += map.ObstacleProximityWeight;
			}
		}
	}
}
