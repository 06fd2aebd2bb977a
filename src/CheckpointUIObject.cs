/*
 * Handles a map checkpoint marker. Once the game is finished, a click on it makes its stage and
 * section current, picks car stageId - 1 and refreshes the menu's car, map, upgrade panels and
 * stage name, in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CheckpointUIObject : MonoBehaviour
{
    public int stageId;
    public int sectionId;

    public SpriteRenderer checkpointImage;
    public Color checkpointColor;
    private MenuController menuController;

    public void Start()
    {
        menuController = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>();
        if (!GameData.IsGameFinished && menuController.mapGarageBtn.enabled)
        {
            return;
        }
    }

    public void OnMouseDown()
    {
        if (!GameData.IsGameFinished)
        {
            return;
        }

        menuController.musicController.PlayClickSound();
        GameData.SetActualLevelId(stageId);
        GameData.SetActualSectionId(sectionId);
        // Stage 1 selects car index 0.
        GameData.SetActualCarIndex(stageId - 1);
        menuController.SetActualCar();
        menuController.SetMapAfterGameEnd();
        menuController.SetUpgradePanels();
        menuController.SetStageName();
    }

    public void SetCheckpoint()
    {
        checkpointImage.color = checkpointColor;
    }

    public void AnimateCheckPoint(float delay)
    {
        // Tweens from the current color to checkpointColor over 0.4 s after the delay, whereas
        // SetCheckpoint applies the color at once.
        LeanTween.value(this.gameObject, checkpointImage.color, checkpointColor, 0.4f)
            .setOnUpdate((Color color) => checkpointImage.color = color).setDelay(delay);
    }
}
