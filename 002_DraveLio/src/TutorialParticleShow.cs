/*
 * Hides a set of particle systems while the tutorial skip popup is open or the tutorial video
 * player is active, and restores them afterwards. OnEnable allocates one saved visibility flag per
 * particle. In Off_Tutorial mode only, it also subscribes HideParticle and ReturnParticle to those
 * events, and OnDisable removes them. ReturnParticle relies on the flags that HideParticle saved.
 */
using UnityEngine;

public class TutorialParticleShow: MonoBehaviour
{
	[SerializeField]
	protected ParticleSystem[] particles;
	protected bool[] originalShow;
	public void OnEnable()
	{
		if (this.particles == null)
		{
			return;
		}
		// Allocated before the mode check, so the flags exist even outside the tutorial mode.
		this.originalShow = new bool[this.particles.Length];
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
		{
			return;
		}
		TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
		if (tutorialGame != null)
		{
			tutorialGame.OpenSkipPopup += new TutorialGame.Callback_Default(this.HideParticle);
			tutorialGame.CancelSkipPopup += new TutorialGame.Callback_Default(this.ReturnParticle);
			if (tutorialGame.easyMovieTexture != null)
			{
				tutorialGame.easyMovieTexture.Active += new SWMediaPlayerCtrl.Callback_Default(this.HideParticle);
				tutorialGame.easyMovieTexture.InActive += new SWMediaPlayerCtrl.Callback_Default(this.ReturnParticle);
			}
		}
	}
	public void OnDisable()
	{
		if (this.particles == null || MainSystem.level.mode != BattleEnum.Off_Tutorial)
		{
			return;
		}
		TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
		if (tutorialGame != null)
		{
			tutorialGame.OpenSkipPopup -= new TutorialGame.Callback_Default(this.HideParticle);
			tutorialGame.CancelSkipPopup -= new TutorialGame.Callback_Default(this.ReturnParticle);
			if (tutorialGame.easyMovieTexture != null)
			{
				tutorialGame.easyMovieTexture.Active -= new SWMediaPlayerCtrl.Callback_Default(this.HideParticle);
				tutorialGame.easyMovieTexture.InActive -= new SWMediaPlayerCtrl.Callback_Default(this.ReturnParticle);
			}
		}
	}
	public void HideParticle()
	{
		if (this.particles == null)
		{
			return;
		}
		for (int i = 0; i < this.particles.Length; i++)
		{
			if (!(this.particles[i] == null))
			{
				// Saves activeSelf before deactivating, so ReturnParticle re-activates only the
				// systems that were showing.
				this.originalShow[i] = this.particles[i].gameObject.activeSelf;
				if (this.particles[i].gameObject.activeSelf)
				{
					this.particles[i].gameObject.SetActive(false);
				}
			}
		}
	}
	public void ReturnParticle()
	{
		if (this.particles == null)
		{
			return;
		}
		for (int i = 0; i < this.particles.Length; i++)
		{
			if (!(this.particles[i] == null))
			{
				// Systems that were showing get their child systems stopped, and every non-null
				// system is then stopped itself.
				this.particles[i].gameObject.SetActive(this.originalShow[i]);
				if (this.originalShow[i])
				{
					this.HideChildParticle(this.particles[i]);
				}
				this.particles[i].Stop();
			}
		}
	}
	protected void HideChildParticle(ParticleSystem _parentParticle)
	{
		// GetComponentsInChildren includes the component on the object itself, so the parent
		// system is stopped too.
		ParticleSystem[] componentsInChildren = _parentParticle.GetComponentsInChildren<ParticleSystem>();
		if (componentsInChildren != null)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].Stop();
			}
		}
	}
}
