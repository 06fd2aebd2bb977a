/*
 * Moves the orthographic game camera after the car with SmoothDamp, drags the left wall object
 * along as the camera advances, and tweens the zoom when the car nears top speed. Init must run
 * first: it reads the car from LevelController, places the camera and wall, and then enables the
 * component. LateUpdate compares the car x positions it stored at the end of the previous two
 * frames to choose a forward or backward rule. Only the forward rule moves the wall or changes the
 * zoom.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public float smoothSpeed;
	public Camera gameCamera;
	public Vector3 cameraOffset;

    /// <summary>
    /// Init overwrites this with 1.2 times the starting size, so an inspector value does not
    /// survive, e.g. a starting size of 5 gives 6.
    /// </summary>
    public float cameraZoomOutSize;
    public float cameraZoomSpeed;
    private bool isZoomedOut;
    private float speedToZoom;
    /// <summary>
    /// Starting orthographic size captured in Init; ZoomIn tweens back to it.
    /// </summary>
    private float cameraZoomInSize;

    public GameObject leftWall;
    public Vector3 leftWallOffset;

    private CarController carController;

    /// <summary>
    /// Car positions saved by the last two LateUpdate calls, so the direction test lags one frame;
    /// equal x on both moves nothing.
    /// </summary>
    private Vector3 oldPosition;
    private Vector3 newPosition;

    /// <summary>
    /// SmoothDamp state passed by ref, so both follow branches share one velocity.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Computed once in Init from the un-zoomed size; only its width is read later.
    /// </summary>
    private Bounds cameraBounds;
    /// <summary>
    /// Camera-to-wall gap right after Init, i.e. |leftWallOffset.x|.
    /// </summary>
    private float wallCameraMinDist;

    public void Init() {
        carController = LevelController.Instance.carController;

        cameraZoomInSize = gameCamera.orthographicSize;
        gameCamera.transform.position = carController.transform.position + cameraOffset;
        // oldPosition is still zero here, so the first frame compares the car x with 0.
        newPosition = carController.transform.position;

        cameraBounds = OrthographicBounds(gameCamera);

        leftWall.transform.position = gameCamera.transform.position + leftWallOffset;
        wallCameraMinDist = Mathf.Abs(gameCamera.transform.position.x - leftWall.transform.position.x);

        cameraZoomOutSize = gameCamera.orthographicSize * 1.2f;
        // Compared with the rigidbody speed, e.g. maxSpeed 20 gives 19.
        speedToZoom = carController.maxSpeed * 0.95f;

        enabled = true;
    }

	private void LateUpdate(){

        if (newPosition.x > oldPosition.x) {

            // Follows forward while the camera's left edge is right of the wall, or the car is
            // past the camera x minus the offset, e.g. camera x 10 and width 20 give edge 0, which
            // passes with the wall at -1.
            if (gameCamera.transform.position.x - cameraBounds.size.x / 2 > leftWall.transform.position.x || carController.transform.position.x > gameCamera.transform.position.x - cameraOffset.x) {
                Vector3 desiredPosition = carController.transform.position + cameraOffset;
                Vector3 smoothedPosition = Vector3.SmoothDamp(gameCamera.transform.position, desiredPosition, ref velocity, smoothSpeed);
                gameCamera.transform.position = smoothedPosition;

                // The wall is reset to camera plus offset only when the gap has grown beyond the
                // initial one; a camera moving toward the wall leaves it in place.
                if (Mathf.Abs(gameCamera.transform.position.x - leftWall.transform.position.x) > wallCameraMinDist) {
                    leftWall.transform.position = gameCamera.transform.position + leftWallOffset;
                }

                // isZoomedOut keeps the zoom-out tween from restarting every frame; a speed
                // exactly equal to the threshold changes nothing.
                if (carController._rigidbody2D.velocity.magnitude > speedToZoom && !isZoomedOut) {
                    ZoomOut();
                } else if (isZoomedOut) {
                    if (carController._rigidbody2D.velocity.magnitude < speedToZoom) {
                        ZoomIn();
                    }
                }
            }

        } else if (newPosition.x < oldPosition.x) {

            // Going backward, the camera follows only while its left edge stays right of the wall,
            // and the zoom is not changed.
            if (gameCamera.transform.position.x - cameraBounds.size.x / 2 > leftWall.transform.position.x) {
                Vector3 desiredPosition = carController.transform.position + cameraOffset;
                Vector3 smoothedPosition = Vector3.SmoothDamp(gameCamera.transform.position, desiredPosition, ref velocity, smoothSpeed);
                gameCamera.transform.position = smoothedPosition;
            }
        }

        oldPosition = newPosition;
        newPosition = carController.transform.position;
	}

	/// <summary>
	/// Height is twice the orthographic size and width is height times the screen aspect, e.g. size
	/// 5 at 1920x1080 gives 17.78 by 10.
	/// </summary>
	public Bounds OrthographicBounds(Camera camera)
	{
		float screenAspect = (float)Screen.width / (float)Screen.height;
		float cameraHeight = camera.orthographicSize * 2;
		Bounds bounds = new Bounds(camera.transform.position, new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
		return bounds;
	}

    void ZoomOut() {

        isZoomedOut = true;

        // Cancels any running zoom tween on this object so a pending zoom-in cannot overwrite the
        // size; starting from the current size keeps a reversal smooth, and cameraZoomSpeed is the
        // tween time.
        LeanTween.cancel(gameObject);

        float oldSize = gameCamera.orthographicSize;
        LeanTween.value(gameObject, oldSize, cameraZoomOutSize, cameraZoomSpeed).setOnUpdate((float size) => {
            gameCamera.orthographicSize = size;
        });
    }

    void ZoomIn() {

        isZoomedOut = false;

        // Same cancel as in ZoomOut, so the two tweens never run together.
        LeanTween.cancel(gameObject);

        float oldSize = gameCamera.orthographicSize;
        LeanTween.value(gameObject, oldSize, cameraZoomInSize, cameraZoomSpeed).setOnUpdate((float size) => {
            gameCamera.orthographicSize = size;
        });
    }
}
