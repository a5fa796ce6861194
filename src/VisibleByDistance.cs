/*
 * Fades a sprite in as the owning player comes near: it is fully clear beyond maxDistance, fully
 * opaque within minDistance, and linear in between.
 */
using UnityEngine;

public class VisibleByDistance : MonoBehaviour {
    SpriteRenderer sprite;
    Transform target;

    [SerializeField]
    float maxDistance, minDistance;

    void Start() {
        sprite = GetComponent<SpriteRenderer>();
        TrySetTarget();
    }
    void OnDrawGizmos() {
        Gizmos.DrawWireSphere( transform.position, maxDistance );
        Gizmos.DrawWireSphere( transform.position, minDistance );
    }
    void Update() {
        if ( target != null ) {
            float distance = Vector3.Distance( transform.position, target.transform.position );
            if ( distance > maxDistance ) {
                if ( sprite.color.a > 0 ) {
                    sprite.color = new Color( sprite.color.r, sprite.color.g, sprite.color.b, 0.0f );
                }
                return;
            }
            // With minDistance 5 and maxDistance 15, a distance of 10 gives x 0.5 and alpha 0.5;
            // distances under 5 clamp to alpha 1.
            float x = Mathf.Clamp( ( distance - minDistance ) / ( maxDistance - minDistance ), 0.0f, 1.0f );
            Color col = sprite.color;
            col.a = 1.0f - x;
            sprite.color = col;
        }
        else {
            // Try to set target... 
            TrySetTarget();
        }
    }
    void TrySetTarget() {
        try {
            // Any exception, such as no PlayerBase parent or no player yet, is caught and only
            // logged, and Update tries again every frame until a target is found.
            target = transform.GetComponentInParent<PlayerBase>().player.transform;
        }
        catch {
            Debug.LogWarning( "Player not assigned yet, wait for map to generate" );
        }
    }
}
