/*
 * Starting values for an enemy: health, a speed range, fear probability.
 */
using System;

[Serializable]
public class EnemyInitialConfig
{
    public float health;
    public MinMaxRange speedRange;
    public float fearProbability;
}
