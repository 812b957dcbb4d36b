/*
 * Plays pooled particle effects at given positions, with one pool per prefab name created on first
 * use. In low-power mode no effects are created.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitEffectManager : SingletonMonoBehaviour<HitEffectManager> {
	[SerializeField]
	Transform effectParentTransform;
	
	Dictionary<string, SimpleObjectPool<ParticleEventReceiver>> effectPoolDictionary = new Dictionary<string, SimpleObjectPool<ParticleEventReceiver>>();
	
	bool isLowPower;
	
	void Awake () {
		isLowPower = DataManager.LoadOrDefault(Const.LowPowerTag, false);
	}
	
	public void CreateEffect (ParticleEventReceiver prefab, Vector3 position) {
		if (isLowPower) {
			return;
		}
		SimpleObjectPool<ParticleEventReceiver> effectPool;
		// Pools are keyed by prefab name, so two prefabs with the same name share one pool.
		var key = prefab.name;
		if (effectPoolDictionary.ContainsKey(key)) {
			effectPool = effectPoolDictionary[key];
		} else {
			effectPool = new SimpleObjectPool<ParticleEventReceiver>(prefab, effectParentTransform);
			effectPoolDictionary.Add(key, effectPool);
		}
		// 作成
		var effect = effectPool.Rent();
		effect.transform.position = position;
        // The listener removes itself before returning the effect, so a reused instance does not
        // carry old listeners that would return it twice.
        effect.OnEnd.AddListener(() => { 
            effect.OnEnd.RemoveAllListeners();
			effectPool.Return(effect);
		});
	}
}
