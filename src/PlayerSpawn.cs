/*
 * Gives a spawn point a set distance along the object's forward axis plus a world-space offset,
 * and draws it as an editor gizmo when the object is selected.
 */
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    [Tooltip("Set in relation to center of base")]
    public Vector3 spawnLocationOffset;
    public Vector3 spawnRotation;

    /* Debug Options */
    public Vector3 debugSize;
    public Color color;
    public int distanceFromCenter;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = color;
        Gizmos.DrawWireCube(GetSpawnLocation(), debugSize);
        Gizmos.DrawRay(GetSpawnLocation(), spawnRotation);
    }

    /// <summary>
    /// With position (0, 0, 0), forward (0, 0, 1), distanceFromCenter 5 and offset (1, 0, 0), the
    /// result is (1, 0, 5).
    /// </summary>
    public Vector3 GetSpawnLocation()
    {
        //vector3 of this*distanceFromCenter+offset
        return transform.position + transform.forward * distanceFromCenter + spawnLocationOffset;
    }
}
