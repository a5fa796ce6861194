/*
 * Fades a mesh's material alpha up and back down once per enable, then disables itself. Start
 * makes the color transparent and disables the component, so enabling it starts a flash; Update
 * calls Flash each frame.
 */
using UnityEngine;

public class flashScript : MonoBehaviour
{
    [SerializeField]       
    private float flashDuration;
    [SerializeField]
    [Range(0f, 1f)]
    private float flashBrightest = 0.5f;
    [SerializeField]
    [Range(0f, 1f)]
    private float flashReturnPoint = 0.5f;

    /// <summary>
    /// Seconds into the flash where alpha peaks and fading out begins; duration 2 with 0.25 and
    /// 0.75 gives 0.5 and 1.5.
    /// </summary>
    private float flashBrightestTimestamp;
    private float flashReturnPointTimestamp;
    private float currentFlashDuration;
    /// <summary>
    /// Zero means no call yet, so the first frame adds no time.
    /// </summary>
    private float lastFlashCall;

    private MeshRenderer mrToBeFlashed;
    private Material mrsMat;
    private Color startColor;



    private void Start()
    {
        mrToBeFlashed = GetComponent<MeshRenderer>();
        // Reading material gives this renderer its own instance, so other objects sharing the
        // material are not faded.
        mrsMat = mrToBeFlashed.material;
        startColor = mrsMat.GetColor("_Color");
        startColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        mrsMat.color = startColor;


        lastFlashCall = 0;
        currentFlashDuration = 0;
        flashBrightestTimestamp = flashDuration * flashBrightest;
        flashReturnPointTimestamp = flashDuration * flashReturnPoint;

        enabled = false;
    }

    private void OnValidate()
    {
        currentFlashDuration = 0;

        // Timestamps are computed in Start and again here, so they follow serialized values edited
        // in the editor; e.g. duration 1 with 0.5 peaks at 0.5 seconds.
        flashBrightestTimestamp = flashDuration * flashBrightest;
        flashReturnPointTimestamp = flashDuration * flashReturnPoint;
    }

    private void Update()
    {
        Flash();
    }

    private void OnEnable()
    {
        // Resetting both fields makes each enable start a new flash from alpha 0.
        currentFlashDuration = 0;
        lastFlashCall = 0;
    }

    private void OnDisable()
    {
        currentFlashDuration = 0;
    }

    private void Flash()
    {
        if (lastFlashCall != 0)
        {
            float elapsedTime = Time.time - lastFlashCall;
            // Accumulates real time since the last call; with 0.5 and 0.5 the alpha rises 0 to 1
            // over the first half, then falls from 1 to 0.
            currentFlashDuration += elapsedTime;
        }
        lastFlashCall = Time.time;

        if (currentFlashDuration <= flashDuration)
        {
            // Between peak and return point neither branch runs, so alpha holds near 1; with the
            // example above, from 0.5 to 1.5 seconds.
            if (currentFlashDuration <= flashBrightestTimestamp)
            {
                float newAlpha = Mathf.Clamp(currentFlashDuration / flashBrightestTimestamp, 0f, 1f);

                mrsMat.color = new Color(startColor.r, startColor.g, startColor.b, newAlpha);
            }
            else if (currentFlashDuration > flashReturnPointTimestamp)
            {
                // Example: duration 2, return at 1.5: at 1.75 alpha is 1 - 0.25 / 0.5 = 0.5.
                float newAlpha = Mathf.Clamp(1f - ((currentFlashDuration - flashReturnPointTimestamp) / (flashDuration - flashReturnPointTimestamp)), 0f, 1f);

                mrsMat.color = new Color(startColor.r, startColor.g, startColor.b, newAlpha);
            }
        }
        else
        {
            mrsMat.color = new Color(startColor.r, startColor.g, startColor.b, 0f);
            enabled = false;
        }
    }
}
