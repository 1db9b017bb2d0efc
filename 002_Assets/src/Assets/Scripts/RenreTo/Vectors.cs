/*
 * Static helpers for how far a point lies from the line through two others, and for the combined
 * sign of a vector's components.
 */
using UnityEngine;

namespace RenreTo {
	public class Vectors {
		public Vectors() {
		}

		public static float Distance(Vector2 p, Vector2 p1, Vector2 p2) {
			Vector3 _p = new Vector3(p.x, p.y, 0);
			Vector3 _p1 = new Vector3(p1.x, p1.y, 0);
			Vector3 _p2 = new Vector3(p2.x, p2.y, 0);
			// Cross product length over base length gives the distance to the infinite line: p
			// (0,1), p1 (0,0), p2 (2,0) give 2 / 2 = 1.
			return Vector3.Cross(_p - _p1, _p - _p2).magnitude / (_p2 - _p1).magnitude;
		}

		public static float Distance (Vector3 p, Vector3 p1, Vector3 p2) {
			return Vector3.Cross(p - p1, p - p2).magnitude / (p2 - p1).magnitude;
		}

		public static float SignedDistance2D (Vector3 p, Vector3 p1, Vector3 p2) {
			// For a vertical line, returns the x gap, which is positive when p lies left of the
			// line.
			if (p2.x - p1.x == 0) {
				return p2.x - p.x;
			}
			float a = (p2.y - p1.y) / (p2.x - p1.x);
			float c = p2.y - a * p2.x;
			// Positive when p lies below the line y = a·x + c.
			return (a * p.x - p.y + c) / Mathf.Sqrt(Mathf.Pow(a, 2) + 1);
		}

		public static float Sign(Vector3 p) {
			// Zero components count as positive: (-2, 0, 3) gives -1.
			return Mathf.Sign((p.x == 0 ? 1 : p.x) * (p.y == 0 ? 1 : p.y) * (p.z == 0 ? 1 : p.z));
		}

	}
}
