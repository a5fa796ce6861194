/*
 * Serializable round timer value; the parameterless constructor starts it at 300.
 */
using System;

[Serializable]
public class JsonRoundData : DomainObject
{
    public float timer;
    public JsonRoundData()
    {
        this.timer = 300f;
    }
    public JsonRoundData(float time)
    {
        this.timer = time;
    }
}
