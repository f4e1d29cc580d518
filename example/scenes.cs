/*
 * Builds the Factory, the dungeon selection scene and a level from bare GameObjects and
 * components, and sets the HP param that shots would change. Every object comes from Make, which
 * gives it a RectTransform and the listed components. Each root is kept inactive while its
 * references are wired, so no Awake runs against a half-built scene. Prefabs sit under an inactive
 * "prefabs" holder, so their scripts wake only in active copies. The shop's buttons and price
 * labels are assigned to homebasedlg by reflection, from field names built out of item and
 * currency strings.
 */
using System;
using dorveno;
using LevelObjects;
using UnityEngine;
using UnityEngine.UI;
using wbodungeonlist;

/// <summary>
/// Builds the game's scenes from its components, as the engine's scene files would hold them, with
/// blank placeholder art. Each scene is built inactive and then activated, so all of its objects
/// exist before any of them wakes.
/// </summary>
public static class scenes
{
    /// <summary>
    /// The grid cell width of the dungeon list; Program scrolls by this amount to move one item
    /// along.
    /// </summary>
    public const float cellWidth = 300;

    /// <summary>
    /// Sets a tank's HP, as shots would.
    /// </summary>
    public static void SetHP(tankobject tank, int hp)
    {
        // The changed param is written back with SetParam rather than relying on the returned
        // value being shared.
        Param p = tank.RoleParams.GetParam(EParamType.HP);
        p.m_iVal = hp;
        tank.RoleParams.SetParam(EParamType.HP, p);
    }

    /// <summary>
    /// Without a parent the object is placed at the scene root; passing false to SetParent keeps
    /// its local position, rotation and scale rather than its world ones.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// The Factory outlives the scenes; its prefabs wait under an inactive holder.
    /// </summary>
    public static Factory MakeFactory()
    {
        GameObject go = Make("Factory", null);
        // Kept inactive until every prefab and array below is set, then activated at the end.
        go.SetActive(false);
        Factory factory = go.AddComponent<Factory>();
        Transform prefabs = Make("prefabs", go.transform).transform;
        // Children of an inactive holder stay asleep, but an Instantiate copy of one keeps its own
        // active flag, which is true, so copies made at the root are live.
        prefabs.gameObject.SetActive(false);
        // Count + 1 slots so ids can be used directly as indexes: dungeons 1, 2 and 3 give an
        // array of 4 with slot 0 empty; the ids must stay within 0..Count.
        factory.m_dungeonSprites = new Transform[StaticDb.Instance.dungeon.Count + 1];
        foreach (long id in StaticDb.Instance.dungeon.Keys)
        {
            factory.m_dungeonSprites[id] = Make("picture" + id, prefabs, typeof(Image)).transform;
        }
        factory.m_tanks = new TankView[StaticDb.Instance.vehicle.Count + 1];
        foreach (long id in StaticDb.Instance.vehicle.Keys)
        {
            factory.m_tanks[id] = Make("tankview" + id, prefabs, typeof(TankView)).GetComponent<TankView>();
        }
        // The names "player" and "enemy" are what Factory.InstanceObject matches on.
        factory.m_objects = new[] { Tank("player", prefabs, typeof(player)), Tank("enemy", prefabs, typeof(enemy)) };
        // The player's Awake reads its vehicle row by vehicleID, so the id is set on the sleeping
        // prefab and each active copy starts with it.
        factory.m_objects[0].GetComponent<player>().vehicleID = 1;
        factory.m_objects[0].GetComponent<player>().explosionEffect = Make("explosion", prefabs).transform;
        go.SetActive(true);
        return factory;
    }

    private static Transform Tank(string name, Transform parent, Type script)
    {
        // GetComponent<tankobject> below finds the script, because both player and enemy derive
        // from tankobject.
        GameObject go = Make(name, parent, script, typeof(BoxCollider));
        go.GetComponent<tankobject>().radarMarker = Make("radarmarker", go.transform);
        return go.transform;
    }

