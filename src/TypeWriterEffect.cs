/*
 * Reveals a text one character at a time and then asks the menu controller to close it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TypeWriterEffect : MonoBehaviour
{
    public TextMeshProUGUI textMeshProText;
    bool typing;

    public MenuController menuController;
    public Button skipButton;

    private void Start()
    {
        textMeshProText.maxVisibleCharacters = 0;
    }

    public void StartTyping()
    {
        StartCoroutine(Typing());
        // Setting the flag after StartCoroutine still works, because the coroutine waits a second
        // before its first check.
        typing = true;
    }

    IEnumerator Typing()
    {
        int totalVisibleCharacters = textMeshProText.textInfo.characterCount;
        int counter = 0;
        yield return new WaitForSeconds(1.0f);
        while (typing)
        {
            // For 3 characters the counts go 0, 1, 2, 3, and reaching 3 ends the loop. Each step
            // waits 0.02 to 0.07 s.
            int visibleCount = counter % (totalVisibleCharacters + 1);
            textMeshProText.maxVisibleCharacters = visibleCount;

            if (visibleCount >= totalVisibleCharacters)
            {
                typing = false;
            }

            counter += 1;
            yield return new WaitForSeconds(Random.Range(0.02f, 0.07f));
        }

        yield return new WaitForSeconds(1.5f);
        menuController.IntroOutroOut();
    }

    public void SkipWriting() {
        menuController.musicController.PlayClickSound();
        skipButton.interactable = false;
        // Shows all the text at once. The loop exits at its next check, and the coroutine still
        // waits 1.5 s before closing.
        textMeshProText.maxVisibleCharacters = textMeshProText.textInfo.characterCount;
        typing = false;
    }
}
