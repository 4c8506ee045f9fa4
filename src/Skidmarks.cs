/*
 * Keeps a ring of 2048 mark sections and draws them as one mesh. A caller adds a mark, keeps the
 * returned index and passes it back to join the next mark. LateUpdate then turns each joined pair
 * into a quad, and once the ring is full the oldest sections are overwritten in place.
 */
using UnityEngine;

public class Skidmarks : MonoBehaviour {
    private const int maxMarks = 1024*2;
    private const float markWidth = 0.4f;
    private const float groundOffset = 0.05f;
    private markSection[] skidmarks;
    /// <summary>
    /// Count of filled sections, capped at maxMarks; LateUpdate reads only this many.
    /// </summary>
    private int numMarks;
    /// <summary>
    /// Next slot to write.
    /// </summary>
    private int indexShift;
    /// <summary>
    /// Set by AddSkidMark so that LateUpdate skips frames with no new marks.
    /// </summary>
    private bool updated;

    void Awake()
    {
        skidmarks = new markSection[maxMarks];
        for (int i = 0; i < maxMarks; i++)
        {
            skidmarks[i] = new markSection();
        }
        if (((MeshFilter)GetComponent(typeof(MeshFilter))).mesh == null)
        {
            ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = new Mesh();
        }
    }

    private class markSection
    {
        public Vector3 pos;
        public Vector3 normal;
        public Vector4 tangent;
        public Vector3 posl;
        public Vector3 posr;
        public float additionalWidth;
        public Vector3 xDir;
        public float intensity;
        /// <summary>
        /// Index of the previous section in the same trail, or -1 for a trail start, which gets no
        /// quad of its own.
        /// </summary>
        public int lastIndex;
    }

    // Writes a mark into the next section of the ring and returns its index. A mark joined to
    // lastIndex (-1 starts a trail) gets its edges across the direction of travel; the first mark
    // of a trail takes its edges from the second.
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float additionalWidth)
    {
        markSection curr = skidmarks[indexShift];
        curr.pos = pos + normal * groundOffset;
        curr.normal = normal;
        curr.intensity = Mathf.Clamp01(intensity);
        curr.lastIndex = lastIndex;
        curr.additionalWidth = additionalWidth;
        if (lastIndex != -1)
        {
            markSection last = skidmarks[lastIndex];
            // On flat ground, moving along +z with the normal up, the cross product of (0,0,1) and
            // (0,1,0) is (-1,0,0), which is sideways. If both positions coincide, the direction is
            // zero and the edges collapse onto the centre.
            curr.xDir = Vector3.Cross(curr.pos - last.pos, normal).normalized;
            curr.tangent = new Vector4(curr.xDir.x, curr.xDir.y, curr.xDir.z, 1);
            SetEdges(curr);
            if (last.lastIndex == -1)
            {
                last.xDir = curr.xDir;
                last.tangent = curr.tangent;
                SetEdges(last);
            }
        }
        int index = indexShift;
        // After slot 2047 the index wraps to 0 and overwrites the oldest section.
        indexShift = (indexShift + 1) % maxMarks;
        if (numMarks < maxMarks)
            numMarks++;
        updated = true;
        return index;
    }

    private void SetEdges(markSection mark)
    {
        // A width of 0.4 plus 0.1 extra gives a half-width of 0.25 on either side of the centre.
        Vector3 half = mark.xDir * (markWidth + mark.additionalWidth) * 0.5f;
        mark.posl = mark.pos + half;
        mark.posr = mark.pos - half;
    }

    // Rebuilds the mesh once a frame when marks were added: one quad from each joined mark's
    // previous mark to itself, its intensity as the alpha.
    void LateUpdate()
    {
        if (!updated)
            return;
        updated = false;
        int quads = 0;
        // The first pass counts joined sections so every array is sized exactly: 4 vertices and 6
        // indices per quad.
        for (int i = 0; i < numMarks; i++)
        {
            if (skidmarks[i].lastIndex != -1)
                quads++;
        }
        Vector3[] vertices = new Vector3[quads * 4];
        Vector3[] normals = new Vector3[quads * 4];
        Vector4[] tangents = new Vector4[quads * 4];
        Color[] colors = new Color[quads * 4];
        Vector2[] uvs = new Vector2[quads * 4];
        int[] triangles = new int[quads * 6];
        int v = 0, t = 0;
        for (int i = 0; i < numMarks; i++)
        {
            markSection curr = skidmarks[i];
            if (curr.lastIndex == -1)
                continue;
            markSection last = skidmarks[curr.lastIndex];
            vertices[v] = last.posl;
            vertices[v + 1] = last.posr;
            vertices[v + 2] = curr.posl;
            vertices[v + 3] = curr.posr;
            normals[v] = normals[v + 1] = last.normal;
            normals[v + 2] = normals[v + 3] = curr.normal;
            tangents[v] = tangents[v + 1] = last.tangent;
            tangents[v + 2] = tangents[v + 3] = curr.tangent;
            colors[v] = colors[v + 1] = new Color(0, 0, 0, last.intensity);
            colors[v + 2] = colors[v + 3] = new Color(0, 0, 0, curr.intensity);
            uvs[v] = new Vector2(0, 0);
            uvs[v + 1] = new Vector2(1, 0);
            uvs[v + 2] = new Vector2(0, 1);
            uvs[v + 3] = new Vector2(1, 1);
            // Two triangles, (last left, curr left, curr right) and (last left, curr right, last
            // right), span the strip between the two sections.
            triangles[t++] = v;
            triangles[t++] = v + 2;
            triangles[t++] = v + 3;
            triangles[t++] = v;
            triangles[t++] = v + 3;
            triangles[t++] = v + 1;
            v += 4;
        }
        Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        // Clearing first keeps the new triangle indices from being checked against the old vertex
        // count.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.tangents = tangents;
        mesh.colors = colors;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }
}
