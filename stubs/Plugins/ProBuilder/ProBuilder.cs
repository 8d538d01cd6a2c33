// Stand-in for ProBuilder 2.x as HueCube uses it: a generated cube keeps its vertices (four per face), the groups
// of vertices sharing a position, and their colours;
// Refresh writes the vertices and faces to the object's mesh (the stand-in Mesh keeps no colours yet).
using System.Linq;
using UnityEngine;

public class pb_IntArray
{
    public int[] array;
}

public class pb_Object : MonoBehaviour
{
    [SerializeField] Vector3[] m_Vertices = new Vector3[0];
    [SerializeField] Color[] m_Colors = new Color[0];
    public pb_IntArray[] sharedIndices = new pb_IntArray[0];
    public Color[] colors => (Color[])m_Colors.Clone();

    internal void Build(Vector3[] vertices)
    {
        m_Vertices = vertices;
        m_Colors = Enumerable.Repeat(Color.white, vertices.Length).ToArray();
        sharedIndices = Enumerable.Range(0, vertices.Length).GroupBy(i => vertices[i])
            .Select(g => new pb_IntArray { array = g.ToArray() }).ToArray();
    }

    public void SetColors(Color[] colors) => m_Colors = (Color[])colors.Clone();

    public void Refresh()
    {
        var filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
        var mesh = filter.sharedMesh ?? (filter.sharedMesh = new Mesh { name = "pb_Mesh" });
        mesh.vertices = m_Vertices;
        // Each face is a quad of four consecutive vertices.
        mesh.triangles = Enumerable.Range(0, m_Vertices.Length / 4).SelectMany(f => new[] { 0, 1, 2, 1, 3, 2 }.Select(i => f * 4 + i)).ToArray();
    }
}

public static class pb_Shape_Generator
{
    public static pb_Object CubeGenerator(Vector3 size)
    {
        var vertices = new Vector3[24];
        for (int face = 0; face < 6; face++)
            for (int corner = 0; corner < 4; corner++)
            {
                int axis = face / 2;
                var v = Vector3.zero;
                v[axis] = face % 2 == 0 ? -0.5f : 0.5f;
                v[(axis + 1) % 3] = (corner & 1) - 0.5f;
                v[(axis + 2) % 3] = (corner >> 1) - 0.5f;
                vertices[face * 4 + corner] = Vector3.Scale(v, size);
            }
        var pb = new GameObject("Cube").AddComponent<pb_Object>();
        pb.Build(vertices);
        pb.Refresh();
        return pb;
    }
}
