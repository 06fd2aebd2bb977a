/*
 * Adds each frame's time to timeSinceShot and, once it reaches fireInterval with bullets left and
 * the game not over, hits the nearest zombie ahead within range and reports the bullet count to
 * LevelController. Only x counts, so zombies behind or level are skipped. Without a target the
 * timer keeps running, so a shot fires as soon as one enters range.
 */
using UnityEngine;

/// <summary>
/// Shoots the nearest zombie ahead within range, one shot per fireInterval, while it has bullets.
/// </summary>
public class Gun : MonoBehaviour
{
    public int bullets;
    public float range = 25f;
    public float fireInterval = 0.5f;

    private float timeSinceShot;

    void Update()
    {
        timeSinceShot += Time.deltaTime;

        if (bullets <= 0 || LevelController.isGameover || timeSinceShot < fireInterval)
            return;

        Zombie target = null;
        float targetDistance = range;
        foreach (Zombie zombie in FindObjectsOfType<Zombie>())
        {
            float distance = zombie.transform.position.x - transform.position.x;
            if (distance > 0 && distance <= targetDistance)
            {
                target = zombie;
                targetDistance = distance;
            }
        }

        if (target == null)
            return;

        target.Hit();
        bullets--;
        timeSinceShot = 0;
        LevelController.Instance.UpdateBulletCounter(bullets);
    }
}
