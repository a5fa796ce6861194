/*
 * Adjusts a minimap icon once at startup using shared settings from IconManager, and can tint it
 * by the owning player's controller index. It then disables itself because it has no per-frame
 * work left.
 */
using UnityEngine;
using XInputDotNetPure;

public class MinimapIconHandler : MonoBehaviour
{
    [Tooltip("Works only if player is in parent")]
    [SerializeField] private bool getPlayerColor;
    private SpriteRenderer spriteRenderer;
    
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Each axis is multiplied separately, so an icon scale of (2,2,1) on a local scale of
        // (0.5,0.5,1) gives (1,1,1). The offset on the next line is added per axis in the same
        // way.
        transform.localScale = new Vector3(IconManager.Instance.minimapIconScale.x * transform.localScale.x, IconManager.Instance.minimapIconScale.y * transform.localScale.y, IconManager.Instance.minimapIconScale.z * transform.localScale.z);
        transform.localPosition = new Vector3(IconManager.Instance.minimapIconOffset.x + transform.localPosition.x, IconManager.Instance.minimapIconOffset.y + transform.localPosition.y, IconManager.Instance.minimapIconOffset.z + transform.localPosition.z);
        if (getPlayerColor) SetPlayerColor();

        enabled = false;
    }

    private void SetPlayerColor()
    {
        // Searches this object and its parents. An index outside these four cases leaves the
        // sprite colour unchanged.
        switch (GetComponentInParent<MovePosController>().playerIndex)
        {
            case PlayerIndex.One:
                spriteRenderer.color = new Color32(50, 0, 0, 255);
                break;
            case PlayerIndex.Two:
                spriteRenderer.color = new Color32(0, 0, 50, 255);
                break;
            case PlayerIndex.Three:
                spriteRenderer.color = new Color32(50, 0, 50, 255);
                break;
            case PlayerIndex.Four:
                spriteRenderer.color = new Color32(0, 50, 0, 255);
                break;
        }
    }
}
