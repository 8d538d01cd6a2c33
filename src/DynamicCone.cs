/*
 * Builds and updates a cone mesh whose apex sits at the object's origin and whose base ring hangs
 * Height below it, shifted by ShiftX and ShiftZ. The base points are clamped into a WidthX by
 * WidthZ box around CenterX and CenterZ. Each point is raised by the distance it was pushed in, so
 * clamped parts of the base tilt up toward the apex. The mesh is rebuilt on Start and on every
 * inspector change, and the gizmo draws the clamp box.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicCone : MonoBehaviour
{
	public float ShiftX = 0.0f;
	public float ShiftZ = 0.0f;

	public float CenterX = 0.0f;
	public float CenterZ = 0.0f;

	public Material Material;

	private MeshFilter m_Filter;
	private MeshRenderer m_Renderer;
	private Mesh m_Mesh;

	public float Height = 1.0f;
	public float Radius = 1.0f;

	[Header("Border:")]
	public float WidthX = 2.0f;
	public float WidthZ = 2.0f;
	[Header("")]
	public int Count = 16;

	void Start()
	{
		Init();
	}

	void Init()
	{
		// Reuses MeshFilter and MeshRenderer if present and adds them otherwise, so the component
		// works on a bare GameObject.
		m_Filter = this.gameObject.GetComponent<MeshFilter>();
		m_Renderer = this.gameObject.GetComponent<MeshRenderer>();

		if(!m_Filter)
		{
			m_Filter = this.gameObject.AddComponent<MeshFilter>();
		}

		if(!m_Renderer)
		{
			m_Renderer = this.gameObject.AddComponent<MeshRenderer>();
		}

		m_Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		// The mesh is created once and kept, and later rebuilds only refill it.
		if(!m_Mesh)
		{
			m_Mesh = new Mesh();
			m_Mesh.name = "dynamic_cone";
		}

		m_Renderer.material = Material;
		m_Filter.sharedMesh = m_Mesh;

		UpdateCone();
	}

	void UpdateCone()
	{
		// OnValidate can run before Init has created the mesh.
		if(m_Mesh == null)
		{
			return;
		}

		if(Count < 3)
		{
			// Fewer than three base points cannot form a closed ring, so Count is raised to 3 and
			// written back to the field.
			Count = 3;
		}

		// Clearing the triangles first means a smaller vertex array is never assigned while old
		// indices still point past its end.
		m_Mesh.triangles = null;

		Vector3[] vertices = new Vector3[Count + 1];
		int[] triangles = new int[Count * 3];
		
		float angle = 360.0f / Count;
		int i;

		for(i = 0; i < Count; i++)
		{
			// Point i is (Radius, -Height, 0) turned by angle*i around Y and then shifted; with
			// Count 4 the angles are 0, 90, 180 and 270.
			Vector3 point = Quaternion.Euler(0.0f, angle * i, 0.0f) * new Vector3(Radius, -Height, 0.0f) + new Vector3(ShiftX, 0.0f, ShiftZ);

			float x = Mathf.Clamp(point.x, -WidthX / 2.0f + CenterX, WidthX / 2.0f + CenterX);
			float z = Mathf.Clamp(point.z, -WidthZ / 2.0f + CenterZ, WidthZ / 2.0f + CenterZ);

			// Example: Radius 1, WidthX 1, CenterX 0: x = 1 is clamped to 0.5, so y rises from
			// -Height to -Height + 0.5.
			float y = point.y + Mathf.Abs(point.x - x) + Mathf.Abs(point.z - z);

			vertices[i] = new Vector3(x, y, z);
		}

		// The last vertex, index Count, is the apex at the local origin.
		vertices[Count] = new Vector3(0, 0, 0);

		int vtx = 0;

		// Fans out triangles (i, i+1, apex); with Count 4 they are 0-1-4, 1-2-4, 2-3-4 and 3-4-4
		// before the wrap-around below.
		for(int t = 0; t < triangles.Length; t += 3)
		{
			triangles[t] = vtx;
			triangles[t + 1] = vtx + 1;
			triangles[t + 2] = Count;

			vtx++;
		}
		
		// Replaces index Count in the last triangle with 0, closing the ring: 3-4-4 becomes 3-0-4.
		triangles[triangles.Length - 2] = 0;
		
		m_Mesh.vertices = vertices;
		m_Mesh.triangles = triangles;
		
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
	}

	void OnValidate()
	{
		UpdateCone();
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		// The box spans from y = 0 down to -Height, around the clamp centre.
		Gizmos.DrawWireCube(this.transform.position + new Vector3(CenterX, -Height / 2, CenterZ), new Vector3(WidthX, Height, WidthZ));
	}
}
