using UnityEngine;

public class Skidmarks : MonoBehaviour {
    private const int maxMarks = 1024*2;
    private const float markWidth = 0.4f;
    private const float groundOffset = 0.05f;
    private Skidmarks.markSection[] skidmarks;
    private int numMarks;
    private int indexShift;

    void Awake()
    {
        skidmarks = new Skidmarks.markSection[Skidmarks.maxMarks];
        for (int i = 0; i < Skidmarks.maxMarks; i++)
        {
            skidmarks[i] = new Skidmarks.markSection();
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
        public int lastIndex;
    }


}
