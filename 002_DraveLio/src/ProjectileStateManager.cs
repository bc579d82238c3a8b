/*
 * State manager bound to a ProjectileEventAsset; it initialises its base with the ProjectileData
 * event type and forwards FX pre-caching to the asset.
 */
using UnityEngine;

public class ProjectileStateManager : StateManager {
	[SerializeField]
	ProjectileEventAsset eventAsset;

	protected override IEventItem EventAsset {
		get {
			return eventAsset;
		}
	}

	public override void Init(IActor actor) {
		base.Init(actor, typeof(ProjectileData));
	}

	public void CachingFx() {
		if (eventAsset) {
			eventAsset.CachingFx();
		}
	}
}
