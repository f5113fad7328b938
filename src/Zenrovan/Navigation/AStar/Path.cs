/*
 * A path for an agent: the points to visit and, for each, a boundary line across the way to it in
 * the XZ plane. A turn boundary lies turnDistance before its point, so the agent turns to the next
 * point early; the finish line lies stoppingDistance before the last point, where movement stops.
 * A boundary is crossed once the agent is on its far side.
 */
using UnityEngine;

namespace Zenrovan.Navigation.AStar {
	public class Path {
		public readonly Vector3[] points;
		public readonly Line[] turnBoundaries;
		public readonly int finishLineIndex;

		public Path(Vector3[] waypoints, Vector3 startPos, float turnDistance, float stoppingDistance) {
			points = waypoints;
			turnBoundaries = new Line[points.Length];
			finishLineIndex = turnBoundaries.Length - 1;

			Vector2 previousPoint = ToXZ(startPos);
			for(int i = 0; i < points.Length; i++) {
				Vector2 currentPoint = ToXZ(points[i]);
				Vector2 direction = (currentPoint - previousPoint).normalized;
				float distance = i == finishLineIndex ? stoppingDistance : turnDistance;
				turnBoundaries[i] = new Line(currentPoint - direction * distance, direction);
				previousPoint = currentPoint;
			}
		}

		static Vector2 ToXZ(Vector3 position) {
			return new Vector2(position.x, position.z);
		}

		public void DrawWithGizmos(Vector3 offset) {
			for(int i = 0; i < points.Length; i++) {
				Gizmos.DrawCube(points[i] + offset, Vector3.one);
				if(i > 0) {
					Gizmos.DrawLine(points[i - 1] + offset, points[i] + offset);
				}
			}
		}
	}

	/// <summary>
	/// A line in the XZ plane across a direction of travel
	/// </summary>
	public struct Line {
		Vector2 pointOnLine;
		Vector2 direction;

		public Line(Vector2 pointOnLine, Vector2 direction) {
			this.pointOnLine = pointOnLine;
			this.direction = direction;
		}

		/// <summary>
		/// If the point lies on the line or past it in the direction of travel
		/// </summary>
		public bool HasCrossedLine(Vector2 point) {
			return Vector2.Dot(point - pointOnLine, direction) >= 0;
		}
	}
}
