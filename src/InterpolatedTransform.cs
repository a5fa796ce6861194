using UnityEngine;

/// <summary>
/// Smooths an object moved in FixedUpdate: each frame shows it between its last two fixed-step
/// poses, so it does not stutter when the frame rate and the fixed rate differ.
/// </summary>
public class InterpolatedTransform : MonoBehaviour
{
    private Vector3 previousPosition;
    private Vector3 latestPosition;
    private Quaternion previousRotation;
    private Quaternion latestRotation;

    void OnEnable()
    {
        previousPosition = latestPosition = transform.position;
        previousRotation = latestRotation = transform.rotation;
    }

    void FixedUpdate()
    {
        previousPosition = latestPosition;
        previousRotation = latestRotation;
        latestPosition = transform.position;
        latestRotation = transform.rotation;
    }

    void Update()
    {
        // How far this frame is into the current fixed step, e.g. 0.01 s into 0.02 s gives 0.5.
        float t = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
        transform.position = Vector3.Lerp(previousPosition, latestPosition, t);
        transform.rotation = Quaternion.Lerp(previousRotation, latestRotation, t);
    }
}
