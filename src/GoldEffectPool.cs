/*
 * Keeps the EffectText children under this object as a fixed pool: Awake gathers and deactivates
 * them, and GetItem returns the first inactive one, still inactive, or null when every item is
 * active.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collections of resource number effect.
/// Control pool system.
/// </summary>
public class GoldEffectPool : Singleton<GoldEffectPool> {

    List<EffectText> Pool = new List<EffectText>();

	void Awake () {
        EffectText[] childItem = GetComponentsInChildren<EffectText>();
        Pool.AddRange(childItem);
        for (int i = 0; i < Pool.Count; ++i)
        {
            Pool[i].gameObject.SetActive(false);
        }
	}

    public EffectText GetItem()
    {
        for (int i = 0; i < Pool.Count; ++i)
        {
            if (Pool[i].gameObject.activeSelf == false)
            {
                return Pool[i];
            }
        }

        return null;
    }
}
