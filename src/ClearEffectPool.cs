/*
 * Adds nothing to GameObjectPool; it only sets the pooled type to ClearEffect.
 */
using UnityEngine;

public class ClearEffectPool : GameObjectPool<ClearEffect>
{

}
