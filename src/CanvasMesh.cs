/*
 * Draws a Mesh as a UI Graphic by normalising each vertex into the mesh's bounding box and then
 * stretching that unit box over the RectTransform's rect, measured from its pivot. When no mesh is
 * assigned, it falls back to a shared triangle mesh, or else builds a small triangle, and stores
 * the result in Mesh for later calls. TransformVertex applies the same mapping and then the
 * transform to reach world space, and InverseTransformVertex reverses every step. If
 * OnPopulateMesh changes, both helpers must change with it.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasMesh : Graphic
{
	public Mesh Mesh;

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();

		if (Mesh == null)
        {
            Mesh = PiecePuzzle.Structs.GlobalValue.sharedTriangleMesh;
            if (Mesh == null)
            {
                // The fallback triangle spans x from -0.45 to 0.45 and y from -0.225 to 0.225, so
                // its bounds fill the whole rect once normalised.
                Mesh = new Mesh
                {
                    vertices = new[]
                    {
                        new Vector3(-0.5f, -0.25f, 0)*0.9f,
                        new Vector3(0, 0.25f, 0)*0.9f,
                        new Vector3(0.5f, -0.25f, 0)*0.9f,
                    },
                    uv = new[]
                    {
                        new Vector2(0, 0),
                        new Vector2(0, 1),
                        new Vector2(1, 1),
                    },
                    triangles = new[] { 0, 1, 2 }
                };
            }
        }
		var verts = Mesh.vertices;
		var uv = Mesh.uv;

		// Missing UVs are replaced by a zero-filled array, so every vertex gets UV (0,0) rather
		// than reading past the end of the array.
		if (uv.Length < verts.Length)
			uv = new Vector2[verts.Length];

		var origin = (Vector2)Mesh.bounds.min;
		var range = (Vector2)Mesh.bounds.size;

		for (var i = 0; i < verts.Length; ++i)
		{
			var v = (Vector2)verts[i];
			v.x = (v.x - origin.x) / range.x;
			v.y = (v.y - origin.y) / range.y;
			v = Vector2.Scale(v - rectTransform.pivot, rectTransform.rect.size);
			vh.AddVert(v, color, uv[i]);
		}

		var triangles = Mesh.triangles;

		// Indices are read in groups of three, one group per triangle.
		for (var i = 0; i < triangles.Length; i += 3)
		{
			vh.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
		}
	}

	/// <summary>
	/// Transforms the vertex and returns it in world space.
	/// </summary>

	public Vector3 TransformVertex(Vector3 vertex)
	{
		Vector2 v;
		v.x = (vertex.x - Mesh.bounds.min.x) / Mesh.bounds.size.x;
		v.y = (vertex.y - Mesh.bounds.min.y) / Mesh.bounds.size.y;
		v = Vector2.Scale(v - rectTransform.pivot, rectTransform.rect.size);
		return transform.TransformPoint(v);
	}

	/// <summary>
	/// Transforms the vertex from world space back to mesh vertex space.
	/// </summary>

	public Vector3 InverseTransformVertex(Vector3 vertex)
	{
		// These are the forward steps of TransformVertex in reverse order: divide by rect size,
		// add the pivot, scale by bounds size, then add bounds min.
		var v = (Vector2)transform.InverseTransformPoint(vertex);
		v.x /= rectTransform.rect.size.x;
		v.y /= rectTransform.rect.size.y;
		v += rectTransform.pivot;
		v = Vector2.Scale(v, Mesh.bounds.size);
		v.x += Mesh.bounds.min.x;
		v.y += Mesh.bounds.min.y;
		return v;
	}
}
