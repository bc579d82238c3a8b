/*
 * Base trigger volume for tutorial steps. It forwards Unity trigger callbacks to the abstract
 * enter, exit and stay handlers, ignoring the Terrain layer. The gizmo fields only set the size
 * and colour of the box drawn in the editor.
 */
using UnityEngine;

public abstract class TriggerEventBase : MonoBehaviour
{
	public PlayMakerFSM fsm;
	public string sendMessage;
	public string targetTag;

	[Header("Gizmo Data"), SerializeField]
	public Color CubeColor = new Color(1f, 0.2f, 0.2f, 0.3f);

	public float CubeXLength = 10f;
	public float CubeZLength = 10f;
	public float CubeYLength = 10f;

	protected abstract void OnColliderEnter(Collider other);

	protected abstract void OnColliderExit(Collider other);

	protected abstract void OnColliderStay(Collider other);

	public void OnTriggerEnter(Collider other)
	{
		// The FSM is looked up lazily from the tutorial UI on the first enter. If no tutorial
		// exists, it stays null.
		if (fsm == null)
		{
			var tutorial = MainSystem.ui.Get<TutorialGame>();
			if (tutorial != null)
			{
				fsm = tutorial.GetPlayMakerFSM();
			}
		}

		// Enter fires only when targetTag is set and matches the other object's tag. Exit and stay
		// skip this tag check, so they also fire for untagged objects.
		if (other.gameObject.layer != LayerMask.NameToLayer("Terrain") && !string.IsNullOrEmpty(this.targetTag) &&
		    other.gameObject.tag == this.targetTag)
			this.OnColliderEnter(other);
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Terrain"))
			this.OnColliderExit(other);
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Terrain"))
			this.OnColliderStay(other);
	}
}
