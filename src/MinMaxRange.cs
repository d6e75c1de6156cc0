/*
 * A float range whose random value comes from Random.Range, both ends inclusive.
 */
using System;

[Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;

    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(rangeStart, rangeEnd);
    }
}
