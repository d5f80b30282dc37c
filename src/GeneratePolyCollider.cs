using UnityEngine;

// Use to generate polycolliders to fit unevenly shaped polygons
// Works by making polycolliders flush with 2D plane of vertices in 3D meshes
[ExecuteInEditMode]
public class GeneratePolyCollider : MonoBehaviour
{
    public PolygonCollider2D thisPolyCollider;
    public MeshFilter thisMeshFilter;
    public bool update = false;

    void Start()
    {
        if (thisPolyCollider == null)
        {
            thisPolyCollider = GetComponent<PolygonCollider2D>();
        }

        if (thisMeshFilter == null)
        {
            thisMeshFilter = GetComponent<MeshFilter>();
        }
    }

    void Update()
    {
        // Simple polycollider adjustment tool called in editor
        if (update)
        {
            update = false;
            // Editor tool that fits a collider to the mesh when the update box is ticked. It
            // resets the flag, so it runs once per tick.
            Vector2[] meshPoints = new Vector2[thisMeshFilter.sharedMesh.vertices.Length];
            for (int i = 0; i < thisMeshFilter.sharedMesh.vertices.Length; i++)
            {
                // Mesh y and z become collider x and y, scaled by 100, so a vertex at (0, 0.5,
                // 0.2) gives the point (50, 20). The vertices must already be ordered along the
                // outline.
                meshPoints[i].x = thisMeshFilter.sharedMesh.vertices[i].y * 100;
                meshPoints[i].y = thisMeshFilter.sharedMesh.vertices[i].z * 100;
            }

            thisPolyCollider.points = meshPoints;
        }
    }
}
