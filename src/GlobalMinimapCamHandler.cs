/*
 * Renders one camera into a render texture built at startup and shows that texture on a UI raw
 * image as a whole-map view. OnValidate writes the orthographic size into the camera while
 * editing. Awake creates the texture from the serialized resolution and hands it to both the
 * camera and the image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GlobalMinimapResolution
{
    public int x;
    public int y;
}

public class GlobalMinimapCamHandler : MonoBehaviour
{
    [Tooltip("Default: 16")]
    private int minimapDepth = 16;
    [SerializeField] private int cameraSize;
    [SerializeField] private GlobalMinimapResolution minimapResolution;
    private RenderTexture globalMinimapTexture;
    private Camera cam;
    [SerializeField] private RawImage globalMinimapRI;

    void OnValidate()
    {
        GetComponent<Camera>().orthographicSize = cameraSize;
    }

    void Awake()
    {
        globalMinimapTexture = new RenderTexture(minimapResolution.x, minimapResolution.y, minimapDepth, RenderTextureFormat.Default);
        globalMinimapTexture.Create();
        
        cam = GetComponent<Camera>();
        // Setting targetTexture sends the camera's output into the texture instead of the screen.
        cam.targetTexture = globalMinimapTexture;
        cam.enabled = true;
        
        globalMinimapRI.texture = globalMinimapTexture;
    }

    void OnDestroy()
    {
        // The render texture made in Awake would otherwise outlive this camera.
        Destroy(globalMinimapTexture);
    }
}
