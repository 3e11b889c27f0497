/*
 * Keeps one fireball instance. FireBallReady creates or re-shows it, Cancel hides it, and Shoot
 * aims and pushes it at a target and returns a delay derived from the distance.
 */
using UnityEngine;

public class FireBallManager : MonoBehaviour
{
    public Transform spawnPosition;
    public  GameObject FireBallPrefab;
    public Transform targetPosition;
    
    public bool IsReady = false;

    public float speed = 3f;

    GameObject fireball;
    private void Start()
    {
        
    }

    public void FireBallReady()
    {
        if (fireball != null)
        {
            fireball.SetActive(true);
        }
        else
        {
            fireball=  GameObject.Instantiate(FireBallPrefab, spawnPosition.position,Quaternion.identity);
            fireball.transform.LookAt(targetPosition.position);
        }
        
    }

    public void Cancel()
    {
        if (fireball != null)
        {
            fireball.SetActive(false);
        }
    }
    
    /// <summary>
    /// 파이어볼 발사!
    /// </summary>
    public float Shoot(Vector3 target)
    {
        // FireBallReady must have run first, or fireball is null here.
        targetPosition.position = target;
        
        fireball.transform.LookAt(targetPosition.position);

        fireball.GetComponent<Rigidbody2D>().AddForce(fireball.transform.forward * speed);

        fireball.GetComponent<ProjectileScript>().impactNormal = targetPosition.position.normalized;
        
        
        // forward is a unit vector, so this is distance / speed * 50: 6 units at speed 3 gives
        // 100.
        return Vector3.Distance(targetPosition.position, spawnPosition.position) / (fireball.transform.forward * speed).magnitude * 100f / 2f;
    }
    
    
    
}
