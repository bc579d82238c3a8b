/*
 * Holds an integer render-queue offset on an object that must also carry a ParticleSystem.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AddParticleRenderQueue : MonoBehaviour
{
    public int addRenderQueue;
}
