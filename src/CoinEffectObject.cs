/*
 * Empty component whose type CoinEffectPool pools.
 */
using UnityEngine;

public class CoinEffectObject : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
