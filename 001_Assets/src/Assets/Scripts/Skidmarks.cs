/*
 * Builds skidmark meshes. Each owner calling AddSkidmark gets a child object with its own mesh and
 * a ring buffer of maxMarks sections. Each call stores one section and returns its running index,
 * which the caller passes back as lastIndex to extend the strip, or -1 to start a new one.
 * LateUpdate rebuilds the mesh of each owner that changed, with one quad per section and its
 * predecessor. Start must run before the first AddSkidmark so the material exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skidmarks : MonoBehaviour {
	/// <summary>
	/// One point of a strip; lastIndex holds the running index of the previous point, or -1 at a
	/// strip start.
	/// </summary>
	private class MarkSectionInfo {
		public float intensity = 0.0f;
		public int lastIndex = 0;
		
		public Vector3 position = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 positionLeft = Vector3.zero;
		public Vector3 positionRight = Vector3.zero;
	};
	
	private class SkidmarksInfo {			
		public Skidmarks.MarkSectionInfo[] marks;
		public int markCount = 0;
		public bool updated = false;
		public MeshFilter filter;
		
		/// <summary>
		/// Reuses the parent's MeshFilter and MeshRenderer when present and adds them otherwise.
		/// </summary>
		public SkidmarksInfo(GameObject parent, int maxMarks, Material m) {
			marks = new Skidmarks.MarkSectionInfo[maxMarks];
			
			for(int i = 0; i < maxMarks; i++) {
				marks[i] = new Skidmarks.MarkSectionInfo();
			}
			
			markCount = 0;
			updated = false;
			
			filter = parent.GetComponent<MeshFilter>();
			if(filter == null) {
				filter = parent.AddComponent<MeshFilter>();
			}
			
			if(filter.mesh == null) {
				filter.mesh = new Mesh();
			}
			
			MeshRenderer renderer = parent.GetComponent<MeshRenderer>();
			if(renderer == null) {
				renderer = parent.AddComponent<MeshRenderer>();
			}
			renderer.sharedMaterial = m;
		}
	};
	
	// Custom skidmark texture
	public Texture2D skidmarkTexture;
	
	// Skidmarks material
	private Material skidmarkMaterial;
	
	// Maximum number of skidmarks per owner
	public int maxMarks = 1024;
	public float markWidth = 0.3f;
	public float groundOffset = 0.02f;
	
	private Dictionary<Object, SkidmarksInfo> skidmarks = new Dictionary<Object, SkidmarksInfo>();

	// Initialization
	void Start () {
		// Vertices are colored black with alpha taken from intensity, so this material's shader
		// uses vertex colors.
		skidmarkMaterial = new Material(Shader.Find("Mobile/Transparent/Vertex Color"));
		skidmarkMaterial.mainTexture = skidmarkTexture;
	}
	
	// Late update is called once per frame
	void LateUpdate () {
		foreach (SkidmarksInfo info in skidmarks.Values) {
			if(!info.updated) continue;
			
			info.updated = false;
			Mesh m			= info.filter.mesh;
			m.Clear();
			
			int quadCount	= 0;
			// Counts the drawable sections first to size the arrays. Only filled slots count, and
			// only if their predecessor index is above markCount - maxMarks. With markCount 1030
			// and maxMarks 1024, slots 0–5 already hold indices 1024–1029.
			for(int i = 0; i < info.markCount && i < maxMarks; i++)
				if(info.marks[i].lastIndex != -1 && info.marks[i].lastIndex > info.markCount - maxMarks)
					quadCount++;

			// Each quad needs four vertices and six triangle indices, so 3 quads give 12 vertices
			// and 18 indices.
			Vector3[] vertices	= new Vector3[quadCount << 2];
			Vector3[] normals	= new Vector3[quadCount << 2];
			Vector4[] tangents	= new Vector4[quadCount << 2];
			Color[] colors		= new Color[quadCount << 2];
			Vector2[] uvs		= new Vector2[quadCount << 2];
			int[] triangles		= new int[(quadCount << 2) + (quadCount << 1)];
			
			quadCount = 0;
			for(int i = 0; i < info.markCount && i < maxMarks; i++) {
				if(info.marks[i].lastIndex != -1 && info.marks[i].lastIndex > info.markCount - maxMarks) {					
					int i0 = quadCount << 2;
					int i1 = (quadCount << 2) + (quadCount << 1);
					
					Skidmarks.MarkSectionInfo current = info.marks[i];
					// Modulo maps the predecessor's running index to its slot in the ring buffer.
					Skidmarks.MarkSectionInfo last = info.marks[(current.lastIndex) % maxMarks];
					
					vertices[i0 + 0] = last.positionLeft;
					vertices[i0 + 1] = last.positionRight;
					vertices[i0 + 2] = current.positionLeft;
					vertices[i0 + 3] = current.positionRight;

					normals[i0 + 0] = last.normal;
					normals[i0 + 1] = last.normal;
					normals[i0 + 2] = current.normal;
					normals[i0 + 3] = current.normal;
					
					tangents[i0 + 0] = last.tangent;
					tangents[i0 + 1] = last.tangent;
					tangents[i0 + 2] = current.tangent;
					tangents[i0 + 3] = current.tangent;
	
					colors[i0 + 0] = new Color(0.0f, 0.0f, 0.0f, last.intensity);
					colors[i0 + 1] = new Color(0.0f, 0.0f, 0.0f, last.intensity);
					colors[i0 + 2] = new Color(0.0f, 0.0f, 0.0f, current.intensity);
					colors[i0 + 3] = new Color(0.0f, 0.0f, 0.0f, current.intensity);
					
					uvs[i0 + 0] = new Vector2(0.0f, 0.0f);
					uvs[i0 + 1] = new Vector2(1.0f, 0.0f);
					uvs[i0 + 2] = new Vector2(0.0f, 1.0f);
					uvs[i0 + 3] = new Vector2(1.0f, 1.0f);

					// Two triangles, (0,2,1) and (2,3,1), span the quad from the predecessor's
					// edge to the current edge.
					triangles[i1 + 0]	= i0 + 0;
					triangles[i1 + 2]	= i0 + 1;
					triangles[i1 + 1]	= i0 + 2;
					
					triangles[i1 + 3]	= i0 + 2;
					triangles[i1 + 5]	= i0 + 1;
					triangles[i1 + 4]	= i0 + 3;
					
					quadCount++;
				}
			}
			
			m.vertices	= vertices;
			m.normals	= normals;
			m.tangents	= tangents;
			m.triangles	= triangles;
			m.colors	= colors;
			m.uv		= uvs;
		}
	}
	
	// Add skidmark
	public int AddSkidmark(Object owner, Vector3 position, Vector3 normal, float intensity, int lastIndex) {
		SkidmarksInfo info;
		// The first mark from an owner creates its child object, placed at the world origin
		// without rotation before parenting.
		if(!skidmarks.ContainsKey(owner)) {			
			GameObject parent = new GameObject(owner.name + "_skidmarks");
			parent.transform.position		= Vector3.zero;
			parent.transform.eulerAngles	= Vector3.zero;
			parent.transform.parent			= transform;
			info = new SkidmarksInfo(parent, maxMarks, skidmarkMaterial);
			skidmarks.Add(owner, info);
		}
		info = skidmarks[owner];
				
		intensity				= Mathf.Clamp01(intensity);
		Skidmarks.MarkSectionInfo current		= info.marks[info.markCount % maxMarks];
		current.position		= position + normal * groundOffset;
		current.normal			= normal;
		// A strip start gets zero intensity, so each strip fades in from transparent.
		current.intensity		= lastIndex == -1 ? 0.0f : intensity;
		current.lastIndex		= lastIndex;
		
		if(lastIndex != -1) {
			Skidmarks.MarkSectionInfo last		= info.marks[(lastIndex) % maxMarks];
			
			// The cross product of the step and the surface normal gives the sideways direction,
			// and half of markWidth is laid out on each side.
			Vector3 diff		= current.position - last.position;
	        Vector3 meanVariance = Vector3.Cross(diff, normal).normalized;
			
			// A zero step, or one along the normal, has no sideways direction. The strip is broken
			// here, and both ends are made invisible.
			if(meanVariance == Vector3.zero) {
				current.lastIndex = -1;
				current.intensity = 0.0f;
				last.intensity = 0.0f;
			} else {
				current.positionLeft = current.position + meanVariance * (markWidth * 0.5f);
				current.positionRight = current.position - meanVariance * (markWidth * 0.5f);
				current.tangent = new Vector4(meanVariance.x, meanVariance.y, meanVariance.z, 1.0f);
			
				// A predecessor that started the strip never got edges or a tangent, so it
				// receives them here.
				if(last.lastIndex == -1) {
					last.tangent = current.tangent;
					last.positionLeft = current.position + meanVariance * (markWidth * 0.5f);
					last.positionRight = current.position - meanVariance * (markWidth * 0.5f);
				}
			}
		}
		
		info.markCount++;
		info.updated = true;
		
		// Returns the running index rather than the slot, so staleness can still be judged after
		// the buffer wraps around.
		return info.markCount - 1;
	}
}
