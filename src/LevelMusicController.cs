using UnityEngine;

/// <summary>
/// Plays the level's background music while music is enabled, and its sounds while sounds are
/// enabled; the AudioSources are set in the scene.
/// </summary>
public class LevelMusicController : MonoBehaviour
{
    public AudioSource backgroundMusic;
    public AudioSource clickSound;
    public AudioSource coinSound;

    public void Init()
    {
        if (GameData.IsMusicEnabled)
            PlayBackgroundMusic();
        else
            StopBackgroundMusic();
    }

    public void PlayBackgroundMusic()
    {
        backgroundMusic.Play();
    }

    public void StopBackgroundMusic()
    {
        backgroundMusic.Stop();
    }

    public void PlayClickSound()
    {
        PlaySound(clickSound);
    }

    public void PlayCoinSound()
    {
        PlaySound(coinSound);
    }

    protected void PlaySound(AudioSource sound)
    {
        if (GameData.IsSoundsEnabled)
            sound.Play();
    }
}
