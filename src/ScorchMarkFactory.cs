using UnityEngine;

public class ScorchMarkFactory{
    // Lays a flat width x length quad with the given material just above the ground at point, on
    // the impact decal layer. A mark with a parent (a building's shadow) stays and turns with it;
    // one without (a shell's crater) fades away.
    public static GameObject CreateScorchMarkAt(Vector3 point, Material material, float width, float length, Transform parent = null)
    {
        GameObject mark = new GameObject("ScorchMark", typeof(MeshFilter), typeof(MeshRenderer));
        mark.layer = LayerController.impactDecalLayer;
        mark.transform.position = point + Vector3.up * 0.05f;
        float x = width * 0.5f, z = length * 0.5f;
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(-x, 0, -z), new Vector3(-x, 0, z), new Vector3(x, 0, z), new Vector3(x, 0, -z) };
        mesh.normals = new Vector3[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        ((MeshFilter)mark.GetComponent(typeof(MeshFilter))).mesh = mesh;
        mark.renderer.material = material;
        if (parent)
        {
            mark.transform.rotation = Quaternion.Euler(0, parent.eulerAngles.y, 0);
            mark.transform.parent = parent;
        }
        else
            mark.AddComponent(typeof(ScorchMarkFader));
        return mark;
    }
}
