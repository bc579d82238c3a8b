/// <summary>
/// Shows a toast popup. Awake fixes the panel's sorting order at 500. Show activates the toast,
/// restarts the alpha tween from zero and sets the label text. Hide deactivates the toast.
/// </summary>
public class ToastItem : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	protected UIPanel panel;

	[UnityEngine.SerializeField]
	protected TweenAlpha tween;

	[UnityEngine.SerializeField]
	protected UILabel label;

	public int Depth
	{
		set
		{
			panel.depth = value;
		}
	}

	protected virtual void Awake()
	{
		panel.sortingOrder = 500;
	}

	public virtual void Show(string _text)
	{
		base.gameObject.SetActive(true);
		tween.tweenFactor = 0f;
		tween.PlayForward();
		label.text = _text;
	}

	public virtual void Hide()
	{
		base.gameObject.SetActive(false);
	}
}
