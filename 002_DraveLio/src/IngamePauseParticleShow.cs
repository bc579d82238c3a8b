/*
 * Hides a set of particle systems while the pause popup is open in training or replay mode, and
 * restores them when it closes. OnEnable subscribes HideParticle and ReturnParticle to that mode's
 * popup open and close events, and OnDisable removes the same handlers. In any other mode nothing
 * is subscribed. HideParticle saves each system's active state in originalShow for ReturnParticle
 * to restore, so the two run as a pair, with hide first.
 */
using UnityEngine;

public class IngamePauseParticleShow : MonoBehaviour
{
    [SerializeField]
    protected ParticleSystem[]  particles;

    protected bool[]                    originalShow;

    public void OnEnable()
    {
        if (particles == null)
            return;

        // Reallocated on every enable, so any states saved before a disable are discarded.
        originalShow = new bool[particles.Length];

        switch (MainSystem.level.mode)
        {
            case BattleEnum.Off_Training:
                {
                    Training ui = MainSystem.ui.Get<Training>();
                    if (ui != null)
                    {
                        ui.ingamePopup.OpenPopup += HideParticle;
                        ui.ingamePopup.ClosePopup += ReturnParticle;
                    }
                }
                break;

            case BattleEnum.Replay:
                {
                    Replay ui = MainSystem.ui.Get<Replay>();
                    if (ui != null)
                    {
                        ui.PausePopup.OpenPopup += HideParticle;
                        ui.PausePopup.ClosePopup += ReturnParticle;
                    }
                }
                break;

            default:
                return;
        }
    }

    public void OnDisable()
    {
        if (particles == null)
            return;

        switch (MainSystem.level.mode)
        {
            case BattleEnum.Off_Training:
                {
                    Training ui = MainSystem.ui.Get<Training>();
                    if (ui != null)
                    {
                        ui.ingamePopup.OpenPopup -= HideParticle;
                        ui.ingamePopup.ClosePopup -= ReturnParticle;
                    }
                }
                break;

            case BattleEnum.Replay:
                {
                    Replay ui = MainSystem.ui.Get<Replay>();
                    if (ui != null)
                    {
                        ui.PausePopup.OpenPopup -= HideParticle;
                        ui.PausePopup.ClosePopup -= ReturnParticle;
                    }
                }
                break;

            default:
                return;
        }
    }

    public void HideParticle()
    {
        if (particles == null)
            return;

        for (int i = 0; i < particles.Length; ++i)
        {
            if (particles[i] == null)
                continue;

            // The state is saved even for inactive systems, so ReturnParticle leaves those
            // inactive.
            originalShow[i] = particles[i].gameObject.activeSelf;

            if (particles[i].gameObject.activeSelf)
            {
                particles[i].gameObject.SetActive(false);
            }
        }
    }

    public void ReturnParticle()
    {
        if (particles == null)
            return;

        for (int i = 0; i < particles.Length; ++i)
        {
            if (particles[i] == null)
                continue;

            // Only systems that were active before the pause are turned back on. The null check
            // above skips empty array slots in both passes.
            particles[i].gameObject.SetActive(originalShow[i]);

            if (originalShow[i])
            {
                HideChildParticle(particles[i]);
            }

            // Non-looping systems are stopped after being restored, so a one-shot effect is not
            // left playing after the pause.
            if (!particles[i].main.loop)
                particles[i].Stop();
        }
    }

    protected void HideChildParticle(ParticleSystem _parentParticle)
    {
        // Looping parents are skipped, so only one-shot effects have their children stopped.
        // GetComponentsInChildren also returns the parent's own ParticleSystem, so the parent is
        // stopped too.
        if (_parentParticle.main.loop)
            return;

        ParticleSystem[] childParticles = _parentParticle.GetComponentsInChildren<ParticleSystem>();

        if (childParticles != null)
        {
            for (int i = 0 ; i < childParticles.Length ; ++i)
            {
                childParticles[i].Stop();
            }
        }
    }
}
