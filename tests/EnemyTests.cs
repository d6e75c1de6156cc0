/*
 * Drives enemy and spawner behaviour inside a running level and checks spawned enemy components,
 * level stats and audio sources after advancing the engine with EngineHost frames. Play loads a
 * level through Game.ToLevel and sets how many enemies each wave spawns. Every test calls it
 * first, because the level and spawner fields come only from it. The other helpers place kinematic
 * bodies carrying Ammo to provoke hits and senses, remove them after a short wait, or raise
 * GameManager's KillEveryone flag for one frame. Wait times such as 5.5 or 10 seconds are chosen
 * to land just after a spawn or wave announcement.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
    /// <summary>
    /// Assigned only by Play, so it is null until a test calls Play.
    /// </summary>
    LevelController level;
    SpawnController spawner;
    /// <summary>
    /// Read through GameManager.instance on every access, so it always reflects the stats of the
    /// level currently loaded.
    /// </summary>
    static LevelStats Stats => GameManager.instance.currentLevelStats;
    /// <summary>
    /// Re-queried on every access from the spawner's children. Dead enemies that are still in the
    /// hierarchy are filtered out, so the count drops as soon as isDead is set. Each access returns
    /// a new array.
    /// </summary>
    enemy[] Living => spawner.GetComponentsInChildren<enemy>().Where(e => !e.isDead).ToArray();
    /// <summary>
    /// Names of the scene objects whose AudioSources carry enemy chatter; checked through Playing
    /// and Heard.
    /// </summary>
    static readonly string[] Talk = { "Enemy_Talk_1", "Enemy_Talk_2" };

    void Play(int perWave = 2)
    {
        level = Game.ToLevel();
        spawner = level.spawnController;
        // Set after the level is loaded but before any wave starts, so the first wave already uses
        // this count.
        spawner.enemiesPerWave = perWave;
    }

    static void Wait(float s) => EngineHost.Run(s);

    static void Kill()
    {
        // The flag is set but never cleared here; one frame lets every enemy read it.
        GameManager.instance.KillEveryone = true;
        EngineHost.Frame();
    }

    /// <summary>
    /// GameObject.Find returns null for a missing name, so an absent audio object makes this throw
    /// rather than return false. The check covers only the current frame.
    /// </summary>
    static bool Playing(string[] names) => names.Any(n => GameObject.Find(n).GetComponent<AudioSource>().isPlaying);

    /// <summary>
    /// Steps s * 60 frames, which assumes 60 frames per second; for example, 2.5 s gives 150
    /// frames.
    /// </summary>
    static bool Heard(float s, string[] names)
    {
        bool heard = false;
        for (int i = 0; i < s * 60; i++)
        {
            EngineHost.Frame();
            // OR-accumulated, so a clip that plays in any single frame counts even if it ends
            // before the loop does.
            heard |= Playing(names);
        }
        return heard;
    }

    /// <summary>
    /// The body is created inside EngineHost.Build and returned through the captured variable.
    /// Being kinematic, it ignores gravity but still moves with velocity v. Its Ammo deals 25, half
    /// of a wave-1 soldier's 50 health.
    /// </summary>
    internal static GameObject Body(Vector3 at, string tag, Vector2 v = default)
    {
        GameObject g = null;
        EngineHost.Build(() =>
        {
            g = new GameObject(tag) { tag = tag };
            g.transform.position = at;
            Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
            rb.isKinematic = true;
            rb.velocity = v;
            g.AddComponent<BoxCollider2D>();
            g.AddComponent<Ammo>().damage = 25;
        });
        return g;
    }

    static void Hit(enemy e, string tag, float speed = 0)
    {
        // Placed on the enemy, moving left at speed; speed 0 gives a still body. The "Ammo" tag is
        // scored as an ammo hit, while "Untagged" is treated as an impact whose damage depends on
        // speed.
        GameObject g = Body(e.transform.position, tag, new Vector2(-speed, 0));
        Wait(0.05f);
        // Destroying the body and stepping a frame ensures it is gone before the next Hit places
        // another.
        Object.Destroy(g);
        EngineHost.Frame();
    }

    /// <summary>
    /// Builds an air enemy prefab with a top speed of 6, fear probability 30 and a speed range of 2
    /// to 4, carrying the Dron behaviour.
    /// </summary>
    static GameObject Drone() => EngineHost.Prefab(() =>
    {
        GameObject g = new GameObject("Dron") { tag = "Enemy" };
        enemy e = g.AddComponent<enemy>();
        e.name = GameCharacterNameEnum.Dron;
        e.category = EnemyCategoryEnum.Air;
        e.topSpeed = 6;
        e.fearProbability = 30;
        e.speedRange = new MinMaxRange { rangeStart = 2, rangeEnd = 4 };
        g.AddComponent<Dron>();
        return g;
    });

    [Fact]
    public void WavesAnnounceSpawnTheirConfigsGrowAndFollowTheLastDeath()
    {
        Play();
        GameObject soldier = spawner.enemiesPrefabsConfigurations[0].enemyPrefab;
        // The soldier config is kept first, and a drone config is added that may only appear from
        // wave 2 onward.
        spawner.enemiesPrefabsConfigurations = new[] { spawner.enemiesPrefabsConfigurations[0], new SpawnEnemiesConfig { enemyPrefab = Drone(), showInWave = 2 } };
        spawner.noBosses = false;
        // Bosses come after one wave; the plain soldier prefab is reused as the single boss.
        spawner.wavesBeforeBosses = 1;
        spawner.bossPrefabs = new[] { soldier };
        spawner.bossesPerWave = 1;
        // At 5.5 s, wave 1 has been announced with the bell, and only the first of its two
        // soldiers exists.
        Wait(5.5f);
        Assert.Equal("Wave 1", spawner.wavesAnimationText.text);
        Assert.True(Playing(new[] { "Ship_Bell" }));
        Assert.Equal(1, Stats.MaxWaves);
        enemy first = Living.Single();
        Soldier s = first.GetComponent<Soldier>();
        // The tuple comparison checks that the spawned soldier was wired to this level's spawner,
        // player and lose manager.
        Assert.Equal((spawner, level.player, level.loseManager), (first.spawnController, s.player, s.loseManager));
        Assert.InRange(first.transform.position.x, 68, 70);
        Wait(4.5f);
        Assert.Equal(2, spawner.enemiesAlive);
        // Wave-1 values: health 50, speed range 2 to 4, fear 30, fire rate 5.
        Assert.All(Living, e => Assert.Equal("Soldier 50 2 4 30 5", $"{e.name} {e.health} {e.speedRange.rangeStart} {e.speedRange.rangeEnd} {e.fearProbability} {e.fireRate}"));
        Kill();
        // After the wave is cleared, the counter moves to wave 2 within 2.9 s, and its first enemy
        // appears only in the next 0.2 s.
        Wait(2.9f);
        Assert.Equal((0, 2), (spawner.enemiesAlive, spawner.currentWave));
        Assert.Empty(Living);
        Wait(0.2f);
        Assert.Single(Living);
        Wait(7f);
        // Wave 2 brings three enemies: the two soldiers per wave plus the drone enabled by
        // showInWave 2.
        Assert.Equal(("Wave 2", 2, 3), (spawner.wavesAnimationText.text, Stats.MaxWaves, spawner.enemiesAlive));
        foreach (enemy e in Living)
        {
            // Compared with wave 1, health goes from 50 to 51, range start from 2 to 2.6, fear
            // from 30 to 20 and fire rate from 5 to 6, and the range end reads 6 for both kinds.
            Assert.Equal("51 2.6 6 20 6", $"{e.health} {e.speedRange.rangeStart:0.##} {e.speedRange.rangeEnd} {e.fearProbability} {e.fireRate}");
            // Air enemies spawn at a height of exactly 25, while ground enemies spawn at or below
            // 3.
            Assert.True(e.category == EnemyCategoryEnum.Air ? e.transform.position.y == 25 : e.transform.position.y <= 3);
        }
        // The prefab keeps its wave-1 range, so the per-wave growth is applied only to the spawned
        // copies.
        Assert.Equal(2, soldier.GetComponent<enemy>().speedRange.rangeStart);
        // Clearing wave 2 leads to wave 3, which is the boss wave and logs the line checked next.
        // Only one boss is alive, matching bossesPerWave.
        string log = Game.Output(() => { Kill(); Wait(3.2f); });
        Assert.Contains("Lanzando Jefes! Oleada: 3", log);
        Assert.Single(Living);
    }

    [Fact]
    public void StopSpawningStopsARunningWaveAndNoWaveFollowsALoss()
    {
        Play();
        Wait(5.5f);
        // Called after the first soldier of wave 1 has spawned, so the second soldier never comes.
        spawner.stopSpawning();
        Wait(4);
        Assert.Single(Living);
        // After losing, clearing the field must not start wave 2; the wave counter stays at 1.
        level.Lose();
        Kill();
        Wait(4);
        Assert.Equal((0, 1), (spawner.enemiesAlive, spawner.currentWave));
        Assert.Empty(Living);
    }

    [Fact]
    public void AmmoAndImpactsTakeHealthAndOnlyThePlayersKillScores()
    {
        Play();
        // Both wave-1 soldiers are alive after 10 s.
        Wait(10);
        enemy a = Living[0], b = Living[1];
        // Shifts b 8 units to the right so that bodies placed on a cannot touch it.
        b.GetComponent<Rigidbody2D>().position += new Vector2(8, 0);
        Hit(a, "Ammo");
        Assert.Equal(25, a.health);
        Assert.True(Playing(new[] { "Enemy_Damage" }));
        // Two 25-damage ammo hits take a from 50 to 0.
        Hit(a, "Ammo");
        Assert.True(a.isDead && a.health == 0 && Playing(new[] { "Enemy_Dead" }));
        // A kill by the player's ammo adds 1 to the kill count and 10 to the score.
        Assert.Equal((1, 10, 1), (Stats.TotalEnemyKilled, Stats.Score, spawner.enemiesAlive));
        GameObject popup = GameObject.Find("ScorePopup(Clone)");
        Text text = popup.transform.Find("Panel/Text").GetComponent<Text>();
        Assert.Equal(("10", Color.yellow), (text.text, text.color));
        // The popup spawns 20 units above the dead enemy.
        Assert.Equal(a.transform.position.y + 20, popup.transform.position.y, 1);
        Object.Destroy(popup);
        Hit(b, "Untagged", 10);
        // An impact at speed 10 does no damage.
        Assert.Equal(50, b.health);
        Hit(b, "Untagged", 20);
        // An impact at speed 20 removes 50 * 20 / 27, about 37.0, leaving about 13.0.
        Assert.Equal(50 - 50 * 20 / 27f, b.health, 1);
        Hit(b, "Untagged", 30);
        Assert.True(b.isDead && b.health == 0);
        // The impact kill leaves the kill count and score unchanged, yet the wave still ends and
        // the counter moves to 2.
        Assert.Equal((1, 10, 0, 2), (Stats.TotalEnemyKilled, Stats.Score, spawner.enemiesAlive, spawner.currentWave));
        Assert.Null(GameObject.Find("ScorePopup(Clone)"));
    }

    [Fact]
    public void EnemiesTalkUntilDeadOrLostAndKillEveryoneScoresNothing()
    {
        Play(1);
        enemy prefab = spawner.enemiesPrefabsConfigurations[0].enemyPrefab.GetComponent<enemy>();
        // A talk interval of 1 to 1.5 s guarantees chatter within the 2.5 s listening window.
        prefab.talkMinFrequency = 1;
        prefab.talkMaxFrequency = 1.5f;
        Wait(5.1f);
        Assert.True(Heard(2.5f, Talk));
        Kill();
        Wait(1.05f);
        Assert.False(Heard(1.8f, Talk));
        // Deaths caused by KillEveryone add no score and no kills, and no popup appears, yet the
        // next wave still begins.
        Assert.Equal((0, 0, 0, 2), (Stats.Score, Stats.TotalEnemyKilled, spawner.enemiesAlive, spawner.currentWave));
        Assert.Null(GameObject.Find("ScorePopup(Clone)"));
        Assert.True(Heard(3, Talk));
        level.Lose();
        Wait(1.05f);
        // After the level is lost, the living enemies fall silent.
        Assert.False(Heard(0.8f, Talk));
    }

    [Fact]
    public void SoldierWalksToTheNearestStandingBarricadeThenThePlayerJumpsAndFallsApart()
    {
        Play(1);
        GameObject[] barricades = level.loseManager.objectsToLose;
        // With barricade 1 already eliminated, the soldier must pick barricade 0.
        barricades[1].GetComponent<Barricade>().eliminated = true;
        Wait(5.5f);
        Soldier s = Living.Single().GetComponent<Soldier>();
        Transform t = s.transform;
        Assert.Same(barricades[0], s.currentTarget);
        float x = t.position.x;
        Wait(1);
        // The soldier walks left at roughly 2 to 3 units per second, and its negative x scale
        // shows it facing left.
        Assert.InRange(x - t.position.x, 1.9f, 3.1f);
        Assert.True(t.localScale.x < 0);
        GameManager.instance.FreezeGame = true;
        x = t.position.x;
        Wait(1);
        Assert.Equal(x, t.position.x);
        // FreezeGame halts both movement and the Animator.
        Assert.False(s.GetComponent<Animator>().enabled);
        GameManager.instance.FreezeGame = false;
        float y = t.position.y, top = y;
        GameObject ammo = Body(t.position + new Vector3(-5, 5), "Ammo");
        // The scared pass must run first: top carries over between passes, so a jump in an earlier
        // pass would hide the scared pass's lack of one.
        foreach (bool scared in new[] { true, false })
        {
            s.isAlsoAChicken = scared;
            for (int i = 0; i < 30; i++)
            {
                EngineHost.Frame();
                top = Math.Max(top, t.position.y);
            }
            // With ammo up and to the left, a soldier marked isAlsoAChicken does not jump, while
            // an unmarked one rises more than 0.1.
            Assert.Equal(!scared, top > y + 0.1f);
        }
        Object.Destroy(ammo);
        barricades[0].GetComponent<Barricade>().eliminated = true;
        t.position = new Vector3(19, y);
        Wait(0.5f);
        // Once no barricade stands, the target becomes the player, and the soldier approaches from
        // either side, flipping its scale to face the player.
        Assert.Same(level.player, s.currentTarget);
        Assert.True(t.position.x < 19);
        t.position = new Vector3(-10, y);
        Wait(0.5f);
        Assert.True(t.position.x > -10 && t.localScale.x > 0);
        // Zero health alone triggers death on the next frame.
        s.GetComponent<enemy>().health = 0;
        EngineHost.Frame();
        Transform head = t.Find("head"), body = t.Find("body");
        // Dying disables the root collider, Animator and Sight object and removes the root
        // Rigidbody2D. The head and body then become dynamic pieces joined by the hinge.
        Assert.False(s.GetComponent<BoxCollider2D>().enabled || s.GetComponent<Animator>().enabled || t.Find("Sight").gameObject.activeSelf);
        Assert.Null(s.GetComponent<Rigidbody2D>());
        Assert.True(head.GetComponent<CircleCollider2D>().enabled && head.GetComponent<HingeJoint2D>().enabled && body.GetComponent<BoxCollider2D>().enabled);
        Assert.False(head.GetComponent<Rigidbody2D>().isKinematic || body.GetComponent<Rigidbody2D>().isKinematic);
        Wait(7.5f);
        // After 7.5 s the parts are partway through fading out.
        Assert.InRange(head.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Wait(3);
        // Uses Unity's overloaded equality, which reports true for a destroyed object.
        Assert.True(s == null);
    }

    [Fact]
    public void SightIsRedOnlyForAPlayerInRangeInItsConeAndNotHiddenAndSeesAmmoUpLeft()
    {
        Play(1);
        Wait(5.5f);
        // The freeze keeps the soldier from walking while the test teleports it.
        GameManager.instance.FreezeGame = true;
        Transform t = Living.Single().transform;
        EnemySenses senses = t.GetComponentInChildren<EnemySenses>();
        // Moves the enemy to x at height 2, lets senses run for 0.1 s, and reports whether its
        // sprite turned red.
        string Seen(float x)
        {
            t.position = new Vector3(x, 2);
            Wait(0.1f);
            return t.GetComponent<SpriteRenderer>().color == Color.red ? "red" : "white";
        }
        // Body sits between the enemy at x 12 and the player. While it is tagged Enemy it does not
        // block sight; untagged, it hides the player.
        GameObject other = Body(new Vector3(6, 2.5f), "Enemy");
        Assert.Equal("red", Seen(12));
        other.tag = "Untagged";
        Assert.Equal("white", Seen(12));
        Object.Destroy(other);
        // x 12 is seen, x 30 is out of range, and x -10 is outside the cone.
        Assert.Equal("red white white", $"{Seen(12)} {Seen(30)} {Seen(-10)}");
        GameObject ammo = Body(t.position + new Vector3(-5, 5), "Ammo");
        Wait(0.1f);
        Assert.True(senses.ammoInArea);
        // Ammo up-right or down-left of the enemy is not detected; only the up-left placement
        // counts.
        foreach (Vector3 off in new[] { new Vector3(5, 5), new Vector3(-5, -1) })
        {
            ammo.transform.position = t.position + off;
            Wait(0.1f);
            Assert.False(senses.ammoInArea);
        }
    }

    [Fact]
    public void DronFliesAlongXToTheNearestStandingBarricadeThenThePlayerUnlessFrozenOrDead()
    {
        Play(1);
        spawner.enemiesPrefabsConfigurations = new[] { new SpawnEnemiesConfig { enemyPrefab = Drone(), showInWave = 1 } };
        Wait(5.1f);
        Dron d = spawner.GetComponentInChildren<Dron>();
        Transform t = d.transform;
        // The drone is wired to this level's player and lose manager, and it spawns at a height of
        // 25.
        Assert.Equal((level.player, level.loseManager, 25f), (d.player, d.loseManager, t.position.y));
        Assert.InRange(t.position.x, 69, 70);
        // Teleports the drone to x `from` at height 25, runs s seconds, and returns the new x;
        // only x changes.
        float Fly(float from, float s)
        {
            t.position = new Vector3(from, 25);
            Wait(s);
            return t.position.x;
        }
        GameObject[] b = level.loseManager.objectsToLose;
        // From 70, it moves left at top speed 6, reaching 64 after 1 s.
        Assert.Equal(64, Fly(70, 1), 1);
        // From 30, it heads right toward barricade 1 and holds at x 35.
        Assert.Equal(33, Fly(30, 0.5f), 1);
        Assert.Equal(35, Fly(30, 2), 1);
        b[1].GetComponent<Barricade>().eliminated = true;
        // With barricade 1 gone, it heads left toward barricade 0 instead.
        Assert.Equal(27, Fly(30, 0.5f), 1);
        b[0].GetComponent<Barricade>().eliminated = true;
        // With both barricades gone, it flies toward the player and stops at x 0.
        Assert.Equal(0, Fly(10, 3), 1);
        GameManager.instance.FreezeGame = true;
        Assert.Equal(10, Fly(10, 1), 1);
        GameManager.instance.FreezeGame = false;
        d.GetComponent<enemy>().isDead = true;
        // Neither a frozen drone nor a dead drone moves.
        Assert.Equal(10, Fly(10, 1), 1);
    }
}