    /// <summary>
    /// The level of GData.selectedDungeonDBID: a 20 x 20 map of 2-unit cells with a few blocked
    /// ones, the base with the player's spawn point, two bot spawn points, a hide-from-radar zone and
    /// the home base shop dialog.
    /// </summary>
    public static GameObject BuildLevel()
    {
        GameObject root = Make("level", null);
        root.SetActive(false);
        Make("shadow_container", root.transform);
        // The spawn point needs a collider for its enter and exit triggers; it sits at (10, 0,
        // 10).
        Make("spawnpoint", root.transform, typeof(spawnpoint), typeof(BoxCollider)).transform.position = new Vector3(10, 0, 10);
        Make("MiniMap", root.transform, typeof(UI.MiniMap.View));
        Make("Canvas", root.transform, typeof(Canvas));
        Map map = Make("Map", root.transform, typeof(Map)).GetComponent<Map>();
        map.width = 20;
        map.height = 20;
        // 20 cells of 2 units make a 40 × 40 area; by Map.GetCellPos, blocked cell (5, 5) has its
        // centre at (11, 0, 11).
        map.cellSize = 2;
        map.blockedCells = new[] { new Vector2(5, 5), new Vector2(5, 6), new Vector2(6, 5) };
        Make("base", root.transform, typeof(playerbase)).transform.position = new Vector3(8, 0, 8);
        GameObject spawn1 = Make("botspawn1", root.transform, typeof(BotSpawnPoint));
        // Wave 1 is in both lists, so both spawn points serve the first wave.
        spawn1.GetComponent<BotSpawnPoint>().allowedWaves = new[] { 1, 3, 5, 6, 8, 10 };
        spawn1.transform.position = new Vector3(30, 0, 30);
        GameObject spawn2 = Make("botspawn2", root.transform, typeof(BotSpawnPoint));
        spawn2.GetComponent<BotSpawnPoint>().allowedWaves = new[] { 1, 2, 4, 7, 9 };
        spawn2.transform.position = new Vector3(6, 0, 34);
        // The zone Program moves the tank into, at (20, 0, 4).
        Make("hidezone", root.transform, typeof(hidefromradar)).transform.position = new Vector3(20, 0, 4);
        BuildShop(root.transform);
        Transform prefabs = Make("prefabs", root.transform).transform;
        prefabs.gameObject.SetActive(false);
        // The game component goes on a child that shares the root's name "level"; its destructible
        // pool prefab sits under the inactive holder.
        Make("level", root.transform, typeof(game)).GetComponent<game>().m_destructablePoolPerf =
            Make("destructiblepool", prefabs, typeof(DestructibleEnvPoolObj)).GetComponent<DestructibleEnvPoolObj>();
        // Activating the root wakes every object in the level at once, with all references already
        // set.
        root.SetActive(true);
        return root;
    }

