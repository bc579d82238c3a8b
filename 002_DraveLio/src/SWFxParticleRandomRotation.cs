/*
 * Each time the object is enabled, sets the particle system's start rotation to a random value
 * between StartR and EndR.
 */
using System;
using UnityEngine;

public class SWFxParticleRandomRotation : MonoBehaviour
{
    public ParticleSystem ps;
    public float StartR;
    public float EndR;

    void Awake()
    {
        if (ps == null) ps = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        ps.startRotation = UnityEngine.Random.Range(StartR, EndR);
    }
}
