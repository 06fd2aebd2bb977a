/*
 * Fills the labels of the pause menu, the three turbo windows and the result screen from
 * TextManager's static strings, once per call to Init. The garage label is on both the pause and
 * result screens, so both read TextManager.garageText. Each field is set in the scene, and an
 * unassigned one makes Init throw at that line, leaving the later labels unset.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Copies the cached TextManager strings into the level's labels; it must run after
/// TextManager.InitLanguage has filled them.
/// </summary>
public class LevelTextController : MonoBehaviour
{
    [Space(5)]
    public TextMeshProUGUI pauseHeaderText;
    public TextMeshProUGUI restartText;
    public TextMeshProUGUI resumeText;
    public TextMeshProUGUI pauseGarageText;

    [Space(5)]
    public TextMeshProUGUI turboWindow1Text;
    public TextMeshProUGUI turboWindow2Text;
    public TextMeshProUGUI turboWindow3Text;

    [Space(5)]
    public TextMeshProUGUI resultGarageText;
    public TextMeshProUGUI distanceText;
    public TextMeshProUGUI zombiesHitText;
    public TextMeshProUGUI averageSpeedText;
    public TextMeshProUGUI totalCoinsText;
    public TextMeshProUGUI adText;

    /// <summary>
    /// Copies the current strings, so if TextManager's values change later the labels keep the old
    /// text until Init runs again.
    /// </summary>
    public void Init()
    {
        pauseHeaderText.text = TextManager.pauseText;
        restartText.text = TextManager.restartText;
        resumeText.text = TextManager.resumeText;
        pauseGarageText.text = TextManager.garageText;

        turboWindow1Text.text = TextManager.turboWindow1Text;
        turboWindow2Text.text = TextManager.turboWindow2Text;
        turboWindow3Text.text = TextManager.turboWindow3Text;

        resultGarageText.text = TextManager.garageText;
        distanceText.text = TextManager.distanceText;
        zombiesHitText.text = TextManager.zombiesHitsText;
        averageSpeedText.text = TextManager.averageSpeedText;
        totalCoinsText.text = TextManager.totalCoinsText;
        adText.text = TextManager.adText;
    }
}
