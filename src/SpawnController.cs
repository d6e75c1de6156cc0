/*
 * Runs the level's waves as one coroutine pass per wave. Each pass waits, announces the wave, then
 * spawns either regular enemies chosen from configs unlocked by wave number, or bosses after a run
 * of regular waves. It wires each spawn to this spawner, the player and the lose manager, and
 * counts it in enemiesAlive. After spawning, a pass grows the per-wave counts and doubles the stat
 * increments, then calls NextWave. NextWave starts the next pass only once no enemy is alive and
 * no pass is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// IMPORTANT!
///
/// THIS CLASS HAS BEEN MODIFIED IN SOME WAYS TO ALLOW UNLIMITED WAVES AND THE INCREMENT OPTIONS PER WAVE!!
/// </summary>
public class SpawnController : MonoBehaviour
{
    /// <summary>
    /// Awake reads LevelConfiguration and LevelController, and through it the player, from this
    /// object, so it must be set before the scene starts.
    /// </summary>
    [Header("Asssing this components is Required!")]
    public GameObject LevelParent;
    LevelConfiguration levelConfiguration;
    LevelController levelController;

    GameObject player;
    public LoseManager loseManager;

    [Header("Animation")]
    public string TextWavesTitle;
    /// <summary>
    /// Localized wave title, looked up once in Awake from the TextWavesTitle tag and shown as title
    /// plus wave number.
    /// </summary>
    private string _waveText;
    public Animator wavesAnimationInPanel;
    public TMPro.TextMeshProUGUI wavesAnimationText;

    [Header("Spawn Information")]
    public int enemiesAlive = 0;
    /// <summary>
    /// Each array used by a spawning category must be non-empty, because spawn points are picked by
    /// a random index into it.
    /// </summary>
    public GameObject[] spawnPointsGround, spawnPointsAir;

    [Header("Waves Config")]
    public bool autoStart = true, infiniteWaves;
    public int currentWave = 1, totalWaves;
    public bool noBosses;

    [Header("Enemies ----------------------------------------------------------------------")]
    public GameObject[] enemyPrefabs;
    /// <summary>
    /// Each config carries a prefab, the first wave it may appear in and initial values used when
    /// enemySetInitialValues is on.
    /// </summary>
    public SpawnEnemiesConfig[] enemiesPrefabsConfigurations;
    [Header("")]
    public bool enemySetInitialValues;

    [Header("Bosses ----------------------------------------------------------------------")]
    public GameObject[] bossPrefabs;
    [Header("")]
    public bool bossSetInitialValues;

    [Header("Audio")]
    public string waveCompletedSoundName = "Ship_Bell";

    Transform currentSpawnPoint;

    /// <summary>
    /// The pass currently scheduled or running. Stopping it needs this same iterator instance.
    /// </summary>
    IEnumerator _spawner;

    GameObject[] totalEnemiesSpawned;

    [Header("Spawing Config")]
    public float initialStartDelay = 6;
    public float delayAfterWaves = 3;

    /// <summary>
    /// Regular waves needed before a boss wave. With 4, waves 1–5 are regular and wave 6 brings
    /// bosses, because the counter must exceed this value.
    /// </summary>
    public int wavesBeforeBosses = 4;

    [Header(" ")]
    //Initial values assignment
    public int enemiesPerWave = 5;
    public int enemiesPerWaveIncrement = 1;
    public float enemyWaveSpawnInterval = 5;
    public float enemySpeed = 1;
    public float enemyHealth = 1;

    [Header("")]
    public float enemySpeedIncrement = 1;
    public float enemyHealthIncrement = .5f;
    public float enemyFireRateIncrement = .5f;
    /// <summary>
    /// Subtracted once from each enemy prefab's own fear, not accumulated across waves.
    /// </summary>
    public float enemyFearDecrement = 10;

    /// <summary>
    /// bossesPerWave grows by bossesPerWaveIncrement after each boss wave.
    /// </summary>
    public int bossesPerWave = 2;
    public int bossesPerWaveIncrement = 1;
    public float bossesWaveSpawnInterval = 10;
    public float bossSpeed = 1;
    public float bossHealth = 1;

    [Header("")]
    public float bossSpeedIncrement = 1;
    public float bossHealthIncrement = .5f;
    public float bossFireRateIncrement = .5f;

    UtilsCustom utils = new UtilsCustom();
    private void Awake()
    {
        if (_spawner != null)
        {
            _spawner = null;
        }

        // Awake prepares a pass with the initial delay. startSpawning replaces it with a fresh one
        // before starting.
        _spawner = Spawning(initialStartDelay);

        levelConfiguration = LevelParent.GetComponent<LevelConfiguration>();
        levelController = LevelParent.GetComponent<LevelController>();
        player = LevelParent.GetComponent<LevelController>().player;
        _waveText = utils.getLanguageByTagName(new string[] { TextWavesTitle })[0];
    }

    /// <summary>
    /// Regular waves since the last boss wave. It is only counted when bosses are enabled.
    /// </summary>
    int helperCountToBosses = 0;
    /// <summary>
    /// True from the start of a pass's delay until its spawning ends. It also gates stopSpawning
    /// and NextWave.
    /// </summary>
    public bool running = false;
    void Start()
    {
        if (autoStart)
        {
            startSpawning();
        }
    }

    public void startSpawning()
    {
        // Only the wave number restarts. Grown counts, doubled increments and the boss counter
        // keep their current values.
        currentWave = 1;

        if (running) stopSpawning();

        // A pass that was running has just been stopped and a finished one cannot restart, so a
        // new iterator is made every time.
        _spawner = Spawning(initialStartDelay);

        StartCoroutine(_spawner);
    }

    public void stopSpawning()
    {
        // Only stops while running is true; once a wave has finished spawning, startSpawning makes a
        // new iterator.
        if (running && _spawner != null)
        {
            StopCoroutine(_spawner);
            _spawner = null;
        }
    }

    IEnumerator Spawning(float spawnDelay)
    {
        // Ends the coroutine once totalWaves waves have spawned.
        if (!infiniteWaves)
        {
            // Example: with totalWaves 3, the pass for wave 4 ends here without calling NextWave,
            // so the chain stops. A value of 0 stops it before any wave.
            if (totalWaves.Equals(0) || currentWave > totalWaves)
            {
                Debug.Log("ALL WAVES COMPLETED Total: " + totalWaves);
                yield break;
            }
        }

        running = true;

        yield return new WaitForSeconds(spawnDelay);

        if (wavesAnimationInPanel != null && wavesAnimationText != null)
        {
            // The panel's object must also carry an AutoTypeText component.
            wavesAnimationInPanel.GetComponent<AutoTypeText>().SetAutoText(_waveText + " " + currentWave);
            wavesAnimationInPanel.gameObject.SetActive(true);
            wavesAnimationInPanel.SetBool("show", true);
        }

        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayAudio(levelConfiguration.levelBundleName, waveCompletedSoundName, false);
        }

        if (GameManager.instance != null)
        {
            // Records the highest wave reached in the current level's stats.
            GameManager.instance.currentLevelStats.MaxWaves = currentWave;
        }

        // YOU DECIDE HOW THINGS SHOULD SPAWN IN YOUR LEVEL
        //All enemies and boss waves will spawns in spawnPointe positions, PLEASE! create a diferent spawn point for each type of characters
        if (!noBosses && helperCountToBosses > wavesBeforeBosses)
        {
            // Resetting here means the next boss wave again needs wavesBeforeBosses + 1 regular
            // waves first.
            helperCountToBosses = 0;

            Debug.LogError("Lanzando Jefes! Oleada: " + currentWave + " Bosses per Wave: " + bossesPerWave);

            if (bossPrefabs != null && bossPrefabs.Length > 0 && bossesPerWave > 0)
            {
                for (int i = 0; i < bossesPerWave; i++)
                {
                    // The integer Range excludes its upper bound, so any prefab index can come up.
                    GameObject ourBoss = bossPrefabs[UnityEngine.Random.Range(0, bossPrefabs.Length)];
                    enemy bossComponent = ourBoss.GetComponent<enemy>();

                    // The boss's category chooses the spawn array. GroundAir flips a coin between
                    // ground and air, since Range(0, 2) yields 0 or 1.
                    switch (bossComponent.category)
                    {
                        case EnemyCategoryEnum.Air:
                            currentSpawnPoint = spawnPointsAir[UnityEngine.Random.Range(0, spawnPointsAir.Length)].transform;
                            break;
                        case EnemyCategoryEnum.Ground:
                            currentSpawnPoint = spawnPointsGround[UnityEngine.Random.Range(0, spawnPointsGround.Length)].transform;
                            break;
                        case EnemyCategoryEnum.GroundAir:
                            if (UnityEngine.Random.Range(0, 2) % 2 == 0)
                            {
                                currentSpawnPoint = spawnPointsGround[UnityEngine.Random.Range(0, spawnPointsGround.Length)].transform;
                            }
                            else
                            {
                                currentSpawnPoint = spawnPointsAir[UnityEngine.Random.Range(0, spawnPointsAir.Length)].transform;
                            }
                            break;
                    }

                    GameObject bossInstance = Instantiate(ourBoss, currentSpawnPoint.position, Quaternion.identity);
                    enemy bossInstanceEnemy = bossInstance.GetComponent<enemy>();

                    bossInstanceEnemy.spawnController = this;
                    bossInstanceEnemy.levelConfiguration = levelConfiguration;

                    // Parenting keeps spawned characters under this spawner in the hierarchy.
                    bossInstanceEnemy.transform.parent = transform;

                    // Soldier and Police both use the Soldier component. Each gets the player and
                    // lose manager before its own Start runs.
                    switch (bossInstanceEnemy.name)
                    {
                        case GameCharacterNameEnum.Soldier:
                            Soldier charAux = bossInstanceEnemy.GetComponent<Soldier>();
                            if (charAux != null)
                            {
                                charAux.player = player;
                                charAux.loseManager = loseManager;
                            }
                            break;

                        case GameCharacterNameEnum.Police:
                            Soldier charAuxP = bossInstanceEnemy.GetComponent<Soldier>();
                            if (charAuxP != null)
                            {
                                charAuxP.player = player;
                                charAuxP.loseManager = loseManager;
                            }
                            break;

                        case GameCharacterNameEnum.Dron:
                            Dron charAuxD = bossInstanceEnemy.GetComponent<Dron>();
                            if (charAuxD != null)
                            {
                                charAuxD.player = player;
                                charAuxD.loseManager = loseManager;
                            }
                            break;
                    }

                    enemiesAlive += 1;

                    if (bossSetInitialValues)
                    {
                        bossInstance.GetComponent<enemy>().health = bossHealth;
                    }
                    else
                    {
                        // Example: with wavesBeforeBosses 4, the first boss wave is 6, which
                        // passes this check, so every boss gets the increments.
                        if (currentWave >= wavesBeforeBosses + 1)
                        {
                            bossInstanceEnemy.GetComponent<enemy>().health += bossHealthIncrement;
                            bossInstanceEnemy.GetComponent<enemy>().fireRate += bossFireRateIncrement;
                        }
                    }

                    // The wait follows every boss, including the last, so the pass ends one
                    // interval after the final spawn.
                    yield return new WaitForSeconds(bossesWaveSpawnInterval);

                }

                //Set the quantity of enemies per wave incrementing the default value + the setted increment
                bossesPerWave = bossesPerWave + bossesPerWaveIncrement;
                // Example: a 0.5 health increment becomes 1, then 2, then 4 over successive boss
                // waves.
                bossHealthIncrement = (bossHealthIncrement + bossHealthIncrement);
                bossSpeedIncrement = (bossSpeedIncrement + bossSpeedIncrement);
                bossFireRateIncrement = (bossFireRateIncrement + bossFireRateIncrement);
            }
        }
        else
        {
            if (!noBosses)
            {
                helperCountToBosses += 1;
            }

            if (enemiesPrefabsConfigurations != null && enemiesPerWave > 0)
            {
                List<SpawnEnemiesConfig> possibleEnemiesForThisAssault = new List<SpawnEnemiesConfig>();

                for (int i = 0; i < enemiesPrefabsConfigurations.Length; i++)
                {
                    // Configs stay eligible from their showInWave onwards; if none qualify, the
                    // wave spawns nobody.
                    if (currentWave >= enemiesPrefabsConfigurations[i].showInWave)
                    {
                        possibleEnemiesForThisAssault.Add(enemiesPrefabsConfigurations[i]);
                    }
                }

                // The loop stops at once if no config qualifies, and it picks configs uniformly at
                // random with repeats.
                for (int i = 0; i < enemiesPerWave && possibleEnemiesForThisAssault.Count > 0; i++)
                {
                    GameObject ourEnemy = null;

                    int ourIndex = UnityEngine.Random.Range(0, possibleEnemiesForThisAssault.Count);

                    ourEnemy = possibleEnemiesForThisAssault[ourIndex].enemyPrefab;

                    // A config without a prefab still uses up one slot of the wave.
                    if (ourEnemy == null) continue;

                    enemy enemyComponent = ourEnemy.GetComponent<enemy>();

                    switch (enemyComponent.category)
                    {
                        case EnemyCategoryEnum.Air:
                            currentSpawnPoint = spawnPointsAir[UnityEngine.Random.Range(0, spawnPointsAir.Length)].transform;
                            break;
                        case EnemyCategoryEnum.Ground:
                            currentSpawnPoint = spawnPointsGround[UnityEngine.Random.Range(0, spawnPointsGround.Length)].transform;
                            break;
                        case EnemyCategoryEnum.GroundAir:
                            if (UnityEngine.Random.Range(0, 2) % 2 == 0)
                            {
                                currentSpawnPoint = spawnPointsGround[UnityEngine.Random.Range(0, spawnPointsGround.Length)].transform;
                            }
                            else
                            {
                                currentSpawnPoint = spawnPointsAir[UnityEngine.Random.Range(0, spawnPointsAir.Length)].transform;
                            }
                            break;
                    }

                    GameObject enemyInstance = Instantiate(ourEnemy, currentSpawnPoint.position, Quaternion.identity);
                    enemy enemyInstanceEnemy = enemyInstance.GetComponent<enemy>();

                    enemyInstanceEnemy.spawnController = this;
                    enemyInstanceEnemy.levelConfiguration = levelConfiguration;

                    enemyInstance.transform.parent = transform;

                    switch (enemyInstanceEnemy.name)
                    {
                        case GameCharacterNameEnum.Soldier:
                            Soldier charAux = enemyInstance.GetComponent<Soldier>();
                            if (charAux != null)
                            {
                                charAux.player = player;
                                charAux.loseManager = loseManager;
                            }
                            break;

                        case GameCharacterNameEnum.Police:
                            Soldier charAuxP = enemyInstance.GetComponent<Soldier>();
                            if (charAuxP != null)
                            {
                                charAuxP.player = player;
                                charAuxP.loseManager = loseManager;
                            }
                            break;

                        case GameCharacterNameEnum.Dron:
                            Dron charAuxD = enemyInstance.GetComponent<Dron>();
                            if (charAuxD != null)
                            {
                                charAuxD.player = player;
                                charAuxD.loseManager = loseManager;
                            }
                            break;
                    }

                    enemiesAlive += 1;

                    if (enemySetInitialValues)
                    {
                        // Reads the same config the prefab came from, using ourIndex.
                        SpawnEnemiesConfig eConfig = possibleEnemiesForThisAssault[ourIndex];
                        enemyInstance.GetComponent<enemy>().health = eConfig.initialConfig.health;
                        enemyInstance.GetComponent<enemy>().speedRange = eConfig.initialConfig.speedRange;
                        enemyInstance.GetComponent<enemy>().fearProbability = eConfig.initialConfig.fearProbability;
                    }
                    else
                    {
                        // Example: with enemyHealthIncrement 0.5 the bonus is 0 in wave 1, 1 in
                        // wave 2 and 2 in wave 3, because doubling happens after each wave. The
                        // speed range start rises by only 30% of the speed increment.
                        if (currentWave > 1)
                        {
                            enemyInstance.GetComponent<enemy>().health += enemyHealthIncrement;
                            enemyInstance.GetComponent<enemy>().speedRange.rangeStart += (enemySpeedIncrement * .3f);
                            enemyInstance.GetComponent<enemy>().speedRange.rangeEnd += enemySpeedIncrement;
                            enemyInstance.GetComponent<enemy>().fireRate += enemyFireRateIncrement;
                            // Fear at or below 0 is replaced by a random 0–100. Otherwise it drops
                            // by the fixed decrement, for example 30 becomes 20.
                            enemyInstance.GetComponent<enemy>().fearProbability = enemyInstance.GetComponent<enemy>().fearProbability <= 0 ? Random.Range(0, 101)
                            : enemyInstance.GetComponent<enemy>().fearProbability - enemyFearDecrement;
                        }
                    }

                    // Like bosses, the wait follows every enemy, including the last.
                    yield return new WaitForSeconds(enemyWaveSpawnInterval);

                }

                //Set the quantity of enemies per wave incrementing the default value + the setted increment
                enemiesPerWave = enemiesPerWave + enemiesPerWaveIncrement;
                enemyHealthIncrement = (enemyHealthIncrement + enemyHealthIncrement);
                enemySpeedIncrement = (enemySpeedIncrement + enemySpeedIncrement);
                enemyFireRateIncrement = (enemyFireRateIncrement + enemyFireRateIncrement);
                
            }
        }

        // Clearing running before the call lets NextWave start the next wave right away if all of
        // this wave's enemies are already dead.
        running = false;

        NextWave();

    }


    /// <summary>
    /// Called at the end of each spawn pass and from elsewhere; it only acts when no enemies are
    /// left and no pass is running, so a kill during a pass starts no wave.
    /// </summary>
    public void NextWave()
    {
        // !!! NOTE! USE THIS EVENT TO SEE WHEN A WAVE HAS CLEARED
        if (enemiesAlive == 0 && !running)
        {
            // A lost level ends the wave chain here.
            if (levelController.lostLevel)
                return;

            if (GameManager.instance != null && GameManager.instance.KillEveryone)
            {
                GameManager.instance.KillEveryone = false;
            }

            // The wave number advances before the next pass is built, so that pass announces and
            // limits by the new number.
            currentWave++;

            //stop the spawn coroutine
            if (!running && _spawner != null)
            {
                stopSpawning();
            }

            //run the spawn coroutine after delay
            _spawner = Spawning(delayAfterWaves);

            // Without regular prefabs or boss prefabs to spawn, no further pass is started.
            if ((enemyPrefabs != null && enemiesPerWave > 0) || (!noBosses && bossPrefabs != null && bossesPerWave > 0))
            {
                StartCoroutine(_spawner);
            }
            else
            {
                Debug.LogError("SpawnController: No Prefabs or waves are Zero! Spawning Stopped! ");
            }

        }

    }
}
