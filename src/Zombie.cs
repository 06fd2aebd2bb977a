using UnityEngine;

/// <summary>
/// A trigger on the road. Run into by the car or shot by the gun, it counts once into the run's
/// zombies and coins, slows the car and is gone.
/// </summary>
public class Zombie : MonoBehaviour
{
    public int coins = 10;

    bool isHit = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 8)
            Hit();
    }

    public void Hit()
    {
        if (isHit)
            return;

        isHit = true;
        LevelController.zombiesHit++;
        LevelController.zombieCoins += coins;
        LevelController.Instance.carController.ZombieHit();
        gameObject.SetActive(false);
    }
}
