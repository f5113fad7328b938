/*
 * Marks the grid nodes under a set of local points as unavailable while the object is enabled, and
 * as available again when it is disabled, so paths route around the object. It also runs in edit
 * mode, and it finds its map by raycast when none is assigned. Points are converted to world space
 * each time nodes are marked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovan.Navigation.AStar {
	[ExecuteInEditMode]
	public class MapObstacle : BaseMonoBehaviour {
		[SerializeField, Tooltip("All of the points in the object that will render a node unavailable")]
		List<Vector3> points = new List<Vector3>();
		[SerializeField, Tooltip("The map this obstacle belongs to")]
		Map map;
		[SerializeField, Tooltip("The layer that the map resides on")]
		LayerMask mapLayer;

		#region Monobehaviour Methods
		void OnEnable() {			
			if(!map) {
				map = Map.FindMap(transform, mapLayer);
			}

			if(map) {
				MarkNodes(false);
			} else if(debug) {
				Debug.LogError("Could not find map for " + this.name);
			}
		}

		void OnDisable() {
			if(map) {
				MarkNodes(true);
			}
		}

		void OnDrawGizmos() {
			if(!debug || !map) {
				return;
			}
			
			Gizmos.color = Color.red;
			for(int i = 0; i < points.Count; i++) {
				Gizmos.DrawCube(transform.TransformPoint(points[i]), Vector3.one);
			}
		}
		#endregion
		void MarkNodes(bool available) {
			for(int i = 0; i < points.Count; i++) {
				Node node = map.GetNode(transform.TransformPoint(points[i]));
				
				// Several points in one cell, or two obstacles sharing a cell, all set the same
				// flag, so disabling either one makes that cell available.
				node.available = available;
			}
			map.UpdateVersion();
		}

		void CheckMap() {
			if(!map) {
				map = Map.FindMap(transform, mapLayer);
				
				if(map) {
					MarkNodes(false);
				}
			}
		}
	}
}
