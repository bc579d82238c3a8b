/*
 * Serializable UnityEvent with a Color argument, so Color listeners can be assigned in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{ }