    public static GameObject BuildSelection()
    {
        GameObject root = Make("selection", null);
        root.SetActive(false);
        Transform prefabs = Make("prefabs", root.transform).transform;
        prefabs.gameObject.SetActive(false);

        // The item template under the inactive holder, handed to the list as pb_dungeonitem.
        GameObject item = Make("dungeonitem", prefabs, typeof(dungeonlist_item));
        dungeonlist_item it = item.GetComponent<dungeonlist_item>();
        Make("leftspacer", item.transform);
        Make("dungeonview", item.transform);
        Make("rightspacer", item.transform);
        // txtProgress holds a Transform while txtWins holds a Text, so readers of progress must
        // fetch the Text with GetComponent.
        it.txtProgress = Make("progress", item.transform, typeof(Text)).transform;
        it.txtWins = Make("wins", item.transform, typeof(Text)).GetComponent<Text>();
        it.starOne = Make("star1", item.transform, typeof(Image)).GetComponent<Image>();
        it.starTwo = Make("star2", item.transform, typeof(Image)).GetComponent<Image>();
        it.starThree = Make("star3", item.transform, typeof(Image)).GetComponent<Image>();

        GameObject selector = Make("selector", root.transform, typeof(scene_dungeonselector));
        scene_dungeonselector sel = selector.GetComponent<scene_dungeonselector>();
        sel.btnNotRedy = Make("btnNotRedy", selector.transform, typeof(Button)).GetComponent<Button>();
        sel.btnRedy = Make("btnRedy", selector.transform, typeof(Button)).GetComponent<Button>();
        sel.btnStart = Make("btnStart", selector.transform, typeof(Button)).GetComponent<Button>();
        // The start button begins hidden.
        sel.btnStart.gameObject.SetActive(false);
        sel.btnBuy = Make("btnBuy", selector.transform, typeof(Button)).GetComponent<Button>();
        Transform scroll = Make("scroll", selector.transform).transform;
        GameObject content = Make("content", scroll, typeof(GridLayoutGroup));
        // Each grid cell is 300 × 400, matching cellWidth.
        content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cellWidth, 400);
        ((RectTransform)content.transform).sizeDelta = new Vector2(0, 400);
        dungeonlist list = Make("list", scroll, typeof(AudioSource), typeof(dungeonlist)).GetComponent<dungeonlist>();
        list.go_content = content.transform;
        list.pb_dungeonitem = item.transform;
        list.go_dungeonpodium = Make("podium", selector.transform).transform;

        // Program finds this label by its name "goldcube".
        Make("goldcube", root.transform, typeof(Text), typeof(goldcube_update));
        GameObject videos = Make("rewardedvideos", root.transform, typeof(rewardedvideosdlg));
        // VideoAdsBtn requires a Button, so each of these objects also gets one.
        videos.GetComponent<rewardedvideosdlg>().m_buttons = new[]
        {
            Make("video1", videos.transform, typeof(WBOffline.dialogs.VideoAdsBtn)).GetComponent<WBOffline.dialogs.VideoAdsBtn>(),
            Make("video2", videos.transform, typeof(WBOffline.dialogs.VideoAdsBtn)).GetComponent<WBOffline.dialogs.VideoAdsBtn>(),
        };
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The shop dialog starts active. Each item's button holds its price labels under "price";
    /// the random effect's button also holds one "result" child per outcome.
    /// </summary>
    private static void BuildShop(Transform parent)
    {
        GameObject dlg = Make("homebase", parent, typeof(homebasedlg));
        homebasedlg shop = dlg.GetComponent<homebasedlg>();
        foreach (string item in new[] { "Revive", "Weapon", "Body", "RandomEffect" })
        {
            GameObject button = Make("btn" + item, dlg.transform, typeof(Button));
            // A public field named "btn" plus the item, such as btnWeapon, must exist on
            // homebasedlg and hold a GameObject; for a missing name GetField returns null and
            // SetValue throws.
            typeof(homebasedlg).GetField("btn" + item).SetValue(shop, button);
            Transform price = Make("price", button.transform).transform;
            foreach (string currency in new[] { "inGC", "inSC" })
            {
                // For example, the field WeaponPrice_inGC gets the Text object named "inGC" under
                // btnWeapon's "price" child.
                typeof(homebasedlg).GetField(item + "Price_" + currency).SetValue(shop, Make(currency, price, typeof(Text)));
            }
            Make("TextUpgrade", button.transform, typeof(Text));
        }
        shop.ReviveTimer = Make("ReviveTimer", shop.btnRevive.transform, typeof(Text));
        // The revive timer starts hidden.
        shop.ReviveTimer.SetActive(false);
        Transform result = Make("result", shop.btnRandomEffect.transform).transform;
        // One child of "result" per outcome, with the names as given.
        foreach (string effect in new[] { "?", "goublegun", "goublemoney", "goublespeed", "goublespeedgun", "enemyslow", "revive" })
        {
            Make(effect, result);
        }
    }
}
