using UnityEngine;

public class AttachToCamera : MonoBehaviour
{
    public Camera playerCam;
    public Canvas canvas;

    /// <summary>
    /// Detaches from the player and renders the canvas just in front of the player's camera. 0.301
    /// sits just past a near clip plane of 0.3.
    /// </summary>
    void OnEnable()
    {
        // The references are found through the player while it is still the parent; later
        // enables keep them.
        if (transform.parent)
            GetReferences();
        transform.parent = null;
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.planeDistance = 0.301f;
        canvas.worldCamera = playerCam;
    }

    /// <summary>
    /// The retry only runs when both references are missing. If they stay missing, the recursion
    /// never ends.
    /// </summary>
    void GetReferences()
    {
        playerCam = GetComponentInParent<Player>().playerCamera;
        canvas = GetComponent<Canvas>();
        if (!playerCam && !canvas)
            GetReferences();
    }
}
