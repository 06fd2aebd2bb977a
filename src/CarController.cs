using UnityEngine;

/// <summary>
/// Drives the car along x by its rigidbody's velocity: gas speeds it up towards maxSpeed while
/// fuel lasts, the turbo lets it pass maxSpeed while turbo lasts and the gas drives it, and the
/// lean buttons tilt it.
/// </summary>
public class CarController : MonoBehaviour
{
    public Rigidbody2D _rigidbody2D;
    public GameObject turbo;
    public Gun gun;

    [Space(15), Header("Sounds"), Space(5)]
    public AudioSource engineSound;
    public AudioSource turboSound;

    [Space(15), Header("Set by SetCar"), Space(5)]
    public float maxSpeed;
    public float maxFuelAmount;
    public float maxTurboAmount;
    public float fuelAmount;
    public float turboAmount;
    public bool isTurboEnabled;

    // Speed lost per second without gas, turbo used per second, lean speed in degrees per second
    // and the largest lean either way.
    const float deceleration = 3f;
    const float turboUse = 10f;
    const float leanSpeed = 60f;
    const float maxLean = 30f;

    private float acceleration;
    private float zombieSlowdown;
    private float fuelUse;
    private float turboSpeedRate;

    private float speed;
    private int lean;
    private bool isGasDown;
    private bool isTimerStarted;
    private bool isTooSlow;
    private bool isStopped;

    void Start()
    {
        PlayEngineSound();
    }

    /// <summary>
    /// Upgrades: 0 turbo, 1 wheels, 2 armour, 3 gun, 4 engine, 5 fuel economy, 6 fuel tank, 7
    /// turbo power. Both tanks start full.
    /// </summary>
    public void SetCar()
    {
        int carIndex = GameData.ActualCarIndex;
        int turboLevel = GameData.GetCarUpgradeLevel(carIndex, 0);
        int gunLevel = GameData.GetCarUpgradeLevel(carIndex, 3);

        turbo.SetActive(turboLevel > 0);
        maxTurboAmount = 30f * turboLevel;
        gun.gameObject.SetActive(gunLevel > 0);
        gun.bullets = 5 * gunLevel;

        acceleration = 5f + 2f * GameData.GetCarUpgradeLevel(carIndex, 1);
        // The share of its speed the car loses on a zombie, e.g. 30% without armour, 6% at the top.
        zombieSlowdown = 0.3f - 0.08f * GameData.GetCarUpgradeLevel(carIndex, 2);
        maxSpeed = 15f + 2f * GameData.GetCarUpgradeLevel(carIndex, 4);
        fuelUse = 4f - 0.5f * GameData.GetCarUpgradeLevel(carIndex, 5);
        maxFuelAmount = 100f + 25f * GameData.GetCarUpgradeLevel(carIndex, 6);
        // With the turbo the car may reach 130% of maxSpeed, 5% more per turbo power level.
        turboSpeedRate = 1.3f + 0.05f * GameData.GetCarUpgradeLevel(carIndex, 7);

        fuelAmount = maxFuelAmount;
        turboAmount = maxTurboAmount;
    }

    void FixedUpdate()
    {
        if (isStopped)
            return;

        float targetSpeed = 0f;

        if (isGasDown && fuelAmount > 0)
        {
            targetSpeed = maxSpeed;
            fuelAmount -= fuelUse * Time.fixedDeltaTime;
            if (fuelAmount <= 0)
            {
                fuelAmount = 0;
                LevelController.Instance.ShowNoFuelText();
            }
        }

        // The turbo boosts only the gas, so nothing moves the car before GasDown starts the timer.
        if (isTurboEnabled && targetSpeed > 0)
        {
            targetSpeed = maxSpeed * turboSpeedRate;
            turboAmount -= turboUse * Time.fixedDeltaTime;
            if (turboAmount <= 0)
            {
                turboAmount = 0;
                TurboUp();
                LevelController.Instance.ShowNoTurboText();
            }
        }

        float rate = speed < targetSpeed ? acceleration : deceleration;
        speed = Mathf.MoveTowards(speed, targetSpeed, rate * Time.fixedDeltaTime);
        _rigidbody2D.velocity = new Vector2(speed, 0);

        if (isGasDown && speed < maxSpeed * 0.1f)
        {
            isTooSlow = true;
            LevelController.Instance.ShowTooSlowText();
        }
        else if (isTooSlow && speed >= maxSpeed * 0.1f)
        {
            isTooSlow = false;
            LevelController.Instance.HideTooSlowText();
        }

        // The lean stops at maxLean either way.
        float rotation = _rigidbody2D.rotation;
        if ((lean > 0 && rotation >= maxLean) || (lean < 0 && rotation <= -maxLean))
            _rigidbody2D.angularVelocity = 0;
        else
            _rigidbody2D.angularVelocity = lean * leanSpeed;

        // Out of fuel, the run is lost once the car has rolled to a stop.
        if (fuelAmount <= 0 && speed <= 0)
            LevelController.Instance.GameLost();
    }

    public void GasDown()
    {
        // Only the first press starts the level's timer.
        if (!isTimerStarted)
        {
            isTimerStarted = true;
            LevelController.Instance.StartTimer();
        }
        isGasDown = true;
    }

    public void GasUp()
    {
        isGasDown = false;
    }

    public void TurboDown()
    {
        if (turboAmount > 0)
        {
            isTurboEnabled = true;
            PlayTurboSound();
        }
        else
        {
            LevelController.Instance.ShowNoTurboText();
        }
    }

    public void TurboUp()
    {
        isTurboEnabled = false;
        StopTurboSound();
    }

    // Leans back while held.
    public void TurnLeft()
    {
        lean = 1;
    }

    // Leans forward while held.
    public void TurnRight()
    {
        lean = -1;
    }

    public void TurnUp()
    {
        lean = 0;
        _rigidbody2D.angularVelocity = 0;
    }

    public void ZombieHit()
    {
        speed -= speed * zombieSlowdown;
    }

    /// <summary>
    /// The car stays where it is and no longer drives; its controls are released and its sounds
    /// stopped.
    /// </summary>
    public void StopCar()
    {
        isStopped = true;
        speed = 0;
        _rigidbody2D.velocity = Vector2.zero;
        _rigidbody2D.angularVelocity = 0;
        isGasDown = false;
        lean = 0;
        TurboUp();
        StopEngineSound();
    }

    public void PlayEngineSound()
    {
        if (GameData.IsSoundsEnabled)
            engineSound.Play();
    }

    public void StopEngineSound()
    {
        engineSound.Stop();
    }

    public void PlayTurboSound()
    {
        if (GameData.IsSoundsEnabled)
            turboSound.Play();
    }

    public void StopTurboSound()
    {
        turboSound.Stop();
    }
}
