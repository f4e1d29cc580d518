/*
 * Drives a built level scene through frames and events, then checks what the game and its pools
 * do. It covers the selected dungeon's setup, the switch from training to normal mode, spawning
 * and clearing waves, rewards and saved progress, player death and base loss, trigger zones,
 * interactors and helper lookups. Each test calls Start, which registers m_events for five dialog
 * and base-proximity events, builds the level and runs one frame. Listeners are added before the
 * build, so any of those events raised while building would also land in m_events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dorveno;
using dorveno.Interactors;
using dorveno.wboglobal;
using LevelObjects;
using StaticData;
using UnityEngine;
using Xunit;

/// <summary>
/// Relies on the scenetest base to reset the engine, listeners, static data and save file before
/// the constructor picks dungeon 3.
/// </summary>
public class leveltests : scenetest
{
    /// <summary>
    /// Collects every event of the types Start subscribes to, in arrival order. Tests check it with
    /// Single, Empty or Last, so it has to start empty; xUnit makes a new instance per test.
    /// </summary>
    private List<object> m_events = new List<object>();

    public leveltests()
    {
        // Dungeon 3 must be chosen before MakeFactory and Start. The tests below expect its grid,
        // its pool of vehicles 1, 1, 1, 3 and its name in the log.
        GData.selectedDungeonDBID = 3;
        scenes.MakeFactory();
    }

    /// <summary>
    /// Subscribes m_events before BuildLevel and runs one frame before returning, so game.Instance
    /// and its pools are in their post-start state for the asserts.
    /// </summary>
    private game Start()
    {
        EventManager em = Singleton<EventManager>.Instance;
        em.AddListener<E_HideShowDlg_Beginwave>(m_events.Add);
        em.AddListener<E_HideShowDlg_Endwave>(m_events.Add);
        em.AddListener<E_HideShowDlg_Endgame>(m_events.Add);
        em.AddListener<E_HideShowDlg_Gameover>(m_events.Add);
        em.AddListener<E_PlayerNearBase>(m_events.Add);
        scenes.BuildLevel();
        Host.RunFrames(1);
        return game.Instance;
    }

    private static enemy[] Alive()
    {
        // Pooled enemies are deactivated when they die rather than removed, so an enemy counts as
        // alive only while its GameObject is active.
        return game.enemyPool.Where(e => e.gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void LevelStartsTheSelectedDungeonWithItsPlayerGridPoolAndTraining()
    {
        // Energy gets a different value first, so the check for 200 shows that starting the level
        // overwrites it.
        GData.energy = 77;
        StringWriter output = new StringWriter();
        // Standard output is captured only around Start, to find the log line for entering the
        // dungeon, and is then put back on the real console.
        Console.SetOut(output);
        game g = Start();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        Assert.Equal(3, game.dungeonID);
        Assert.Equal(200, GData.energy);
        Assert.Equal(new Vector3(10, 0, 10), game.mplayer.transform.position);
        Assert.Equal("shadow_container", game.mplayer.transform.parent.name);
        Assert.Equal(new Vector3(10, 0, 10), game.playerPosition);
        // Four sampled cells hold -1 and cell (3,3) holds 0. getRandomNearbyPoint, tested below,
        // only returns cells holding 0.
        Assert.Equal(new[] { -1, -1, -1, -1, 0 }, new[] { g.arrPathfind[5, 6], g.arrPathfind[0, 3], g.arrPathfind[19, 7], g.arrPathfind[4, 19], g.arrPathfind[3, 3] });
        // The pool holds three vehicle-1 enemies and one vehicle-3 enemy, all inactive until a
        // wave starts.
        Assert.Equal(new[] { 1, 1, 1, 3 }, game.enemyPool.Select(e => e.vehicleID));
        Assert.All(game.enemyPool, e => Assert.False(e.gameObject.activeSelf));
        Assert.Equal(3, game.tankviewPool[1].tankmodels.Distinct().Count());
        Assert.NotNull(game.getFreeTankView(3));
        Assert.Equal(game.GameMode.Training, g.gameMode);
        Assert.Contains("EnterDungeon name=Iron Pass", output.ToString());
    }

    [Fact]
    public void ClosingTrainingSwitchesToNormalAndShowsTheBeginWaveDialog()
    {
        game g = Start();
        bool changed = false;
        g.OnGameModeChange_Event += () => changed = true;
        // Closing training has three effects: the mode switches to Normal, OnGameModeChange_Event
        // fires and exactly one Beginwave dialog event is sent.
        Singleton<EventManager>.Instance.TriggerEvent(new E_TrainingClose());
        Assert.Equal(game.GameMode.Normal, g.gameMode);
        Assert.True(changed);
        Assert.IsType<E_HideShowDlg_Beginwave>(Assert.Single(m_events));
    }

    [Fact]
    public void WaveSpawnsWithinLimitsAndEndsWhenAllAreShotDown()
    {
        game g = Start();
        Singleton<EventManager>.Instance.TriggerEvent(new E_FirstWaveStart());
        enemy[] alive = Alive();
        // Starting the first wave activates one enemy of each vehicle at once, vehicle 1 first and
        // then vehicle 3.
        Assert.Equal(new[] { 1, 3 }, alive.Select(e => e.vehicleID));
        enemy tank = alive[0];
        Assert.Equal(new[] { 100, 10, 900, 10 }, new[] { EParamType.HP, EParamType.MOVE_SPEED, EParamType.ATTACK_COOLDOWN, EParamType.DAMAGE }.Select(t => tank.RoleParams.GetParam(t).m_iVal));
        Assert.Equal(new[] { 10, 1, 10, 5 }, new[] { tank.tankspeed, tank.reward_ingoldecube, tank.reward_insilvercoin, tank.reward_inenergy });
        // Vehicle 3 spawns at height 3 rather than 0. Its speed of 14, cooldown of 500 and weapon
        // differ from vehicle 1's.
        Assert.Equal(3f, alive[1].transform.position.y);
        Assert.Equal(14, alive[1].tankspeed);
        Assert.Equal(500, alive[1].RoleParams.GetParam(EParamType.ATTACK_COOLDOWN).m_iVal);
        Assert.NotNull(alive[1].weapon);

        // After 120 frames a second vehicle 1 has spawned while vehicle 3 stays at one, so each
        // vehicle's count is capped separately.
        Host.RunFrames(120);
        Assert.Equal(2, Alive().Count(e => e.vehicleID == 1));
        Assert.Single(Alive(), e => e.vehicleID == 3);

        // SetHP to 0 takes effect on the next frame. The tank is then marked dead, deactivated and
        // its 1 gold cube reward is added.
        scenes.SetHP(tank, 0);
        Host.RunFrames(1);
        Assert.True(tank.isdeath);
        Assert.False(tank.gameObject.activeSelf);
        Assert.Equal(1, g.reward_ingoldcube);
        Host.RunFrames(50);
        // A replacement spawns within 50 frames, bringing the count back to 3.
        Assert.Equal(3, Alive().Length);
        foreach (enemy e in Alive())
            scenes.SetHP(e, 0);
        // After killing everyone, the wave does not advance within 5 frames. It only reaches 2
        // after 50 more.
        Host.RunFrames(5);
        Assert.Equal(1, game.currentWave);
        Host.RunFrames(50);
        Assert.Equal(new[] { 5, 50, 25 }, new[] { g.reward_ingoldcube, g.reward_insilvercoin, g.reward_inenergy });
        Assert.Equal(2, game.currentWave);
        Assert.Equal(1, GData.getDungeonProgress(3));
        Assert.IsType<E_HideShowDlg_Endwave>(Assert.Single(m_events));
        // Reassigning the same path reloads from the save file, so progress 1 for dungeon 3 is
        // shown to be saved and not only held in memory.
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(1, GData.getDungeonProgress(3));

        Singleton<EventManager>.Instance.TriggerEvent(new E_WaveStart());
        // E_WaveStart begins wave 2 with two vehicle-1 enemies. Once three are alive, both
        // getFreeEnemy(1) and getFreeTankView(1) return null because every pooled vehicle-1 enemy
        // is in use.
        Assert.Equal(new[] { 1, 1 }, Alive().Select(e => e.vehicleID));
        Host.RunFrames(50);
        Assert.Equal(3, Alive().Length);
        Assert.Null(game.getFreeEnemy(1));
        Assert.Null(game.getFreeTankView(1));
    }

    [Fact]
    public void RowsOfOneVehicleInAWavePoolTheirLimitsTogether()
    {
        // Setting this row's number to 1 before Start grows the pool to four vehicle-1 enemies.
        // After 60 frames all five pooled enemies are alive together.
        StaticDb.Instance.waves[3].number = new dbfield<int>(1);
        Start();
        Assert.Equal(new[] { 1, 1, 1, 1, 3 }, game.enemyPool.Select(e => e.vehicleID));
        Singleton<EventManager>.Instance.TriggerEvent(new E_FirstWaveStart());
        Host.RunFrames(60);
        Assert.Equal(5, Alive().Length);
    }

    [Fact]
    public void WaveIsNotClearedWhileARowHasEnemiesLeftToSpawn()
    {
        // Row 1's spawntimer is set to 3 before Start. Killing the first spawns does not end wave
        // 1 and sends no Endwave while that row still has enemies to spawn; eight more rounds of
        // kills are needed.
        StaticDb.Instance.waves[1].spawntimer = new dbfield<int>(3);
        Start();
        Singleton<EventManager>.Instance.TriggerEvent(new E_FirstWaveStart());
        foreach (enemy e in Alive())
            scenes.SetHP(e, 0);
        Host.RunFrames(60);
        Assert.Equal(1, game.currentWave);
        Assert.Empty(m_events);
        Host.RunFrames(100);
        Assert.Single(Alive());
        for (int i = 0; i < 8; i++)
        {
            foreach (enemy e in Alive())
                scenes.SetHP(e, 0);
            Host.RunFrames(50);
        }
        Assert.Equal(2, game.currentWave);
        Assert.IsType<E_HideShowDlg_Endwave>(Assert.Single(m_events));
    }

    [Fact]
    public void ClearingAnEarlierWaveLeavesHigherProgressAlone()
    {
        // The stored progress of 2 is above the wave being cleared. After wave 1 is cleared it
        // stays 2 and does not drop to 1.
        GData.setDungeonProgress(3, 2);
        Start();
        Singleton<EventManager>.Instance.TriggerEvent(new E_FirstWaveStart());
        for (int i = 0; i < 5; i++)
        {
            foreach (enemy e in Alive())
                scenes.SetHP(e, 0);
            Host.RunFrames(50);
        }
        Assert.Equal(2, game.currentWave);
        Assert.Equal(2, GData.getDungeonProgress(3));
    }

    [Fact]
    public void WaveWithoutBotSpawnPointsLogsAndStops()
    {
        Start();
        // With every BotSpawnPoint destroyed, starting the wave writes the message to standard
        // error, captured here, and nothing spawns even after 100 frames.
        foreach (BotSpawnPoint sp in UnityEngine.Object.FindObjectsOfType<BotSpawnPoint>())
            UnityEngine.Object.Destroy(sp.gameObject);
        StringWriter error = new StringWriter();
        Console.SetError(error);
        Singleton<EventManager>.Instance.TriggerEvent(new E_FirstWaveStart());
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.Contains("Cant find bot spawn poins!", error.ToString());
        Host.RunFrames(100);
        Assert.Empty(Alive());
    }

    [Fact]
    public void PlayerDeathExplodesAndBaseLossEndsTheGameAfterADelay()
    {
        game g = Start();
        // The player is moved first so the explosion can be placed: it appears at the player's x
        // and z with y set to 0.1.
        game.mplayer.transform.position = new Vector3(4, 0, 6);
        scenes.SetHP(game.mplayer, 0);
        Host.RunFrames(1);
        Assert.Equal(0f, game.playerHPprogress);
        Assert.False(game.mplayer.gameObject.activeSelf);
        Assert.Equal(new Vector3(4, 0.1f, 6), GameObject.Find("explosion").transform.position);
        // The Endgame dialog event arrives more than 38 but no more than 43 frames after death.
        // The explosion object is gone 210 frames later.
        Host.RunFrames(38);
        Assert.Empty(m_events);
        Host.RunFrames(5);
        Assert.IsType<E_HideShowDlg_Endgame>(m_events.Last());
        Host.RunFrames(210);
        Assert.Null(GameObject.Find("explosion"));

        m_events.Clear();
        // Base loss works the same way with a delay: Gameover is absent after 40 frames and
        // present after 45.
        game.pbase.HP = 0;
        Host.RunFrames(40);
        Assert.DoesNotContain(m_events, e => e is E_HideShowDlg_Gameover);
        Host.RunFrames(5);
        Assert.Contains(m_events, e => e is E_HideShowDlg_Gameover);
    }

    [Fact]
    public void LevelTracksThePlayersHealthPositionAndMoves()
    {
        Start();
        scenes.SetHP(game.mplayer, 150);
        game.mplayer.transform.position = new Vector3(3, 0, 4);
        Host.RunFrames(1);
        // playerHPprogress is expected as 0.5 for HP 150.
        Assert.Equal(0.5f, game.playerHPprogress);
        Assert.Equal(new Vector3(3, 0, 4), game.playerPosition);
        // Map position uses 2-unit cells, so (3,0,4) falls in cell (1,2). This matches the x/2,
        // z/2 mapping in the random point test.
        Assert.Equal(new Vector2(1, 2), game.playerOnMapPosition);
        // The move vector is the change since the last frame: (10,0,10) to (3,0,4) gives
        // (-7,0,-6). With no movement on the next frame it returns to zero.
        Assert.Equal(new Vector3(-7, 0, -6), game.playerMoveVector);
        Host.RunFrames(1);
        Assert.Equal(Vector3.zero, game.playerMoveVector);
    }

    [Fact]
    public void OnlyThePlayersTankAtTheSpawnPointTellsItIsNearTheBase()
    {
        Start();
        GameObject spawn = GameObject.Find("spawnpoint");
        // SendMessage calls the trigger handlers directly. An enemy's collider sends nothing,
        // while the player's sends near true on enter and false on exit.
        spawn.SendMessage("OnTriggerEnter", game.enemyPool[0].GetComponent<Collider>());
        Assert.Empty(m_events);
        spawn.SendMessage("OnTriggerEnter", game.mplayer.GetComponent<Collider>());
        spawn.SendMessage("OnTriggerExit", game.mplayer.GetComponent<Collider>());
        Assert.Equal(new[] { true, false }, m_events.Cast<E_PlayerNearBase>().Select(e => e.near));
    }

    [Fact]
    public void HideZoneHidesATanksRadarMarkerWhileItIsInside()
    {
        Start();
        GameObject zone = GameObject.Find("hidezone");
        Assert.True(zone.GetComponent<BoxCollider>().isTrigger);
        // A non-tank collider entering the zone must be ignored. The player's radar marker is
        // hidden while inside and shown again on exit.
        zone.SendMessage("OnTriggerEnter", GameObject.Find("spawnpoint").GetComponent<Collider>());
        zone.SendMessage("OnTriggerEnter", game.mplayer.GetComponent<Collider>());
        Assert.False(game.mplayer.radarMarker.activeSelf);
        zone.SendMessage("OnTriggerExit", game.mplayer.GetComponent<Collider>());
        Assert.True(game.mplayer.radarMarker.activeSelf);
    }

    [Fact]
    public void InteractorRunsItsTimeThenItsViewsAreDestroyed()
    {
        game g = Start();
        // Two interactors with times 1 and 0 each add a view under the player. Both views still
        // exist after 45 frames; 10 frames later one has been destroyed.
        g.AddInteractor(new Interactor(1f, game.mplayer));
        g.AddInteractor(new Interactor(0f, game.mplayer));
        Assert.Equal(2, game.mplayer.gameObject.GetComponentsInChildren<InteractorView>().Length);
        Host.RunFrames(45);
        Assert.Equal(2, game.mplayer.gameObject.GetComponentsInChildren<InteractorView>().Length);
        Host.RunFrames(10);
        Assert.Single(game.mplayer.gameObject.GetComponentsInChildren<InteractorView>());
    }

    [Fact]
    public void RandomNearbyPointIsAnOpenCellCentreWithinReach()
    {
        game g = Start();
        for (int i = 0; i < 20; i++)
        {
            Vector3 p = g.getRandomNearbyPoint(new Vector3(10, 0, 10));
            // Each point maps back to its 2-unit cell and must equal that cell's centre (x*2+1,
            // z*2+1). It must also lie within 25 units and be a cell holding 0. A point far
            // outside the grid comes back unchanged.
            int x = (int)(p.x / 2), y = (int)(p.z / 2);
            Assert.Equal(new Vector3(x * 2 + 1, 0, y * 2 + 1), p);
            Assert.True((p - new Vector3(10, 0, 10)).magnitude <= 25 && g.arrPathfind[x, y] == 0);
        }
        Assert.Equal(new Vector3(500, 0, 500), g.getRandomNearbyPoint(new Vector3(500, 0, 500)));
    }

    [Fact]
    public void HelpersOtherScriptsCall()
    {
        game g = Start();
        Assert.Equal(2, game.getPriceByName("revive").price_ingoldcube.Value);
        // Prices are looked up by item name, and an unknown name gives null.
        Assert.Null(game.getPriceByName("shield"));
        // AddReward adds to running totals, so two calls of (1,2,3) give (2,4,6).
        g.AddReward(1, 2, 3);
        g.AddReward(1, 2, 3);
        Assert.Equal(new[] { 2, 4, 6 }, new[] { g.reward_ingoldcube, g.reward_insilvercoin, g.reward_inenergy });
        Assert.Equal(new[] { 2, 3, 0 }, new[] { g.getWaveCount(3), g.getWaveCount(2), g.getWaveCount(4) });
        // The flag is true until the DestructibleEnvPool getter is read. After that it is false,
        // and repeated reads return the same instance.
        Assert.True(g.DestructibleEnvPoolObjReleased);
        DestructibleEnvPoolObj pool = g.DestructibleEnvPool;
        Assert.Same(pool, g.DestructibleEnvPool);
        Assert.False(g.DestructibleEnvPoolObjReleased);

        enemy source = game.enemyPool[0];
        // TryPickUpWeapon refuses 9 and accepts 2. CopyComponent then adds an enemy component to
        // the target and gives it the source's name.
        Assert.False(source.TryPickUpWeapon(9));
        Assert.True(source.TryPickUpWeapon(2));
        GameObject target = new GameObject("target");
        game.CopyComponent(source, target);
        Assert.NotNull(target.GetComponent<enemy>());
        Assert.Equal(source.name, target.name);
    }
}
