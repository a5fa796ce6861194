/*
 * Each frame, sizes a cone object to 90% of the projector's orthographic size and drops it
 * straight down onto the first collider on the "Aim" layer. When nothing below is hit, the cone's
 * child renderer is hidden instead. The material and colour are set once in Awake.
 */
using UnityEngine;

public class AimConeHandler : MonoBehaviour
{
    private Projector aimProjector;
    private MeshRenderer meshRend;
    private Material meshRendMat;
    [SerializeField] private Transform coneTransform;
    [SerializeField] [ColorUsage(true)] private Color coneColor;


    void Awake()
    {
        aimProjector = GetComponent<Projector>();
        meshRend = GetComponentInChildren<MeshRenderer>();
        // Reading .material gives this renderer its own material instance, so the colour set below
        // does not change other objects that share the asset.
        meshRendMat = meshRend.material;
        meshRendMat.color = coneColor;
    }

    // Update is called once per frame
    void Update()
    {
        CheckSize();
        CheckPos();
    }

    private void CheckSize()
    {
        float newSize = aimProjector.orthographicSize * 0.9f;
        // Example: orthographicSize 10 gives the cone a scale of 9 on x and z. The y scale is
        // copied from this object's own scale, not the cone's.
        coneTransform.localScale = new Vector3(newSize, transform.localScale.y, newSize);
    }

    private void CheckPos()
    {
        RaycastHit hit;
        Ray ray = new Ray(this.transform.position, Vector3.down);
        // The ray starts at this object's position, has unlimited range, and is masked to the
        // single layer looked up by name.
        if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Aim")))
        {
            coneTransform.position = hit.point;
            meshRend.enabled = true;
        }
        else
        {
            meshRend.enabled = false;
        }
    }
}
