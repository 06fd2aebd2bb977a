using UnityEngine;

/// <summary>
/// The garage's music and sounds: the level's, plus the buy and drill sounds.
/// </summary>
public class MenuMusicController : LevelMusicController
{
    public AudioSource katchingSound;
    public AudioSource drillSound;

    public void InitMusic()
    {
        Init();
    }

    public void PlayKatchingSound()
    {
        PlaySound(katchingSound);
    }

    public void PlayDrillSound()
    {
        PlaySound(drillSound);
    }
}
