/*
 * Builds flat Unity meshes from polygons. A polygon is triangulated, its points become vertices at
 * one fixed z, and the triangles are indexed back into that point list. Further meshes can be
 * merged into a MeshFilter's mesh by shifting their indices, and planar UVs are then derived from
 * the mesh bounds. A separate helper offsets a closed clockwise outline along its corner
 * bisectors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenreTo {

	public class MeshUtils
	{
		public static Mesh BuildMesh (Polygon polygon, float z)
		{
			// Simplification is on by default.
			return BuildMesh(polygon, z, true);
		}
		
		public static Mesh BuildMesh (Polygon polygon, float z, bool simplify)
		{
			Mesh mesh = new Mesh ();
	
			// triangulation
			List<Polygon> triangles = polygon.Triangulate(simplify);

			// mesh vertices
			Vector3[] vertices = new Vector3[polygon.Points.Count];
			for(int i = 0; i < polygon.Points.Count; i++) {
				Vector3 vertice = (Vector3) (polygon.Points[i]);
				vertice.z = z;
				vertices[i] = vertice; // z value
			}
			// mesh triangles
			int j = 0;
			int[] triangleIndexes = new int[3 * triangles.Count];
			foreach(Polygon triangle in triangles) {
	       		// Corners are mapped to vertices by equality lookup in the polygon's point list;
	       		// when two points are equal, both map to the first one's index.
	       		triangleIndexes[j] = polygon.Points.IndexOf(triangle.Points[0]);
	       		triangleIndexes[j+1] = polygon.Points.IndexOf(triangle.Points[1]);
	       		triangleIndexes[j+2] = polygon.Points.IndexOf(triangle.Points[2]);
	       		j += 3;
			}
	
			mesh.vertices = vertices;
			mesh.triangles = triangleIndexes;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			
			return mesh;
		}
		
		public static void AddMesh (MeshFilter filter, Mesh mesh)
		{
			// A missing or empty mesh is simply replaced by the new mesh instead of merged with
			// it.
			if (filter.mesh == null || filter.mesh.triangles.Length == 0) {
				filter.mesh = mesh;
			} else {
				// Each incoming index is shifted by the existing vertex count; e.g. with 4
				// existing vertices, an incoming triangle (0,1,2) becomes (4,5,6).
				int k = filter.mesh.vertices.Length;
				List<Vector3> vertices = new List<Vector3>(filter.mesh.vertices);
				vertices.AddRange(mesh.vertices);
				
				List<int> triangles = new List<int>(filter.mesh.triangles);
				foreach(int triangle in mesh.triangles) {
					triangles.Add(triangle+k);
				}

				filter.mesh.vertices = vertices.ToArray();
				filter.mesh.triangles = triangles.ToArray();
				
				filter.mesh.RecalculateBounds();
				filter.mesh.RecalculateNormals();
			}
		}
		
		public static List<Vector2> GetOutline (List<Vector2> clockwiseNodes, float offset)
		{
			List<Vector2> outline = new List<Vector2>();
			
			for(int i = 0; i < clockwiseNodes.Count; i++) {
				// Neighbours wrap around, so the first node uses the last node as its predecessor.
				Vector3 prev = (Vector3) clockwiseNodes[i > 0 ? i - 1 : clockwiseNodes.Count - 1];
				Vector3 node = (Vector3) clockwiseNodes[i];
				Vector3 next = (Vector3) clockwiseNodes[(i + 1) % clockwiseNodes.Count];
				
				Vector3 direction1 = (node - prev).normalized;
				Vector3 direction2 = (next - node).normalized;
				
				// Crossing each edge direction with the forward axis gives its perpendicular in
				// the XY plane, and the normalized sum moves the node exactly offset along the
				// corner bisector. For the clockwise square (0,0),(0,1),(1,1),(1,0) with offset
				// 0.1, node (0,1) moves inward to about (0.071,0.929). A corner that doubles
				// straight back sums to zero, and its node stays in place.
				Vector3 up1 = Vector3.Cross(direction1, Vector3.forward);
				Vector3 up2 = Vector3.Cross(direction2, Vector3.forward);
				
				Vector3 coordinate = (up1 + up2).normalized;
				outline.Add((Vector2) (node + coordinate * offset));
			}
			
			return outline;
		}
		public static void RebuildUV (MeshFilter meshFilter, bool inverse)
		{
			Vector3 min = meshFilter.mesh.bounds.min;
			Vector3 max = meshFilter.mesh.bounds.max;
			
			// U and V run from 0 at the bounds minimum to a quarter of the bounds size at the
			// maximum, so a repeating texture tiles once per 4 units; e.g. a mesh 8 units wide
			// gets U from 0 to 2. Zero extent in X or Y divides 0 by 0 and gives NaN.
			Vector2 scale = (Vector2) (meshFilter.mesh.bounds.size * 0.25f);
			
			Vector2[] uv = new Vector2[meshFilter.mesh.vertexCount];
			for(int i = 0; i < meshFilter.mesh.vertexCount; i++) {
				float u = scale.x * (meshFilter.mesh.vertices[i].x - min.x) / (max.x - min.x);
				float v = scale.y * (meshFilter.mesh.vertices[i].y - min.y) / (max.y - min.y);
				
				// inverse swaps the axes, mapping Y to U and X to V.
				uv[i] = new Vector2(inverse ? v : u , inverse ? u : v);          
			}
			
			meshFilter.mesh.uv = uv;
		}
	}

}
