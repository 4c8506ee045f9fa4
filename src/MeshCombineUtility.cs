/*
 * Builds one new mesh from several meshes, or from one submesh of each, with every vertex moved
 * into a shared space by its instance's matrix. A first pass adds up vertex and index counts so
 * each output array is allocated once. Later passes walk the instances again with a running
 * offset, copying positions with colours, then normals, tangents, both UV sets and finally
 * indices. Null meshes are skipped in every pass. Indices become either one triangle list or, when
 * every submesh has a strip, one strip joined by degenerate indices.
 */
using UnityEngine;

public class MeshCombineUtility {
	/// <summary>
	/// One input: the mesh, which of its submeshes supplies the indices, and the matrix that takes
	/// its vertices into the combined space.
	/// </summary>
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}
	
	// This variant supports encoding triangle strips
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips) {

		// Find the total dimension of all the submeshes together
		int vertexCount = 0, triangleCount = 0, indexCount = 0;
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh) {
	            vertexCount += combine.mesh.vertexCount;
	            if (generateStrips) {
	                // Each strip after the first needs joining indices: 2 if the count so far is
	                // even and 3 if it is odd, so the next strip starts on an even index and keeps
	                // its winding. Example: strips of 5 and 4 give 5 + 3 + 4 = 12.
	                int stripLength = combine.mesh.GetTriangleStrip(combine.subMeshIndex).Length;
	                if (stripLength != 0) {
	                    if (indexCount != 0)
	                    {
	                        // Strips which are non-empty must have degenerates to them
	                        if ((indexCount&1) == 1)
	                            indexCount += 3;
	                        else
	                            indexCount += 2;
	                    }
	                    indexCount += stripLength;
	                }
	                else
	                {
	                    // No support for normals/tangents for non-trianges
	                    generateStrips = false;
	                }
	            }
	        }
		}
		
		if (!generateStrips) {
			foreach (MeshInstance combine in combines) {
				if (combine.mesh)
					triangleCount += combine.mesh.GetTriangles(combine.subMeshIndex).Length;
			}
		}
		
		Vector3[] vertices = new Vector3[vertexCount];
		Vector3[] normals = new Vector3[vertexCount];
		Vector4[] tangents = new Vector4[vertexCount];
		Color[] colors = new Color[vertexCount];
		Vector2[] uv = new Vector2[vertexCount];
		Vector2[] uv1 = new Vector2[vertexCount];
		int[] triangles = new int[triangleCount];
		int[] stripTriangles = new int[indexCount];
		
		int offset;
		
		offset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh) {
	   			Copy (combine.mesh.vertexCount, combine.mesh.vertices, vertices, ref offset, combine.transform, combine.mesh.colors, colors);
			}
		}
		
		offset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh) {
				Matrix4x4 t = combine.transform;
				// Normals use the inverse transpose so they stay perpendicular to the surface
				// under non-uniform scale, and CopyNormal renormalizes them.
				t = t.inverse.transpose;
	   			CopyNormal (combine.mesh.vertexCount, combine.mesh.normals, normals, ref offset,t);
			}
		}
		
		offset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh) {
				Matrix4x4 t = combine.transform;
				t = t.inverse.transpose;
				CopyTangents (combine.mesh.vertexCount, combine.mesh.tangents, tangents, ref offset,t);
			}
		}
		
		offset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh)
	   			Copy (combine.mesh.vertexCount, combine.mesh.uv, uv, ref offset);
		}
		
		offset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh) {
				// A mesh without a second UV set contributes its first set, so the combined uv2
				// has a value for every vertex.
				if (combine.mesh.uv2.Length > 0)
	   				Copy (combine.mesh.vertexCount, combine.mesh.uv2, uv1, ref offset);
				else if (combine.mesh.uv2.Length == 0)
					Copy (combine.mesh.vertexCount, combine.mesh.uv, uv1, ref offset);
			}
		}
		
		offset = 0;
		// triOffset counts the vertices placed by earlier meshes, and adding it to an index points
		// at that mesh's copy of the vertex. Example: after a 24-vertex mesh, index 0 of the next
		// mesh becomes 24.
		int triOffset = 0;
		int stripOffset = 0;
		foreach (MeshInstance combine in combines) {
			if (combine.mesh) {

	            if (generateStrips) {
	                int[] strip = combine.mesh.GetTriangleStrip(combine.subMeshIndex);
	                // The joining indices repeat the last index written and the first index of the
	                // new strip, which makes zero-area triangles.
	                if (stripOffset != 0) {
	                    // Add degenerates
	                    if ((stripOffset&1) == 1) {
	                        // Add 3 degenerates
	                        stripTriangles[stripOffset+0] = stripTriangles[stripOffset-1];
	                        stripTriangles[stripOffset+1] = strip[0] + triOffset;
	                        // Add extra degenerate to retain strip cw/ccw state
	                        stripTriangles[stripOffset+2] = strip[0] + triOffset;
	                        stripOffset += 3;
	                    } else {
	                        // Add 2 degenerates
	                        stripTriangles[stripOffset+0] = stripTriangles[stripOffset-1];
	                        stripTriangles[stripOffset+1] = strip[0] + triOffset;
	                        stripOffset += 2;
	                    }
	                }
	                for (int i = 0;i < strip.Length;i++)
	                    stripTriangles[stripOffset + i] = strip[i] + triOffset;
	                stripOffset += strip.Length;
	            }
	            else
	            {
					int[] tris = combine.mesh.GetTriangles(combine.subMeshIndex);
					for (int i = 0;i < tris.Length;i++)
						triangles[i + offset] = tris[i] + triOffset;
					// Here offset is reused as the write position in the triangle list.
					offset += tris.Length;
	            }

	            triOffset += combine.mesh.vertexCount;
	        }
		}
		// And the new mesh
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.uv2 = uv1;
		mesh.colors = colors;
		mesh.tangents = tangents;
		if (generateStrips)
			mesh.SetTriangleStrip(stripTriangles, 0);
		else
			mesh.triangles = triangles;
		
		return mesh;
			
	}
	
	static void Copy (int vertexcount, Vector3[] src, Vector3[] dst, ref int offset, Matrix4x4 transform, Color[] Csrc, Color[] Cdst)
	{
		for (int i = 0;i < src.Length;i++) {
			dst[i + offset] =  transform.MultiplyPoint (src[i]);
			if(Csrc.Length > 0){
				Cdst[i + offset] = Csrc[i];
			}
		}
		// The offset advances by the vertex count even when the colour source is empty, so every
		// channel stays lined up with the vertices.
		offset += vertexcount;
	}
	static void CopyNormal (int vertexcount, Vector3[] src, Vector3[] dst, ref int offset, Matrix4x4 transform)
	{
		for (int i = 0;i < src.Length;i++)
			dst[i + offset] = transform.MultiplyVector (src[i]).normalized;
		offset += vertexcount;
	}
	static void CopyTangents (int vertexcount, Vector4[] src, Vector4[] dst, ref int offset, Matrix4x4 transform)
	{
		for (int i = 0;i < src.Length;i++) {
			Vector4 t = src[i];
			Vector3 v = transform.MultiplyVector (new Vector3 (t.x, t.y, t.z)).normalized;
			dst[i + offset] = new Vector4 (v.x, v.y, v.z, t.w);
		}
		offset += vertexcount;
	}
	static void Copy (int vertexcount, Vector2[] src, Vector2[] dst, ref int offset)
	{
		for (int i = 0;i < src.Length;i++) {
			dst[i + offset] = src[i];
		}
		offset += vertexcount;
	}
	
}
