/*
 * Every physics step, sets local rotation to yRotation about Y, with X and Z at zero.
 */
using UnityEngine;

public class DetachPrefab : MonoBehaviour
{
    public float yRotation;

    void FixedUpdate()
    {
        transform.localRotation = Quaternion.Euler(0, yRotation, 0);
    }
}
