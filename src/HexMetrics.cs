/*
 * Geometry for pointy-topped hexes in the xz plane. innerRadius is outerRadius times √3/2, and the
 * corners run clockwise from the top vertex when seen from above.
 */
using UnityEngine;

public static class HexMetrics
{
    public const float outerRadius = 50.0f;
    public const float innerRadius = outerRadius * 0.866025404f;

    public static Vector3[] corners = {
        new Vector3 (0f, 0f, outerRadius),
        new Vector3 (innerRadius, 0f, 0.5f * outerRadius),
        new Vector3 (innerRadius, 0f, -0.5f * outerRadius),
        new Vector3(0f, 0f, -outerRadius),
        new Vector3(-innerRadius, 0f, -0.5f * outerRadius),
        new Vector3(-innerRadius, 0f, 0.5f * outerRadius)
    };

}
