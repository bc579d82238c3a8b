/*
 * Drives the logo scene: shows the intro animation unless it is skipped, then the second logo,
 * waits, fades the whole panel out and switches to the title scene. The UIPanel fetched in Awake
 * is what the fade acts on, and both logo objects start hidden until Start picks which to show.
 */
using UnityEngine;
using System.Collections;

public class Logo : SceneUIRoot
{
	// EditorProperty
	public FenretoLogo fenreto;
	public GameObject meldara;

	private UIPanel root;

	public override IEnumerator NextLoadLevel()
	{
		yield return MainSystem.WaitSystemCoroutine(3);

		// Alpha drops by three times deltaTime per frame, so a panel at alpha 1 clears once about
		// a third of a time unit has passed.
		while (root.alpha > 0)
		{
			root.alpha -= TimerManager.deltaTime * 3;
			yield return null;
		}

		yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Title));
	}

	protected override void Awake()
	{
		base.Awake();
		root = GetComponent<UIPanel>();
		fenreto.gameObject.SetActive(false);
		meldara.SetActive(false);
		MainSystem.isInitCompleted = false;
		MainSystem.ShowBackground(true);
		GameBridge.SetHomeIndicatorAutoHidden(true);
	}

	protected override IEnumerator Start()
	{
		yield return base.StartCoroutine(base.Start());
		// When skipped, OnFinishFenreto runs directly, so the scene transition starts without the
		// intro animation.
		if (StartupPresentation.SkipFenreto)
		{
			OnFinishFenreto();
		}
		else
		{
			fenreto.OnFinished += OnFinishFenreto;
			fenreto.gameObject.SetActive(true);
			fenreto.Play();
		}
		Loading.ShowFade(false);
		BundleManager.CheckResourceManually();
	}

	private void OnFinishFenreto()
	{
		fenreto.gameObject.SetActive(false);
		meldara.gameObject.SetActive(true);
		MainSystem.RunSystemCoroutine(NextLoadLevel());
	}
}
