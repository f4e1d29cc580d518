/*
 * Runs one dungeon session from the scene object that holds this component. Awake loads the
 * selected dungeon, spawns the player, hooks its HP and position callbacks, builds a walkability
 * grid, and fills pools of inactive enemies and tank views sized from the wave table. Start puts
 * the game in Training mode and subscribes to events: closing training switches to Normal, and a
 * wave-start event runs one startWave coroutine per matching wave row, plus a once-a-second check
 * that ends the wave when it is cleared. Enemies are taken from the pool and go back to it by
 * being deactivated, and that is also how waves count them as gone. Static fields hold the current
 * wave, player data and the pools for other code to read.
 */
namespace dorveno
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using LevelObjects;
    using StaticData;
    using UnityEngine;
    using UnityEngine.Analytics;
    using dorveno.Interactors;

    public class game : MonoBehaviour
    {
        /// <summary>
        /// Interactors that were still running after their first Update in AddInteractor. Update
        /// advances them each frame and drops the ones that ended. Both places lock the list.
        /// </summary>
        private List<Interactor> m_arActiveInteractors = new List<Interactor>();

        /// <summary>
        /// Overwritten in Awake from wboglobal.GData.selectedDungeonDBID.
        /// </summary>
        public static int dungeonID = 2;

        /// <summary>
        /// Reset to 1 in Start and raised by oneSecondGameTimer when a wave is cleared.
        /// generateEnemys starts only the wave rows whose number equals this value.
        /// </summary>
        public static int currentWave = 1;

        /// <summary>
        /// Adds a component of the same runtime type to target and copies every public instance and
        /// static property value that can be written into it. Read-only properties and a property
        /// named rect are skipped and keep the new component's value.
        /// </summary>
        public static void CopyComponent(Component component, GameObject target)
        {
            System.Type type = component.GetType();
            target.AddComponent(type);
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
            foreach (PropertyInfo property in properties)
            {
                if (property.Name == "rect" || !property.CanWrite)
                    continue;
                // Each property is read from the source and written through the component fetched
                // again from target by type on every pass.
                property.SetValue(target.GetComponent(type), property.GetValue(component, null), null);
            }
        }

        /// <summary>
        /// Set in Awake, so the instance that ran Awake last is the one returned.
        /// </summary>
        private static game mgame;
        public static game Instance
        {
            get { return mgame; }
        }

        // destructable env
        public DestructibleEnvPoolObj m_destructablePoolPerf;
        private DestructibleEnvPoolObj m_poolInstance;

        public DestructibleEnvPoolObj DestructibleEnvPool
        {
            get
            {
                if (m_poolInstance == null)
                {
                    // Created on first access from the prefab field of Instance, not of this
                    // object, and reused after that.
                    m_poolInstance = Instantiate<DestructibleEnvPoolObj>(Instance.m_destructablePoolPerf);
                }
                return m_poolInstance;
            }
        }

        public bool DestructibleEnvPoolObjReleased
        {
            get
            {
                // True before the first access and also after the pool object is destroyed,
                // because Unity's == null counts destroyed objects as null.
                return m_poolInstance == null;
            }
        }

        // end destructable env

        public System.Action<int> OnChangeControlsMode;

        /// <summary>
        /// Fed by updateHP from the player's onChangeHP. Awake starts it at 1.0.
        /// </summary>
        public static float playerHPprogress { get; set; }
        public static Vector3 playerPosition { get; set; }
        public static Vector2 playerOnMapPosition { get; set; }
        public static Vector3 playerMoveVector { get; set; }

        /// <summary>
        /// miniMap, canvas, map and pbase are looked up in Awake only while they are null. Unity's
        /// comparison treats a destroyed object as null, so a new scene finds them again.
        /// </summary>
        public static UI.MiniMap.View miniMap { get; set; }
        public static Canvas canvas { get; set; }

        public static Map map { get; set; }

        public static playerbase pbase { get; set; }

        public Map Map
        {
            get
            {
                return map;
            }
        }

        public UI.MiniMap.View MiniMap
        {
            get
            {
                return miniMap;
            }
        }

        /// <summary>
        /// Scene object named "spawnpoint". The player is created at its position, and its trigger
        /// raises E_PlayerNearBase.
        /// </summary>
        public Transform spawnpoint { get; set; }

        public int reward_ingoldcube { get; set; }
        public int reward_insilvercoin { get; set; }
        public int reward_inenergy { get; set; }

        /// <summary>
        /// Every enemy spawned since the current wave began, cleared by generateEnemys. A pooled
        /// enemy is appended each time it respawns. The end-of-wave check only looks at whether
        /// each one is active.
        /// </summary>
        public List<enemy> allenemys { get; private set; }
        /// <summary>
        /// Keyed by wave row id, this holds the row's active enemies while that row is still
        /// spawning. startWave removes the entry once the row's count is reached, so an empty
        /// dictionary means every row has finished spawning.
        /// </summary>
        public Dictionary<int, List<enemy>> currenemys { get; private set; }

        public bonus[] currbonuses { get; private set; }

        public static player mplayer;

        /// <summary>
        /// Sum of count over the rows started for the current wave, reset in generateEnemys.
        /// </summary>
        public static int enemyCount;

        public System.Action OnGameModeChange_Event;

        /// <summary>
        /// Vehicle id mapped to the most enemies of that vehicle needed at once, together with the
        /// views built for them in Awake.
        /// </summary>
        public static Dictionary<int, TankViewPoolItem> tankviewPool;
        
        /// <summary>
        /// All pooled enemies of every vehicle. getFreeEnemy picks an inactive one with the
        /// requested vehicle id.
        /// </summary>
        public static List<enemy> enemyPool;

        public class TankViewPoolItem
        {
            /// <summary>
            /// Largest summed spawn limit for this vehicle within any single wave number. Awake
            /// creates that many enemies.
            /// </summary>
            public int maxonwave = 0;
            public List<TankView> tankmodels = new List<TankView>();
        }

        public static class CoroutineUtil
        {
            /// <summary>
            /// Checks realtimeSinceStartup each frame, so unlike WaitForSeconds it is not slowed or
            /// stopped by Time.timeScale.
            /// </summary>
            public static IEnumerator WaitForRealSeconds(float time)
            {
                float start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup < start + time)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// One merged entry per wave number and vehicle, used only while Awake sizes the pools.
        /// </summary>
        private class dbItem
        {
            public int vehID;
            public int spawnLimit;
        }

        public enum GameMode
        {
            Normal = 0,
            TowerSetup = 1,
            TowerUpgrade = 2,
            Training = 3,
        }

        public List<tower> plTowers { get; set; }

        public GameMode gameMode { get; set; }

        /// <summary>
        /// Filled on the first spawn and reset to null when none are found, so a later spawn
        /// searches again.
        /// </summary>
        private BotSpawnPoint[] m_spawnPoints;
        /// <summary>
        /// Spawns wave.count enemies for one wave row, with at most spawnlimit alive at once and a
        /// wait of spawntimer seconds after each attempt. Each pass first drops deactivated enemies
        /// from the row's list, so a dead enemy frees a slot. While the limit is full, it only
        /// waits and checks again.
        /// </summary>
        private IEnumerator startWave(StaticData.waves wave)
        {
            int eCount = 0;
            // Dictionary.Add throws if an entry for this row id is still present from an earlier
            // start.
            currenemys.Add(wave.id.Value, new List<enemy>());
            while (eCount < wave.count.Value)
            {
                currenemys[wave.id.Value].RemoveAll(emy => { return !emy.gameObject.activeSelf; });
                if (currenemys[wave.id.Value].Count < wave.spawnlimit.Value)
                {
                    if (m_spawnPoints == null)
                    {
                        m_spawnPoints = FindObjectsOfType<BotSpawnPoint>();
                        if (m_spawnPoints.Length == 0)
                        {
                            m_spawnPoints = null;
                            Debug.LogError("Cant find bot spawn poins!");
                            yield break;
                        }
                    }
                    // Only spawn points whose allowedWaves lists this row id. With none, the
                    // coroutine stops without removing the row's currenemys entry.
                    List<BotSpawnPoint> spawns = m_spawnPoints.Where(sp => { return sp.allowedWaves.Contains(wave.id.Value); }).ToList();
                    if (spawns == null)
                        yield break;
                    if (spawns.Count <= 0)
                        yield break;
                    // The integer overload of Random.Range excludes the maximum, so the index
                    // falls in 0..Count-1.
                    BotSpawnPoint spawn = spawns[Random.Range(0, spawns.Count)];
                    enemy enemy_script = getFreeEnemy(wave.vehicleid.Value);
                    enemy_script.transform.position = spawn.transform.position;
                    enemy_script.reward_ingoldecube = wave.oneenemy_reward_ingoldcube.Value;
                    enemy_script.reward_insilvercoin = wave.oneenemy_reward_insilvercoin.Value;
                    enemy_script.reward_inenergy = wave.energy_eachbot.Value;

                    // Speed percent is mapped onto 7..14 and truncated: speed 50 gives 7 + 7 × 0.5
                    // = 10.5, which becomes 10.
                    int iSpeed = (int)Lerp(7, 14, wave.speed.Value / 100f);
                    // Inverted so that a higher attackspeed gives a shorter cooldown: attackspeed
                    // 25 gives 0.75 and 500 + 1000 × 0.75 = 1250; 100 gives 500; 0 gives 1500.
                    float fAttackTimeC = 1f - wave.attackspeed.Value / 100f;
                    int iAttackTime = (int)Lerp(500, 1500, fAttackTimeC);
                    int iHp = wave.hardness.Value;
                    int iDamage = wave.damage.Value;

                    enemy_script.tankspeed = iSpeed;

                    // Cleared first so a reused pooled enemy carries no parameters from its
                    // previous spawn.
                    enemy_script.RoleParams.Clear();
                    enemy_script.RoleParams.AddRoleParam(EParamType.HP, "hp", iHp, iHp, iHp);
                    enemy_script.RoleParams.AddRoleParam(EParamType.MOVE_SPEED, "move_speed", iSpeed, iSpeed, iSpeed);
                    enemy_script.RoleParams.AddRoleParam(EParamType.DAMAGE_MULT, "damage_mult", 100, 1000, 100);
                    enemy_script.RoleParams.AddRoleParam(EParamType.DAMAGE, "damage", iDamage, 4000, iDamage);

                    enemy_script.RoleParams.AddRoleParam(EParamType.ATTACK_COOLDOWN, "attack_cd", iAttackTime, 10000, iAttackTime);

                    // Flying vehicles are lifted to a height of 3 above the spawn point's ground
                    // position.
                    if (StaticDb.Instance.vehicle[wave.vehicleid.Value].isflying.Value == 1)
                    {
                        Vector3 epos = enemy_script.transform.position;
                        epos.y = 3.0f;
                        enemy_script.transform.position = epos;
                    }

                    enemy_script.TryPickUpWeapon(wave.weaponid.Value);

                    enemy_script.behaviorType = wave.behavior.Value;
                    enemy_script.AddEffect(tankobject.Effects.NULL, 0f);
                    enemy_script.isdeath = false;

                    // The row list enforces spawnlimit, while allenemys feeds the end-of-wave
                    // check.
                    currenemys[wave.id.Value].Add(enemy_script);
                    allenemys.Add(enemy_script);
                    enemy_script.ReRun();
                    eCount++;

                    yield return new WaitForSeconds(wave.spawntimer.Value);
                }
                else
                {
                    yield return new WaitForSeconds(wave.spawntimer.Value);
                }
            }
            // Removing the entry marks this row as done spawning for oneSecondGameTimer.
            currenemys.Remove(wave.id.Value);
            yield return null;
        }

        /// <summary>
        /// Starts a startWave for every row of the current dungeon whose number equals currentWave,
        /// so several rows of one wave run in parallel. Each startWave runs to its first yield
        /// inside its StartCoroutine call, before this loop goes on.
        /// </summary>
        private IEnumerator generateEnemys()
        {
            if (allenemys != null)
            {
                allenemys.Clear();
            }
            enemyCount = 0;
            foreach (var wave in StaticDb.Instance.waves)
            {
                if (wave.Value.dungeonid.Value == dungeonID)
                {
                    if (wave.Value.number.Value == currentWave)
                    {
                        enemyCount += wave.Value.count.Value;
                        StartCoroutine(startWave(wave.Value));
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Counts the distinct wave numbers of a dungeon: rows numbered 1, 1, 2, 3 give 3.
        /// </summary>
        public int getWaveCount(int dungeon)
        {
            List<int> waves = new List<int>();
            int retval = 0;
            foreach (var wave in StaticDb.Instance.waves)
            {
                if (wave.Value.dungeonid.Value == dungeon)
                {
                    if (!waves.Contains(wave.Value.number.Value))
                    {
                        waves.Add(wave.Value.number.Value);
                        retval++;
                    }
                }
            }
            return retval;
        }

        private float endwindowdelay;

        private float GOwindowdelay;

        private float oneSecondTimer;

        private Vector2 tmpV2;

        /// <summary>
        /// Whole seconds of real time since Awake, advanced by SecondTimer.
        /// </summary>
        private float itTimer = 0;

        public float independentTimer
        {
            get { return itTimer; }
        }

        /// <summary>
        /// Waits in real time, so the count keeps going while Time.timeScale is 0.
        /// </summary>
        IEnumerator SecondTimer()
        {
            while (true)
            {
                yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
                itTimer += 1;
            }
        }

        /// <summary>
        /// The first check comes one second in. StartCoroutine runs startWave up to its first
        /// yield, so the first enemy is already in allenemys by then. The wave is cleared only once
        /// every row has spawned all its enemies, which removes its currenemys entry, and none is
        /// alive.
        /// </summary>
        private IEnumerator oneSecondGameTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                bool iswar = false;
                foreach (enemy enemy in allenemys)
                {
                    if (enemy.gameObject.activeSelf)
                    {
                        iswar = true;
                    }
                }
                if (!iswar && currenemys.Count == 0)
                {
                    // Progress is only raised, never lowered, and it is saved just when it
                    // changes.
                    if (wboglobal.GData.getDungeonProgress(dungeonID) < currentWave)
                    {
                        wboglobal.GData.setDungeonProgress(dungeonID, currentWave);
                        wboglobal.GData.Save();
                    }
                    // Raised before the end-of-wave dialog, so the next E_WaveStart starts the
                    // next wave number.
                    currentWave++;
                    print("Curr wave: " + currentWave);
                    Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Endwave(true));
                    StopCoroutine(oneSecondGameTimer());
                    yield break;
                }
            }
        }

        void waveStart(E_WaveStart evt)
        {
            gameStart();
        }

        void firstwaveStart(E_FirstWaveStart evt)
        {
            gameStart();
        }

        /// <summary>
        /// generateEnemys must come first: it starts the rows, and their first enemies, before the
        /// timer makes its first check one second later.
        /// </summary>
        void gameStart()
        {
            StartCoroutine(generateEnemys());
            StartCoroutine(oneSecondGameTimer());
        }

        /// <summary>
        /// The first time HP reaches zero, this spawns the explosion just above the ground, hides
        /// the player and records the time. playerdie blocks repeats, and Update shows the end
        /// dialog 0.8 s later.
        /// </summary>
        void updateHP(float currHP)
        {
            playerHPprogress = currHP;
            if (currHP <= 0.0f && !playerdie)
            {
                if (mplayer.explosionEffect != null)
                {
                    Factory.Instance.SpawnEffect(mplayer.explosionEffect, new Vector3(mplayer.transform.position.x, 0.1f, mplayer.transform.position.z), Quaternion.Euler(90, 0, 0), 5);
                }
                mplayer.gameObject.SetActive(false);
                playerdie = true;
                endwindowdelay = Time.time;
            }
        }

        /// <summary>
        /// Same flow for the base: the first zero records the time, and Update shows the game-over
        /// dialog 0.8 s later.
        /// </summary>
        void updateBaseHP(float currHPprogress)
        {
            if (currHPprogress <= 0.0f && !basedie)
            {
                basedie = true;
                GOwindowdelay = Time.time;
            }
        }

        void updatePosition(Vector3 currPos)
        {
            playerPosition = currPos;
            // Cell index rounds down, so cell index times cellSize is the cell's start: with
            // cellSize 2, x 3 gives 1.5, which becomes 1, and x 4 gives 2.
            tmpV2.Set(Mathf.FloorToInt(currPos.x / map.cellSize), Mathf.FloorToInt(currPos.z / map.cellSize));
            playerOnMapPosition = tmpV2;
        }

        void updateMoveVector(Vector3 currVec)
        {
            playerMoveVector = currVec;
        }

        /// <summary>
        /// Static, reset to false in Awake.
        /// </summary>
        public static bool playerdie { get; set; }

        public bool basedie { get; set; }

        public void AddReward(int gcube, int scoin, int energy)
        {
            reward_insilvercoin += scoin;
            reward_ingoldcube += gcube;
            reward_inenergy += energy;
        }

        /// <summary>
        /// Linear search that returns the first entry whose itemname matches exactly, or null if
        /// none does.
        /// </summary>
        public static StaticData.prices getPriceByName(string strName)
        {
            foreach (var price in StaticDb.Instance.prices)
            {
                if (price.Value.itemname.Value.Equals(strName))
                {
                    return price.Value;
                }
            }
            return null;
        }

        public static Transform transformFor
        {
            get { return Instance.transform; }
        }

        /// <summary>
        /// Not clamped, so progress outside 0..1 extrapolates: Lerp(7, 14, 1.5) gives 17.5.
        /// </summary>
        public static float Lerp(float fMin, float fMax, float fProgress)
        {
            return fMin + (fMax - fMin) * fProgress;
        }

        /// <summary>
        /// Runs Start and one Update at once. An interactor that already reports IsEnd gets End and
        /// is never stored; otherwise Update keeps driving it.
        /// </summary>
        public void AddInteractor(Interactor interactor)
        {
            interactor.Start();
            interactor.Update();

            if (interactor.IsEnd)
            {
                interactor.End();
            }
            else
            {
                lock (m_arActiveInteractors)
                {
                    m_arActiveInteractors.Add(interactor);
                }
            }
        }

        void OnPlayerSpawnEnter(Collider col)
        {
            Singleton<EventManager>.Instance.TriggerEvent(new E_PlayerNearBase(true));
        }

        void OnPlayerSpawnExit(Collider col)
        {
            Singleton<EventManager>.Instance.TriggerEvent(new E_PlayerNearBase(false));
        }

        /// <summary>
        /// -1 marks blocked or border cells, and 0 marks free ones. Awake also marks cells with no
        /// NavMesh under them; getRandomNearbyPoint rebuilds the grid without that check and
        /// replaces Awake's version.
        /// </summary>
        public int[,] arrPathfind;

        /// <summary>
        /// Draws random cells and returns the center of the first free, non-border one within 25
        /// units of mypos. A cell's center is index × cellSize + cellSize/2, so with cellSize 2,
        /// cell (3, 4) gives (7, 0, 9).
        /// </summary>
        public Vector3 getRandomNearbyPoint(Vector3 mypos)
        {
            arrPathfind = new int[map.width, map.height];
            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    if (map.isBlocked(x, y))
                    {
                        arrPathfind[x, y] = -1;
                        continue;
                    }

                    if (x == 0 || y == 0 || x == map.width - 1 || y == map.height - 1)
                    {
                        arrPathfind[x, y] = -1;
                        continue;
                    }
                    arrPathfind[x, y] = 0;
                }
            }
            Vector3 tgt = Vector3.zero;
            // Counts every draw, including cells rejected for distance. After 100 draws, mypos is
            // returned unchanged.
            int iCounter = 100;
            while (true)
            {
                iCounter--;
                if (iCounter < 0)
                {
                    return mypos;
                }
                int stepx = Random.Range(0, map.width);
                int stepy = Random.Range(0, map.height);
                if (arrPathfind[stepx, stepy] >= 0)
                {
                    tgt.Set(stepx * map.cellSize + map.cellSize / 2f, 0, stepy * map.cellSize + map.cellSize / 2f);
                    if ((mypos - tgt).magnitude > 25f)
                    {
                        continue;
                    }
                    return tgt;
                }
            }
        }

        /// <summary>
        /// mgame is set early so that Instance is valid for anything read later in Awake. The
        /// player, the scene lookups, the grid and the pools all depend on dungeonID, which is read
        /// first.
        /// </summary>
        private void Awake()
        {
            Factory.Instance.Cleanup();
            Transform shadowParent = GameObject.Find("shadow_container").transform;
            mgame = this;
            dungeonID = wboglobal.GData.selectedDungeonDBID;

            StartCoroutine(SecondTimer());

            if (mgame == null)
            {
                mgame = this;
            }
            playerHPprogress = 1.0f;
            playerdie = false;
            basedie = false;

            gameMode = GameMode.Normal;

            allenemys = new List<enemy>();
            currenemys = new Dictionary<int, List<enemy>>();

            // Energy is cleared first, then set to the dungeon's start amount when the dungeon
            // entry is not null.
            StaticData.dungeon curdungeon = StaticDb.Instance.dungeon[dungeonID];
            wboglobal.GData.ClearEnergy();
            if (curdungeon != null)
            {
                wboglobal.GData.AddEnergyCoins(curdungeon.startenergy.Value);
            }

            spawnpoint = GameObject.Find("spawnpoint").transform;
            spawnpoint.GetComponent<spawnpoint>().OnTriggerIn += OnPlayerSpawnEnter;
            spawnpoint.GetComponent<spawnpoint>().OnTriggerOut += OnPlayerSpawnExit;

            // The player is created at the spawn point and parented under shadow_container, the
            // same as the pooled enemies.
            Transform ttank = Factory.Instance.InstanceObject("player", spawnpoint.position);
            mplayer = ttank.GetComponent<player>();
            mplayer.transform.parent = shadowParent;

            mplayer.onChangeHP += updateHP;
            mplayer.onChangePosition += updatePosition;
            mplayer.onChangeMoveVector += updateMoveVector;
            
            if (miniMap == null)
            {
                miniMap = GameObject.Find("MiniMap").GetComponent<UI.MiniMap.View>();
            }
            if (canvas == null)
            {
                canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            }
            if (map == null)
            {
                map = GameObject.Find("Map").GetComponent<Map>();
            }
            if (pbase == null)
            {
                pbase = FindObjectOfType<playerbase>();
            }
            pbase.onChangeHP += updateBaseHP;

            //create pathfind arr
            arrPathfind = new int[map.width, map.height];
            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    if (map.isBlocked(x, y))
                    {
                        arrPathfind[x, y] = -1;
                        continue;
                    }
                    NavMeshHit nmh;
                    // A cell with no NavMesh within 0.1 units of its position is treated as
                    // blocked. An area mask of -1 accepts all areas.
                    if (!NavMesh.SamplePosition(map.GetCellPos(x, y), out nmh, 0.1f, -1))
                    {
                        arrPathfind[x, y] = -1;
                        continue;
                    }

                    // Border cells are always -1, so random targets never land on the map edge.
                    if (x == 0 || y == 0 || x == map.width - 1 || y == map.height - 1)
                    {
                        arrPathfind[x, y] = -1;
                        continue;
                    }
                    arrPathfind[x, y] = 0;
                }
            }

            if (plTowers == null)
            {
                plTowers = new List<tower>();
            }
            
            tankviewPool = new Dictionary<int, TankViewPoolItem>();
            // Ordering by number, then vehicle, puts all rows of one wave and vehicle next to each
            // other, so they merge below. Rows of one number all run together, so their limits
            // add up.
            var arr = from wv in StaticDb.Instance.waves where wv.Value.dungeonid.Value == dungeonID orderby wv.Value.number.Value, wv.Value.vehicleid.Value select wv;

            List<dbItem> dbitms = new List<dbItem>();
            dbItem item = new dbItem();
            // The previous row's number and vehicle. Because of the ordering, equal values mean
            // the same group: rows (wave 1, vehicle 5, limit 3), (1, 5, 2) and (2, 5, 4) give
            // entries 5:5 and 5:4.
            int lastnr = -1;
            int lastvh = -1;
            foreach (var wv in arr)
            {
                if ((lastnr == wv.Value.number.Value) && (lastvh == wv.Value.vehicleid.Value))
                {
                    item.spawnLimit += wv.Value.spawnlimit.Value;
                }
                else
                {
                    item = new dbItem();
                    item.vehID = wv.Value.vehicleid.Value;
                    item.spawnLimit = wv.Value.spawnlimit.Value;
                    dbitms.Add(item);
                }
                lastnr = wv.Value.number.Value;
                lastvh = wv.Value.vehicleid.Value;
            }
            // Keeps the per-vehicle maximum across wave numbers: the entries 5:5 and 5:4 leave
            // maxonwave 5 for vehicle 5.
            foreach (var dbitem in dbitms)
            {
                if (tankviewPool.ContainsKey(dbitem.vehID))
                {
                    if (tankviewPool[dbitem.vehID].maxonwave < dbitem.spawnLimit)
                    {
                        tankviewPool[dbitem.vehID].maxonwave = dbitem.spawnLimit;
                    }
                }
                else
                {
                    TankViewPoolItem it = new TankViewPoolItem();
                    it.maxonwave = dbitem.spawnLimit;
                    tankviewPool.Add(dbitem.vehID, it);
                }
            }

            enemyPool = new List<enemy>();
            // Creates maxonwave inactive enemies per vehicle. Each one gets its own TankView
            // instance from Factory.m_tanks for that vehicle id and a name that shows the id.
            foreach (var key in tankviewPool)
            {
                for (int i = 0; i < key.Value.maxonwave; i++)
                {
                    Transform t = Factory.Instance.InstanceObject("enemy", Vector3.zero);
                    t.gameObject.SetActive(false);
                    t.parent = shadowParent;
                    t.name = "enemy [VehicleID:" + key.Key + "] (pooled)";
                    enemy en = t.GetComponent<enemy>();
                    TankView tv = Instantiate(Factory.Instance.m_tanks[key.Key], shadowParent);
                    en.FirstInit(key.Key, tv);
                    key.Value.tankmodels.Add(tv);
                    enemyPool.Add(en);
                }
            }
        }

        /// <summary>
        /// Ends training: sets Normal mode, notifies OnGameModeChange_Event listeners and shows the
        /// begin-wave dialog.
        /// </summary>
        void Begin(E_TrainingClose evt)
        {
            gameMode = GameMode.Normal;
            if (OnGameModeChange_Event != null)
            {
                OnGameModeChange_Event();
            }
            Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Beginwave(true));
        }

        /// <summary>
        /// currentWave is reset here and not in Awake. Enemies stop colliding with each other, the
        /// game starts in Training mode, and an analytics event records the dungeon name.
        /// </summary>
        void Start()
        {
            currentWave = 1;

            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("enemy"), LayerMask.NameToLayer("enemy"));

            currbonuses = GameObject.FindObjectsOfType<bonus>();

            gameMode = GameMode.Training;
            Singleton<EventManager>.Instance.AddListener<E_TrainingClose>(this.Begin);
            Singleton<EventManager>.Instance.AddListener<E_FirstWaveStart>(this.firstwaveStart);
            Singleton<EventManager>.Instance.AddListener<E_WaveStart>(this.waveStart);
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("name", StaticDb.Instance.dungeon[dungeonID].name.Value);
            Analytics.CustomEvent("EnterDungeon", param);
        }

        /// <summary>
        /// Removes the three listeners added in Start, and skips this when the event manager
        /// instance is null.
        /// </summary>
        void OnDestroy()
        {
            if (Singleton<EventManager>.Instance != null)
            {
                Singleton<EventManager>.Instance.RemoveListener<E_TrainingClose>(this.Begin);
                Singleton<EventManager>.Instance.RemoveListener<E_FirstWaveStart>(this.firstwaveStart);
                Singleton<EventManager>.Instance.RemoveListener<E_WaveStart>(this.waveStart);
            }
        }

        /// <summary>
        /// Returns the first inactive view for the vehicle, or null if the vehicle has no pool
        /// entry or every view is active.
        /// </summary>
        public static TankView getFreeTankView(int dbID)
        {
            if (tankviewPool.ContainsKey(dbID))
            {
                return tankviewPool[dbID].tankmodels.FirstOrDefault(tm => { return !tm.gameObject.activeSelf; });
            }
            return null;
        }

        /// <summary>
        /// Returns null when every pooled enemy of this vehicle is active.
        /// </summary>
        public static enemy getFreeEnemy(int vehID)
        {
            return enemyPool.FirstOrDefault(tm => { return !tm.gameObject.activeSelf && tm.vehicleID == vehID; });
        }

        /// <summary>
        /// After a death flag is set and 0.8 s have passed, the matching dialog event is triggered
        /// on every frame while the flag stays set.
        /// </summary>
        void Update()
        {
            if (playerdie)
            {
                if (endwindowdelay + 0.8f < Time.time)
                {
                    Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Endgame(true));
                }
            }
            if (basedie)
            {
                if (GOwindowdelay + 0.8f < Time.time)
                {
                    Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Gameover(true));
                }
            }
            lock (m_arActiveInteractors)
            {
                // Ended interactors are collected first because removing from a List inside its
                // own foreach throws.
                List<Interactor> endedInteractors = new List<Interactor>();
                foreach (Interactor it in m_arActiveInteractors)
                {
                    it.Update();
                    if (it.IsEnd)
                    {
                        endedInteractors.Add(it);
                    }
                }
                foreach (Interactor it in endedInteractors)
                {
                    it.End();
                    // For each scene object still active, destroys child InteractorViews whose
                    // InstanceId matches the ended interactor.
                    foreach (sceneobject so in it.itobjs)
                    {
                        if (so == null)
                        {
                            continue;
                        }
                        if (!so.gameObject.activeSelf)
                        {
                            continue;
                        }
                        InteractorView[] intobjsearch = so.gameObject.GetComponentsInChildren<InteractorView>();
                        foreach (InteractorView ivw in intobjsearch)
                        {
                            if (it.InstanceId == ivw.InstanceId)
                            {
                                Destroy(ivw.gameObject);
                            }
                        }
                    }
                    m_arActiveInteractors.Remove(it);
                }
            }
        }
    }
}
