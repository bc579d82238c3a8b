/*
 * ScriptableObject that stores projectile events and their animation signals for a state manager.
 * events hands out the ProjectileData array itself. The indexer and signalCount read the signals
 * and treat a null array as empty. CachingFx walks every event to pre-cache each non-null FX path.
 */
using UnityEngine;

public class ProjectileEventAsset : ScriptableObject, IEventItem {
	[SerializeField]
	ProjectileSignal[] signalDatas = new ProjectileSignal[0];

	[SerializeField]
	ProjectileData[] eventDatas = new ProjectileData[0];

	public IEventData[] events {
		get {
			return eventDatas;
		}
	}

	#region	Signal
	public ISignalData this[int index] {
		get {
			if (signalDatas == null)
				return null;
			return signalDatas[index];
		}
		set {
			if (signalDatas != null) {
				// The cast throws when the value is not a ProjectileSignal, and a null array makes
				// the set do nothing.
				signalDatas[index] = (ProjectileSignal)value;
			}
		}
	}

	public int signalCount {
		get {
			if (signalDatas == null)
				return 0;
			return signalDatas.Length;
		}
	}
	#endregion

	public void CachingFx() {
		for (int i = 0; i < eventDatas.Length; i++) {
			if (eventDatas[i].destroyEffectPath != null)
				eventDatas[i].destroyEffectPath.CachingFx();
			if (eventDatas[i].explosionEffectPath != null)
				eventDatas[i].explosionEffectPath.CachingFx();
			if (eventDatas[i].blockEffectPath != null)
				eventDatas[i].blockEffectPath.CachingFx();
			if (eventDatas[i].hitEffectPath != null)
				eventDatas[i].hitEffectPath.CachingFx();
			if (eventDatas[i].projectileEffectPath != null)
				eventDatas[i].projectileEffectPath.CachingFx();
			if (eventDatas[i].projectileSkinPath != null)
				eventDatas[i].projectileSkinPath.CachingFx();
			if (eventDatas[i].projectileSkin2Path != null)
				eventDatas[i].projectileSkin2Path.CachingFx();
		}
	}
}
