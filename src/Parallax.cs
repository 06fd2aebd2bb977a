using UnityEngine;

/// <summary>
/// Each background layer follows its factor's share of the camera's travel along x, e.g. 0.5
/// moves a layer half as far as the camera.
/// </summary>
public class Parallax : MonoBehaviour
{
    public Transform cameraTransform;
    public Transform[] layers;
    public float[] factors;

    private Vector3 cameraStartPosition;
    private Vector3[] layerStartPositions;

    /// <summary>
    /// Must run after the camera has been placed at the car.
    /// </summary>
    public void Init()
    {
        cameraStartPosition = cameraTransform.position;
        layerStartPositions = new Vector3[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            layerStartPositions[i] = layers[i].position;
        }

        enabled = true;
    }

    private void LateUpdate()
    {
        float cameraTravel = cameraTransform.position.x - cameraStartPosition.x;
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i].position = layerStartPositions[i] + new Vector3(cameraTravel * factors[i], 0, 0);
        }
    }
}
