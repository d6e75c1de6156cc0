using System;
using UnityEngine;

/// <summary>
/// One enemy kind a spawner may use from wave showInWave on, with the values it starts with.
/// </summary>
[Serializable]
public class SpawnEnemiesConfig
{
    public GameObject enemyPrefab;
    public int showInWave;
    public EnemyInitialConfig initialConfig;
}
