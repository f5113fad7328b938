/*
 * Moves an object along A* paths on a Map. On each interval tick it finds a map by raycast if none
 * is set and asks for a new path whenever the target position or map version changes. On each
 * frame it advances through the path's turn boundaries and hands each next point to the Movement
 * component. When the finish line is crossed it stops movement and raises onTargetReached.
 */
using Zenrovan.Navigation;
using UnityEngine;

namespace Zenrovan.Navigation.AStar {
	[RequireComponent(typeof(Movement))]
	public class MapAgent : FastBehaviour, ITargeter {
		[SerializeField, Tooltip("If we should debug this object")]
		bool debug;
		[SerializeField, Tooltip("The map that our agent will move around")]
		Map map;
		[SerializeField, Tooltip("The layer that the map resides on")]
		LayerMask mapLayer;
		[SerializeField, Tooltip("The distance from path points to turn at")]
		float turnDistance = 5f;

		Path path;
		int pathIndex;
		Vector3 destinationPosition;
		Movement movement;

		int updatedVersion = -1;

		public Target OurTarget { get; set; }

		public event StateChanged onTargetReached;

		#region Monobehaviour Methods
		void Awake() {
			movement = GetComponent<Movement>();
		}

		protected override void NewUpdate() {
			if(path == null) {
				return;
			}

			Vector2 position2D = new Vector2(transform.position.x, transform.position.z);

			// Loops so that several boundaries crossed in one frame are all passed. The
			// finish-line check comes first, so pathIndex never moves past the last point.
			while(path.turnBoundaries[pathIndex].HasCrossedLine(position2D)) {
				if(pathIndex == path.finishLineIndex) {
					ReachedTarget();
					break;
				} else {
					pathIndex++;
					movement.Target = new Target(path.points[pathIndex]);
				}
			}
		}
		
		protected override void IntervalUpdate() {
			if(!map) {
				map = Map.FindMap(transform, mapLayer);
			}
			
			if(map) {
				// Positions are compared exactly, so any movement of the target triggers a full
				// search on the next interval.
				if(OurTarget.Position != destinationPosition || updatedVersion != map.Version) {
					FindPath();
				}
			}
		}

		void OnDrawGizmos() {
			if(!debug) {
				return;
			}
			
			Gizmos.color = Color.blue;

			if(path != null && map != null) {
				path.DrawWithGizmos(map.transform.position + map.transform.up);
			}
		}
		#endregion
		void FindPath() {
			if(!OurTarget.IsEmpty) {
				pathIndex = 0;
				destinationPosition = OurTarget.Position;
				Vector3[] waypoints = map.FindPath(transform.position, OurTarget.Position);
				
				if(waypoints != null) {
					// updatedVersion changes only when a path is found, so a failed search is
					// tried again on every interval. An empty path means the target is in our cell.
					updatedVersion = map.Version;
					if(waypoints.Length == 0) {
						ReachedTarget();
						return;
					}
					path = new Path(waypoints, transform.position, turnDistance, movement.StoppingDistance);
					movement.Move(new Target(path.points[0]));
				} else if(debug) {
					Debug.Log(this.name + " could not find path to " + OurTarget.Position);
				}
			}
		}

		public void ClearTarget() {
			OurTarget = Target.Empty;
		}

		void ReachedTarget() {
			path = null;
			movement.CanMove = false;
			if(onTargetReached != null) {
				onTargetReached();
			}
		}
	}
}
