/*
 * Keeps an icon over its target every frame at the offset's fixed height, and turns it with the
 * target's yaw only.
 */
using UnityEngine;

public class MinimapIconPosHandler : MonoBehaviour
{
    [SerializeField]private Transform target;
    private void Update()
    {
        transform.position = new Vector3(IconManager.Instance.minimapIconOffset.x + target.position.x, IconManager.Instance.minimapIconOffset.y, IconManager.Instance.minimapIconOffset.z + target.position.z);
        transform.rotation = Quaternion.Euler(90, target.rotation.eulerAngles.y, 0);
    }
}
