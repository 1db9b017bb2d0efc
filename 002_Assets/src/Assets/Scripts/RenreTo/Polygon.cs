/*
 * Holds a ring of 2D points, each joined to the next and the last back to the first, and runs
 * geometry on it. That covers even-odd containment tests, cutting along a diagonal, recursive
 * triangulation built on Slice, PointAngle and Contains, segment-crossing checks for
 * self-intersection, separating-axis collision and sorting points by angle around a center. The
 * Points setter requires at least three points. Triangulate, Simplify and Remove change the point
 * list in place, and Triangulate first merges near-duplicate neighbors unless told not to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreTo {
    public class Polygon {
        /// <summary>
        /// The ring itself. The Points getter hands out this same list, so edits made through it
        /// change the polygon.
        /// </summary>
        protected List<Vector2> points;
        /// <summary>
        /// Tolerance shared by the segment test, the collision test, the near-duplicate merge and
        /// the collinearity check in Simplify.
        /// </summary>
        private static float DEFAULT_ACCURACY = 0.01f;

        public Polygon(List<Vector2> points) {
            // Copies the caller's list, so later edits to it do not reach this polygon; the Points
            // setter, by contrast, keeps the list it is given.
            Points = new List<Vector2>(points);	
        }

        public Polygon(List<Vector3> points)
        {
            List<Vector2> pointsList = new List<Vector2>();
            foreach (var item in points)
            {
                // Drops z; the setter below still requires three or more points.
                pointsList.Add(new Vector2(item.x, item.y));
            }
            Points = pointsList;
        }

        /// <summary>
        /// Finds where the lines through p1-p2 and p3-p4 meet, as fractions uaT along the first
        /// segment and ubT along the second. It reports a crossing only when both fractions lie at
        /// least 0.01 inside each end, so shared endpoints do not count. Example: (0,0)-(2,2)
        /// against (0,2)-(2,0) meet at (1,1) with uaT = ubT = 0.5, so the result is true.
        /// </summary>
        public static bool Intersects(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, bool includePoints ) {
            
            float dXa = p2.x - p1.x;
            float dYa = p2.y - p1.y;
            float dXb = p4.x - p3.x;
            float dYb = p4.y - p3.y;

            float uaT = 0.0f;
            float ubT = 0.0f;
            float ma = 0.0f;
            float mb = 0.0f;
            float mc = 0.0f;
            float md = 0.0f;
            float ua = 0.0f;
            float ub = 0.0f;

            // Both segments vertical, both horizontal, or either of zero length: treated as no
            // crossing.
            if ((dXa == 0 && dXb == 0) || (dYa == 0 && dYb == 0) || (dXa == 0 && dYa == 0) || (dXb == 0 && dYb == 0)) {
                return false;
            }
            // First segment vertical: the meeting x is p1.x, and its y comes from the second
            // line's slope and intercept.
            if (dXa == 0) {
                ua = p1.x;
                mb = (p4.y - p3.y) / (p4.x - p3.x);
                md = p3.y - mb * p3.x;
                uaT = mb * ua + md;
                uaT = (uaT - p1.y) / dYa;
                ubT = (ua - p3.x) / dXb;
            } else if (dXb == 0) {
                // Second segment vertical: the meeting x is p3.x, and its y comes from the first
                // line.
                ua = p3.x;
                ma = (p2.y - p1.y) / (p2.x - p1.x);
                mc = p1.y - ma * p1.x;
                ub = ma * ua + mc;
                uaT = (ua - p1.x) / dXa;
                ubT = (ub - p3.y) / dYb;
            } else {
                ma = (p2.y - p1.y) / (p2.x - p1.x);
                mb = (p4.y - p3.y) / (p4.x - p3.x);
                // Equal slopes mean parallel or overlapping lines, which are reported as no
                // crossing.
                if (mb == ma) {
                    return false;
                } else {
                    mc = p1.y - ma * p1.x;
                    md = p3.y - mb * p3.x;
                    // The x at which y = ma·x + mc equals y = mb·x + md.
                    ua = (mc - md) / (mb - ma);
                    uaT = ma * ua + mc;
                    uaT = (ua - p1.x) / dXa;
                    ubT = (ua - p3.x) / dXb;
                }
            }

            // includePoints only decides whether a fraction of exactly 0.01 or 0.99 still counts.
            if (includePoints) {
                return uaT >= DEFAULT_ACCURACY && uaT <= 1 - DEFAULT_ACCURACY && ubT >= DEFAULT_ACCURACY && ubT <= 1 - DEFAULT_ACCURACY;
            } else {
                return uaT > DEFAULT_ACCURACY && uaT < 1 - DEFAULT_ACCURACY && ubT > DEFAULT_ACCURACY && ubT < 1 - DEFAULT_ACCURACY;

            }

        }

		/// <summary>
		/// Reads orientation from the first corner only. The z of (p1 - p2) × (p3 - p2) is negative
		/// for a left turn, so (0,0), (1,0), (1,1) gives false, while a right turn or three points
		/// in a line gives true.
		/// </summary>
		public static bool FollowRightHandRule(List<Vector2> points) {
			if (points == null || points.Count < 3) {
				return false;
			}

			Vector2 p1 = points[0];
			Vector2 p2 = points[1];
			Vector2 p3 = points[2];

			return Vector3.Cross(p1 - p2, p3 - p2).z >= 0;
		}

		public List<Vector2> Points {
			get {
				return points;
			}

			set {
				// Rejects fewer than three points with ArgumentException and stores the given list
				// itself, not a copy.
				if (value == null || value.Count < 3) {
					throw new ArgumentException("At least three points are required to define a polygon");
				}
				points = value;
			}
		}

		public int Count {
			get {
				return points.Count;
			}
		}

		/// <summary>
		/// Never shrinks the ring below three points. It returns false in that case or when the
		/// point is absent, and otherwise removes the first equal occurrence.
		/// </summary>
		public bool Remove(Vector2 point) {
			if (points.Count > 3) {
				return points.Remove(point);
			}
			return false;
		}

		/// <summary>
		/// Even-odd ray test toward negative x: each edge from points[j] to points[i] that spans
		/// point.y flips the result when it crosses that row left of the point. Horizontal edges
		/// never flip it, and a crossing exactly at point.x counts only on the edge ending at the
		/// last point. Example: for the square (0,0), (0,2), (2,2), (2,0) and point (1,1), only the
		/// left edge crosses to the left, so the result is true.
		/// </summary>
		public bool Contains(Vector2 point) {
			bool result = false;
			for (int i = 0, j = points.Count - 1; i < points.Count; j = i++) {
				Vector2 p1 = points[j];
				Vector2 p2 = points[i];
				bool b = (p1.y >= point.y) != (p2.y >= point.y) && !(p2.y == p1.y);
				float intersectX = (p1.x - p2.x) * (point.y - p2.y) / (p1.y - p2.y) + p2.x;
				if (b) {
					if (point.x > intersectX || (point.x == intersectX && i + 1 == points.Count)) {
						result = !result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same even-odd test, but y &gt; point.y decides which side an end lies on. A crossing
		/// exactly at point.x counts on every edge except the one ending at the last point.
		/// </summary>
		public bool ContainsExtended(Vector2 point) {
			bool result = false;
			for (int i = 0, j = points.Count - 1; i < points.Count; j = i++) {
				Vector2 p1 = points[j];
				Vector2 p2 = points[i];
				bool b = (p1.y > point.y) == (p2.y > point.y);
				float intersectX = (p1.x - p2.x) * (point.y - p2.y) / (p1.y - p2.y) + p2.x;
				if (!b) {
					if ((point.x >= intersectX && i +1 < points.Count) || (point.x > intersectX && i + 1 == points.Count)) {
						result = !result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Cuts the ring along the diagonal between the two indexes into two rings that both keep
		/// the diagonal's endpoints. Equal or neighboring indexes are checked first and give an
		/// empty list; after that, an index out of range gives a list holding only this polygon.
		/// Example with six points: (1, 4) gives p0, p1, p4, p5 and p1, p2, p3, p4; (0, 3) gives
		/// p0, p1, p2, p3 and p0, p3, p4, p5.
		/// </summary>
		public List<Polygon> Slice(int index1, int index2) {

			if (index1 == index2 || (index1 + 1) % points.Count == index2 ||  (index2 + 1) % points.Count == index1) {
				return new List<Polygon>();
			}

			// Orders the pair so the copy-and-remove steps below can work front to back.
			if (index1 > index2) {
				int temp = index1;
				index1 = index2;
				index2 = temp;
			}

			if (index1 < 0 || index1 >= points.Count) {
				return new List<Polygon>() { this };
			}

			if (index2 < 0 || index2 >= points.Count) {
				return new List<Polygon>() { this };
			}

			if (Mathf.Abs(index1 - index2) == 1 || (index1 == 0 && index2 == points.Count - 1)) {
				return new List<Polygon>() { this };
			}

			List<Vector2> slicedPoints = new List<Vector2>();
			List<Vector2> aux = new List<Vector2>(points) ;
			// The first ring takes points up to index1, then from index2 to the end; aux keeps
			// index1 through index2 once both sides are trimmed.
			if (index1 > 0) {
				slicedPoints.AddRange(aux.GetRange(0, index1 + 1));
				aux.RemoveRange(0, index1);
				// index2 now counts from the start of the trimmed aux, where points[index1] sits
				// at 0.
				index2 -= index1;
				slicedPoints.AddRange(aux.GetRange(index2, aux.Count - index2));
				if (index2 < aux.Count - 1) {
					aux.RemoveRange(index2 + 1, aux.Count - index2 - 1);
				}
			} else  {
				// index1 is 0 here: the first ring is points 0 to index2, and aux drops only the
				// points strictly between them.
				slicedPoints.AddRange(points.GetRange(0, index2 + 1));
				aux.RemoveRange(1, index2 - 1);
			}

			return new List<Polygon>() { new Polygon(slicedPoints), new Polygon(aux) };
		}

		public List<Polygon> Triangulate() {
			return Triangulate(true);
		}

		/// <summary>
		/// Finds a corner under 180°. If no other vertex lies in the triangle it forms with its two
		/// neighbors, that triangle is cut off; otherwise the ring is cut from the corner to the
		/// inside vertex farthest from the triangle's open side. Each piece is triangulated again
		/// and all the triangles are collected. It expects clockwise order, in which PointAngle
		/// gives interior angles.
		/// </summary>
		public List<Polygon> Triangulate(bool simplify) {
			if (Count <= 3) {
				return new List<Polygon>() { this };
			}

			// Merges near-duplicate neighbors in place, changing this polygon's own points.
			if (simplify) {
				FixPolygon();
			}

			List<Polygon> triangles = new List<Polygon>();

			int index = 0;
			// Tests indexes up to Count - 2 for a corner under 180°; if none qualifies, index ends
			// at Count - 1.
			while (index < points.Count - 1) {
				float angle = PointAngle(index);
				if (angle < 180) {
					break;
				}
				index++;
			}

			List<Vector2> triangle = new List<Vector2>();
			// The triangle of points index, index + 1 and index + 2, wrapping past the end.
			for (int i = 0, j = index; i < 3; i++) {
				triangle.Add(points[j]);
				j = (j + 1) % points.Count;
			}

			Polygon triPolygon = new Polygon(triangle);
			bool isEmpty = true;
			// A vertex inside the candidate triangle rules out cutting it off directly.
			for (int i = 0; i < points.Count; i++) {
				if (i < index || i > index + 2) {
					if (triPolygon.Contains(points[i])) {
						isEmpty = false;
						break;
					}
				}
			}

			if (isEmpty) {
				// Cuts along index to index + 2, which splits off the triangle itself and leaves
				// the remaining ring.
				List<Polygon> sliced = Slice(index, (index + 2) % points.Count);
				foreach (Polygon p in sliced) {
					triangles.AddRange(p.Triangulate());
				}
			} else {
				// Among the vertices inside the triangle, picks the one farthest from the line
				// through points[index] and points[index + 2], then cuts from the corner at index
				// + 1 to it.
				int maxIndex = 0;
				float maxDistance = -1;
				Vector2 p2 = points[index];
				Vector2 p3 = points[(index + 2) % points.Count];
				for (int i = 0; i < points.Count; i++) {
					if (i < index || i > index + 2) {
						if (triPolygon.Contains(points[i])) {
							Vector2 p = points[i] ;
							float distance = 0;
							if (p3.x != p2.x) {
								float a = (p3.y - p2.y) / (p3.x - p2.x);
								// Point-to-line distance for y = a·x + (p2.y - a·p2.x); a vertical
								// line uses the x gap instead.
								distance = Mathf.Abs(a * p.x - p.y + p2.y - p2.x * a) / Mathf.Sqrt(a * a + 1);
							} else {
								distance = Mathf.Abs(p.x - p2.x);
							}
							if (distance > maxDistance) {
								maxDistance = distance;
								maxIndex = i;
							}
						}
					}
				}

                int index1 = (index + 1) % points.Count;
                int index2 = maxIndex;

				// A cut to a neighbor of the corner cannot split the ring, so it is reported as an
				// orientation error.
				if ((index1 + 1) % points.Count == index2 || (index2 + 1) % points.Count == index1) {
					throw new Exception("Illegal polygon! Must be clockwise oriented.");
				}

				List<Polygon> sliced = Slice((index + 1) % points.Count, maxIndex);
				foreach (Polygon p in sliced) {
					triangles.AddRange(p.Triangulate());
				}
			}

			return triangles;
		}

		/// <summary>
		/// Angle at points[index + 1], turning counterclockwise from the edge back to points[index]
		/// to the edge on to points[index + 2], from 0 to 360 degrees. For a clockwise ring this is
		/// the interior angle. Example: in the square (0,0), (0,2), (2,2), (2,0), PointAngle(0)
		/// measures the corner at (0,2), where u points at 0° and v at 270°, so 0 - 270 + 360 = 90.
		/// </summary>
		public float PointAngle(int index) {
			Vector2 p = points[index];
			Vector2 p1 = points[(index + 1) % points.Count];
			Vector2 p2 = points[(index + 2) % points.Count];
			Vector2 u = p2 - p1;
			Vector2 v = p - p1;

			// Vector2.Angle only returns 0 to 180, so directions below the x axis are mapped to
			// 180 to 360.
			float angleU = Vector2.Angle(u, Vector2.right);
			if (u.y < 0) {
				angleU = 360 - angleU;
			}
			float angleV = Vector2.Angle(v, Vector2.right);
			if (v.y < 0) {
				angleV = 360 - angleV;
			}
			float angleT = angleU - angleV;
			if (angleT < 0) {
				angleT = 360 + angleT;
			}

			return angleT;
		}

		/// <summary>
		/// Looks up the point and measures the angle at it by starting from its predecessor;
		/// returns 0 when the point is absent.
		/// </summary>
		public float PointAngle(Vector2 point) {
			int index = points.IndexOf(point);
			if (index >= 0) {
				index = (index > 0) ? index - 1 : points.Count - 1;
				return PointAngle(index);
			}
			return 0;
		}
			        
		/// <summary>
		/// Middle of the axis-aligned bounding box, not the area centroid: (0,0), (4,0), (0,2) give
		/// (2,1).
		/// </summary>
		public Vector2 GetCenter() {
			Vector2 min = new Vector2(Mathf.Infinity, Mathf.Infinity);
			Vector2 max = new Vector2(Mathf.NegativeInfinity, Mathf.NegativeInfinity);

			foreach (Vector2 point in points) {
				if (point.x < min.x) {
					min.x = point.x;
				}
				if (point.x > max.x) {
					max.x = point.x;
				}
				if (point.y < min.y) {
					min.y = point.y;
				}
				if (point.y > max.y) {
					max.y = point.y;
				}
			}

			return (min + max) / 2;
		}

        /// <summary>
        /// Reports true when an edge i properly crosses an edge j, for j from i + 2 up to the last.
        /// With a positive offset, edge i is first lengthened by offset at both ends, so
        /// near-misses at its ends also count.
        /// </summary>
        public bool IsComplex(float offset)
        {
            for (int i = 0; i < points.Count - 2; i++)
            {
                Vector2 p1 = points[i];
                Vector2 p2 = points[(i + 1) % points.Count];
                if (offset > 0)
                { 
                    Vector2 ur = (p2 - p1).normalized  * offset;
                    p2 = p2 + ur;
                    p1 = p1 - ur;
                }

                for (int j = (i + 2) % points.Count; j < points.Count; j++) {
                    Vector2 p3 = points[j];
                    Vector2 p4 = points[(j+ 1) % points.Count];
                    if (Intersects(p1, p2, p3, p4, false)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsComplex() {
            return IsComplex(0);
        }

        /// <summary>
        /// Separating-axis test: every edge normal of both polygons is tried as an axis. If on any
        /// axis the two projections fail to overlap by more than 0.01, the polygons count as apart,
        /// so touching or barely overlapping polygons return false.
        /// </summary>
        public bool Collide(Polygon other) {

            for (int i = 0; i < points.Count; i++) {
                Vector2 p = points[i];
                Vector2 p1 = points[(i + 1) % points.Count];
                Vector2 u = p1 - p;
                Vector2 v = new Vector2(-u.y, u.x).normalized;

                float minA = 0;
                float maxA = 0;
                float minB = 0;
                float maxB = 0;
                Project(v, this, ref minA, ref maxA);
                Project(v, other, ref minB, ref maxB);
                // Example: projections [0, 2] and [1.995, 3] give -0.005, which is above -0.01, so
                // this axis separates them.
                if (IntervalDistance(minA, maxA, minB, maxB) > -DEFAULT_ACCURACY) {
                    return false;
                }
            }

            for (int i = 0; i < other.points.Count; i++) {
                Vector2 p = other.points[i];
                Vector2 p1 = other.points[(i + 1) % other.points.Count];
                Vector2 u = p1 - p;
                Vector2 v = new Vector2(-u.y, u.x).normalized;

                float minA = 0; 
                float maxA = 0;
                float minB = 0;
                float maxB = 0;
                Project(v, this, ref minA, ref maxA);
                Project(v, other, ref minB, ref maxB);
                if (IntervalDistance(minA, maxA, minB, maxB) > -DEFAULT_ACCURACY) {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Sets min and max to the smallest and largest dot product of the polygon's points with
        /// the axis. The axis passed here is unit length, so these are distances along it.
        /// </summary>
        public void Project(Vector2 axis, Polygon polygon, ref float min, ref float max) {
            float dotProduct = Vector2.Dot(axis, polygon.Points[0]);
            min = dotProduct; 												// set min and max to the distance given by the first point
            max = dotProduct;
            for (int i = 0; i < polygon.Points.Count; i++) { 				// check the dot product against all other points to find the true extents of the polygons
                dotProduct = Vector2.Dot(polygon.Points[i], axis);
                if (dotProduct < min) {
                    min = dotProduct;
                } else if (dotProduct > max) {
                    max = dotProduct;
                }
            }
        }
       

        /// <summary>
        /// Negative when the intervals overlap: [0, 2] and [1, 3] give -1, while [3, 5] and [0, 1]
        /// give 2.
        /// </summary>
        float IntervalDistance(float minA, float maxA, float minB, float maxB) {
            if (minA < minB) {
                return minB - maxA;
            }
            return minA - maxB;
        }

		/// <summary>
		/// Example output: Polygon[3]( (0, 0), (1, 0), (0, 1) ), where the Substring drops the last
		/// comma.
		/// </summary>
		public override string ToString() {
			string result = "Polygon[" + points.Count + "](";
			foreach (Vector2 p in points) {
				result += " (" + p.x + ", " + p.y + "),";
			}
			if (points.Count > 0) {
				result = result.Substring(0, result.Length - 1);
			}
			result += " )";
			return result;
		}

		/// <summary>
		/// Orders points counterclockwise by their angle around center in the x-y plane, from 0 up
		/// to just under 2π starting at the positive x axis; z plays no part in the key. The
		/// comparer never reports equal keys, so points at the same angle are all kept and Add does
		/// not throw. Example around the origin: (1,1) gets π/4, (-1,0) π, (0,-1) 3π/2 and (1,-1)
		/// 7π/4.
		/// </summary>
		public static List<Vector3> SortAntiClockwise(Vector3 center, List<Vector3> vectors) {
			SortedDictionary<float, Vector3> sortedDict = new SortedDictionary<float, Vector3>(Comparer<float>.Create((a, b) => a < b ? -1 : 1));
			foreach (Vector3 p in vectors) {
				Vector3 c = p - center;
                if (c.x > 0 && c.y >= 0)
                {
                    sortedDict.Add(Mathf.Atan(c.y / c.x), p);
                }
                else if (c.x > 0 && c.y < 0)
                {
                    sortedDict.Add(Mathf.Atan(c.y / c.x) + 2 * Mathf.PI, p);
                }
                else if (c.x == 0 && c.y >= 0)
                {
                    // A point at the center itself also lands here, at π/2.
                    sortedDict.Add(Mathf.PI / 2, p);
                }
                else if (c.x == 0 && c.y < 0)
                {
                    sortedDict.Add(3 * Mathf.PI / 2, p);
                }
                else if (c.x < 0)
                {
                    sortedDict.Add(Mathf.PI + Mathf.Atan(c.y / c.x), p);
                }
			}
			return new List<Vector3>(sortedDict.Values);
		}

		/// <summary>
		/// Descending angle: the anticlockwise order reversed.
		/// </summary>
		public static List<Vector3> SortClockwise(Vector3 center, List<Vector3> vectors) {
			List<Vector3> sorted = SortAntiClockwise(center, vectors);
			sorted.Reverse();
			return sorted;
		}

		/// <summary>
		/// Uses the middle of the points' bounding box as the center.
		/// </summary>
		public static List<Vector3> SortClockwise(List<Vector3> vectors) {
			float minX = Mathf.Infinity;
			float minY = Mathf.Infinity;
			float minZ = Mathf.Infinity;
			float maxX = Mathf.NegativeInfinity;
			float maxY = Mathf.NegativeInfinity;
			float maxZ = Mathf.NegativeInfinity;
			foreach (Vector3 v in vectors) {
				minX = Mathf.Min(minX, v.x);
				maxX = Mathf.Max(maxX, v.x);
				minY = Mathf.Min(minY, v.y);
				maxY = Mathf.Max(maxY, v.y);
				minZ = Mathf.Min(minZ, v.z);
				maxZ = Mathf.Max(maxZ, v.z);
			}
			Vector3 center = new Vector3((maxX + minX) / 2, (maxY + minY) / 2, (maxZ + minZ) / 2);
			List<Vector3> sorted = SortAntiClockwise(center, vectors);
			sorted.Reverse();
			return sorted;
		}

		/// <summary>
		/// Walks the ring, including the pair from last to first, and removes a neighbor lying
		/// within DEFAULT_ACCURACY in both x and y. Stepping i back retests the same point against
		/// its new neighbor, and List.Remove drops the first point equal to that neighbor.
		/// </summary>
		private void FixPolygon() {
			for (int i = 0; i < points.Count; i++) {
				Vector2 p1 = points[i];
				Vector2 p2 = points[(i + 1) % points.Count];
				if (Approximately(p1, p2, DEFAULT_ACCURACY)) { 
					points.Remove(p2);
					i--;
				}
			}
		}

		/// <summary>
		/// Removes, in place, each point where the incoming and outgoing edges are nearly in line,
		/// meaning the z of their cross product is under 0.01 in size; that size also grows with
		/// edge length. Example: (0,0), (1,0.001), (2,0) give -0.002 at the middle point, so it is
		/// removed. Returns this polygon so calls can chain.
		/// </summary>
		public Polygon Simplify() {
			for (int i = 0; i < points.Count; i++) {
				Vector2 p0 = points[i == 0 ? points.Count - 1 : i - 1];
				Vector2 p1 = points[i];
				Vector2 p2 = points[(i + 1) % points.Count];
				if (Mathf.Abs(Vector3.Cross(p1 - p0, p2 - p1).z) < DEFAULT_ACCURACY) {
					points.Remove(p1);
					i--;
				}
			}
			return this;
		}

		/// <summary>
		/// Inclusive per-axis tolerance, which is a square box rather than a distance.
		/// </summary>
		private bool Approximately(Vector2 v1, Vector2 v2, float accuracy) {
			return Mathf.Abs(v1.x - v2.x) <= accuracy && Mathf.Abs(v1.y - v2.y) <= accuracy;
		}

    }
}
