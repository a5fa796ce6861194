/*
 * Creates a minimap render texture at startup, points this camera at it and shows it on a raw
 * image, then moves and rotates the camera every frame. Update depends on Awake having run first,
 * because Awake may fill in the player transform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MinimapResolution
{
    public int x;
    public int y;
}

public class MinimapCamHandler : MonoBehaviour
{
    [Tooltip("Default: 16")]
    [SerializeField] private int minimapDepth = 16;
    [SerializeField] private MinimapResolution minimapResolution;
    private RenderTexture minimapTexture;
    private Camera cam;
    [SerializeField] private float camSize;
    [SerializeField] private Transform playerTransform;
    [SerializeField] private Vector3 CameraOffset;
    [SerializeField] private RawImage minimapRI;
    [SerializeField] private bool rotateWithPlayer;
    [SerializeField] private bool followPlayer;

    void Awake()
    {
        if (playerTransform == null)
        {
            // With no player assigned, the root of this object's hierarchy is followed instead.
            playerTransform = transform.root;
        }
        
        minimapTexture = new RenderTexture(minimapResolution.x, minimapResolution.y, minimapDepth, RenderTextureFormat.Default);
        minimapTexture.Create();
        
        cam = GetComponent<Camera>();
        cam.orthographicSize = camSize;
        cam.targetTexture = minimapTexture;
        cam.enabled = true;
        
        minimapRI.texture = minimapTexture;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (followPlayer)
        {
            transform.position = playerTransform.position + CameraOffset;
        }
        else
        {
            // When not following, the camera sits at a fixed world point shifted by the offset,
            // and the offset's y alone sets the height.
            transform.position = new Vector3(476 + CameraOffset.x, CameraOffset.y, 375 + CameraOffset.z);
        }
        // A 90-degree X tilt aims the camera straight down. Rotating with the player adds only the
        // player's yaw, so the player's pitch and roll never tilt the map.
        if (!rotateWithPlayer) transform.rotation = Quaternion.Euler(new Vector3(90,0,0));
        else transform.rotation = Quaternion.Euler(new Vector3(90,playerTransform.rotation.eulerAngles.y,0));
    }

    void OnDestroy()
    {
        // The render texture made in Awake would otherwise outlive this camera.
        Destroy(minimapTexture);
    }

}
