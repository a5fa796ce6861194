/*
 * Holds a round timer value, built either directly or from its received JSON form.
 */
using UnityEngine;

public class RoundData
{
    public const string TAG = "RD0";
    public float timer;

    public RoundData(float time)
    {
        this.timer = time;
    }

    public RoundData(JsonRoundData data)
    {
        this.timer = data.timer;
    }
}
