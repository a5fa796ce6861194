using UnityEngine;

/// <summary>
/// The scene's minimap icon settings, shared by every MinimapIconHandler and MinimapIconPosHandler.
/// </summary>
public class IconManager : MonoBehaviour
{
    public static IconManager Instance;

    public Vector3 minimapIconScale = Vector3.one;
    public Vector3 minimapIconOffset;

    void Awake()
    {
        Instance = this;
    }
}
