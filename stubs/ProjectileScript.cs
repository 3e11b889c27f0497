// Stands in for the effects pack's projectile component (ProjectileScript) on the fireball prefab: the game
// only tells it which way its impact effect should face. No particles are made.
using UnityEngine;

public class ProjectileScript : MonoBehaviour {
    /// <summary>The direction the impact effect faces when the projectile hits.</summary>
    public Vector3 impactNormal;
}
