/*
 * Component holding one CardContainer object reference set in the inspector.
 */
using TordeVia;
using UnityEngine;

public class PVETest : MonoBehaviour
{
    public GameObject CardContainer;
}
