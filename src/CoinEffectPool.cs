/*
 * GameObjectPool of CoinEffectObject; its empty Start and Update add nothing.
 */
using UnityEngine;

public class CoinEffectPool : GameObjectPool<CoinEffectObject>
{
    void Start()
    {

    }

    void Update()
    {

    }
}
