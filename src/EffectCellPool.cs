/*
 * Pool type for EffectCell objects, built on GameObjectPool.
 */
using UnityEngine;

public class EffectCellPool : GameObjectPool<EffectCell>
{
}
