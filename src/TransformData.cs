/*
 * A position and Euler-angle rotation pair used in movement messages. Round and ToMinimalString
 * shorten the numbers before they go into a payload.
 */
using System;
using System.Globalization;
using UnityEngine;

public class TransformData
{
    public Vector3 Position { get; set; }
    public Vector3 Rotation { get; set; }

    public TransformData()
    {
        Position = Vector3.zero;
        Rotation = Vector3.zero;
    }

    public TransformData(Vector3 position, Vector3 rotation)
    {
        Position = position;
        Rotation = rotation;
    }

    public TransformData(Transform transform)
    {
        Position = transform.position;
        Rotation = transform.eulerAngles;
    }

    public TransformData Round(int decimals)
    {
        // Example: decimals 2 gives a multiplier of 100, so 3.14159 becomes Math.Round(314.159) /
        // 100 = 3.14.
        int multiplier = (int)Math.Pow(10, decimals);
        Vector3 position = new Vector3((float)Math.Round(Position.x * multiplier) / multiplier, (float)Math.Round(Position.y * multiplier) / multiplier, (float)Math.Round(Position.z * multiplier) / multiplier);
        Vector3 rotation = new Vector3((float)Math.Round(Rotation.x * multiplier) / multiplier, (float)Math.Round(Rotation.y * multiplier) / multiplier, (float)Math.Round(Rotation.z * multiplier) / multiplier);
        return new TransformData(position, rotation);
    }

    public string ToMinimalString()
    {
        // The format 0.## drops trailing zeros and keeps at most two decimals, so 90 prints as
        // "90" and 1.234 as "1.23". The invariant culture keeps '.' as the separator that
        // ParsePlayerPositions expects.
        return String.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##},{3:0.##},{4:0.##},{5:0.##}",
            Position.x, Position.y, Position.z, 
            Rotation.x, Rotation.y, Rotation.z);
    }
}
