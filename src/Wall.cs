using UnityEngine;

/// <summary>
/// Breakable wall: HealthComponent reports what is left of it, and Death comes through SendMessage
/// when it breaks.
/// </summary>
public class Wall : MonoBehaviour
{
    private Vector3 startScale;

    void Awake()
    {
        startScale = transform.localScale;
    }

    /// <summary>
    /// Shrinks the wall's height to the remaining part, e.g. 0.25 leaves a quarter standing.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        transform.localScale = new Vector3(startScale.x, startScale.y * progress, startScale.z);
    }

    void Death()
    {
        Destroy(gameObject);
    }
}
