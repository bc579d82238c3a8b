/*
 * Each frame, in the editor too, turns every listed child to match the look-at target's
 * orientation; the target defaults to the main camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BillboardPlane : MonoBehaviour
{

    public Vector3 forward = Vector3.back;

    public Transform[] Childs;
    public Transform LookAtTarget;

    void Start()
    {
        if (LookAtTarget == null)
        {
            LookAtTarget = Camera.main.transform;
        }
    }

    void Update()
    {
        Update_LookAt();
    }


    public void Update_LookAt()
    {
        if (Childs == null || LookAtTarget == null) return;
        for (int i = 0; i < Childs.Length; ++i)
        {
            Transform child = Childs[i];
            if (child == null) continue;
            LookAt(child, LookAtTarget, this.forward);
        }
    }

    private void LookAt(Transform s, Transform t, Vector3 fwd)
    {
        // Aims at its own position plus the target-rotated forward vector, so children stay
        // parallel to the target's view rather than pointing at its position.
        s.LookAt(s.position + t.rotation * fwd, t.rotation * Vector3.up);
    }
}
