/*
 * Editor gizmo that draws Mesh as a red wireframe, then restores the previous gizmo color.
 */
using UnityEngine;

public class Geometry : MonoBehaviour
{
    public Mesh Mesh;

    void OnDrawGizmos()
    {
        Color _color = Gizmos.color;
        Gizmos.color = Color.red;
        Gizmos.DrawWireMesh(Mesh);
        Gizmos.color = _color;
    }
}
