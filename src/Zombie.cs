using UnityEngine;

/// <summary>
/// A trigger on the road. Run into by the car or shot by the gun, it counts once into the run's
/// zombies and coins and is gone; only running into it slows the car.
/// </summary>
public class Zombie : MonoBehaviour
{
    public int coins = 10;

    bool isHit = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 8)
        {
            LevelController.Instance.carController.ZombieHit();
            Hit();
        }
    }

    public void Hit()
    {
        if (isHit)
            return;

        isHit = true;
        LevelController.zombiesHit++;
        LevelController.zombieCoins += coins;
        gameObject.SetActive(false);
    }
}
