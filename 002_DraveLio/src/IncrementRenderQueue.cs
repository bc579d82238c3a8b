/*
 * Component whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class IncrementRenderQueue : MonoBehaviour
{
  private void Start()
  {
  }

  private void Update()
  {
  }
}
