/*
 * PropertyAttribute marker, kept on members only when UNITY_EDITOR is defined.
 */
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class EnumDebugLogFilterAttribute : PropertyAttribute
{
}
