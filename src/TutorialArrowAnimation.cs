/*
 * Bounces the first two arrows in opposite directions by distance in a ping-pong loop while
 * enabled. On disable it stops them and puts them back where they rested.
 */
using UnityEngine;

public class TutorialArrowAnimation : MonoBehaviour
{
    public float speed = 0.25f;
    public Vector2 distance;

    public RectTransform[] arrows;
    private Vector2[] originalPositions;

    private void OnEnable()
    {
        originalPositions = new Vector2[arrows.Length];
        for (int i = 0; i < arrows.Length; i++)
        {
            originalPositions[i] = arrows[i].anchoredPosition;
        }
        LeanTween.move(arrows[0], originalPositions[0] - distance, speed).setLoopPingPong();
        LeanTween.move(arrows[1], originalPositions[1] + distance, speed).setLoopPingPong();
    }

    private void OnDisable()
    {
        LeanTween.cancel(arrows[0]);
        LeanTween.cancel(arrows[1]);
        // Restoring the recorded positions makes the next OnEnable start from rest rather than
        // from a mid-tween position.
        arrows[0].anchoredPosition = originalPositions[0];
        arrows[1].anchoredPosition = originalPositions[1];
    }
}
