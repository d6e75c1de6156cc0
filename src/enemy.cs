/*
 * Gives an enemy health that drops on ammo hits and on hard collisions, and handles its death a
 * single time. Ammo removes its damage value, while other collisions kill outright above
 * maxResistance or remove a share of health above minResistance. Dead updates score and kill count
 * only for ammo kills, tells the spawn controller that one enemy fewer is alive, spawns a score
 * popup and stops the Talk coroutine, which plays random talk sounds at random intervals until the
 * level is lost. Update also kills the enemy when GameManager's KillEveryone is set, and isDead
 * then blocks further hits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class enemy : MonoBehaviour
{
    [Header("Enemy Config")]
    public GameCharacterNameEnum name;
    public EnemyCategoryEnum category;

    [MinMaxRange(0, 9999)] public MinMaxRange speedRange;
    public float topSpeed;

    [Range(0, 100)] public float fearProbability;
    public float maxLongestsDistanceStop;
    public float minClosestsDistanceStop;
    public bool isDead;

    [Header("Animations")]
    public GameObject scoreAnim;
    public Color textColor;

    public string[] damageSoundsNames;
    public string[] deadSoundsNames;
    public string[] talksSoundNames;

    [Header("References")]
    public LevelConfiguration levelConfiguration;
    public LevelController levelController;
    public SpawnController spawnController;

    public float health = 50;
    public float maxResistance = 27f;
    public float minResistance = 17f; // si lo golpeo con una patata
    public float jump = 2f;
    public float fireRate = 5f;
    public int scorePerDead = 10;

    [Header("Audio")]
    public float talkMaxFrequency=60;
    public float talkMinFrequency=1;
    private System.Collections.IEnumerator _talk;
    private bool running; // coroutine talk is running

    void Start()
    {
        
        // References left empty in the Inspector are taken from the object tagged Level.
        if(levelConfiguration == null)
        {
            levelConfiguration = GameObject.FindWithTag("Level").GetComponent<LevelConfiguration>();
        }
        if(levelController == null)
        {
            levelController = GameObject.FindWithTag("Level").GetComponent<LevelController>();
        }

        if(talksSoundNames != null && talksSoundNames.Length > 0)
        {
            // The enumerator is kept so that Dead can stop this exact coroutine.
            _talk = Talk();
            StartCoroutine(_talk);
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // Once the enemy is dead, further collisions change nothing, so death, score and sounds
        // are not repeated.
        if(isDead)
        {
            return;
        }

        if (col.gameObject.tag.Equals("Ammo"))
        {
            // Ammo damage does not depend on impact speed or on the resistance values.
            float dmg = col.gameObject.GetComponent<Ammo>().damage;
            health -= dmg;

            if(health <= 0)
            {
                health = 0;
                // Only ammo kills pass true, so only they add score and a kill.
                Dead(true);
                isDead = true;
                string deadSoundName = deadSoundsNames[Random.Range(0, deadSoundsNames.Length)];
                PlaySound(deadSoundName);
            }
            else
            {
                string damageSoundName = damageSoundsNames[Random.Range(0, damageSoundsNames.Length)];
                PlaySound(damageSoundName);
            }
        }
        else
        {
            // Other collisions use the impact's relative speed. Above maxResistance is instant
            // death, between minResistance and maxResistance removes a share of health, and at or
            // below minResistance nothing happens.
            if(col.relativeVelocity.magnitude > maxResistance)
            {
                health = 0;
                Dead(false);
                isDead = true;
                string deadSoundName = deadSoundsNames[Random.Range(0, deadSoundsNames.Length)];
                PlaySound(deadSoundName);
            }
            else if(col.relativeVelocity.magnitude > minResistance)
            {
                // cálculo hiper guay de la muerte
                health -= health * col.relativeVelocity.magnitude / maxResistance;

                // The share is health times speed divided by maxResistance. With health 50, speed
                // 20 and maxResistance 27, about 37.04 is lost, leaving about 12.96.
                if(health <= 0)
                {
                    health = 0;
                    Dead(false);
                    isDead = true;
                    string deadSoundName = deadSoundsNames[Random.Range(0, deadSoundsNames.Length)];
                    PlaySound(deadSoundName);
                }
                else
                {
                    string damageSoundName = damageSoundsNames[Random.Range(0, damageSoundsNames.Length)];
                    PlaySound(damageSoundName);
                }
            }
        }
    }

    private System.Collections.IEnumerator Talk()
    {
        running = true;
        while(running)
        {
            // The float overload of Random.Range picks any wait between talkMinFrequency and
            // talkMaxFrequency seconds, so with the defaults between 1 and 60 seconds pass between
            // lines.
            yield return new WaitForSeconds(Random.Range(talkMinFrequency,talkMaxFrequency));

            // A lost level ends the coroutine for good. The check comes after each wait, so no
            // talk sound plays once the level is lost.
            if (levelController.lostLevel) 
            {
                yield break;
            }

            PlaySound(talksSoundNames[Random.Range(0, talksSoundNames.Length)]);
        }
    }

    public void PlaySound(string soundName)
    {
        // Sounds come from the level's enemies bundle. Without AudioManager or a level
        // configuration, the call only logs an error.
        if(AudioManager.instance == null || levelConfiguration == null)
        {
            Debug.LogError("Enemy PlaySound() Error: AudioManager Instance or levelConfiguration are NULL");
            return;
        }

        AudioManager.instance.PlayAudio(levelConfiguration.levelEnemiesBundleName, soundName, false);
    }

    public void StopSound(string soundName)
    {
        if (AudioManager.instance == null || levelConfiguration == null)
        {
            Debug.LogError("Enemy StopSound() Error: AudioManager Instance or levelConfiguration are NULL");
            return;
        }

        AudioManager.instance.StopAudio(levelConfiguration.levelEnemiesBundleName, soundName);
    }

    private void Dead(bool eliminatedByPlayer)
    {
        if(eliminatedByPlayer && GameManager.instance != null)
        {
            GameManager.instance.currentLevelStats.TotalEnemyKilled += 1;
            GameManager.instance.currentLevelStats.Score += scorePerDead;
        }

        // The spawn controller's count is lowered before NextWave is called, whether or not the
        // player made the kill.
        if(spawnController != null)
        {
            spawnController.enemiesAlive--;
            spawnController.NextWave();
        }

        if(!levelController.levelCompleted && !levelController.lostLevel && eliminatedByPlayer && scoreAnim != null)
        {
            // The text is written into the scoreAnim template itself before it is copied, so the
            // new instance shows scorePerDead in textColor.
            Text txt = scoreAnim.transform.Find("Panel").transform.Find("Text").GetComponent<Text>();
            txt.text = scorePerDead.ToString();
            txt.color = textColor;

            // The popup appears 20 world units above the enemy, unrotated.
            GameObject.Instantiate(scoreAnim, new Vector2(transform.position.x, transform.position.y + 20), Quaternion.identity);
        }
        
        // Stopping the stored enumerator ends the talk loop even in the middle of a wait.
        if(_talk != null && running)
        {
            StopCoroutine(_talk);
            running = false;
        }
    }

    void Update()
    {
        if(isDead)
        {
            return;
        }

        // KillEveryone clears enemies without awarding score and without a death sound. isDead
        // then keeps this from repeating each frame.
        if(GameManager.instance != null && GameManager.instance.KillEveryone)
        {
            health = 0;
            Dead(false);
            isDead = true;
        }
    }
}
