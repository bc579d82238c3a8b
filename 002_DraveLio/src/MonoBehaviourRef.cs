/*
 * Abstract base class for subclasses, holding a serialized path string.
 */
using UnityEngine;

public abstract class MonoBehaviourRef
{
	[SerializeField]
	protected string path;
}
