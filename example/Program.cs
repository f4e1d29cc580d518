/*
 * Runs the game without the engine's editor: it seeds the save if none exists, makes the Factory,
 * builds the selection scene and prints its labels, dungeon items and video buttons. It then moves
 * the scroll content one cell to select the next dungeon and buys it through the list. Next it
 * destroys the selection and builds the level, registering event listeners before the build so
 * that dialogs raised as the level wakes are printed. It then feeds trigger messages and wave
 * events and zeroes the HP of every active enemy each round until the wave changes. Last it opens
 * the home base shop, clicks two items, waits and closes it.
 */
using System;
using System.IO;
using System.Linq;
using dorveno;
using dorveno.wboglobal;
using UnityEngine;
using UnityEngine.UI;
using wbodungeonlist;

/// <summary>
/// The start: does the engine's part. It builds the selection scene, scrolls to the second dungeon
/// and buys it, as a player's clicks would, then plays wave 1 of that dungeon's level, giving the
/// input that the level's missing dialogs and the player's shots would, and shops at the home base.
/// The save lives in PlayerPrefs.path; a second start shows what the first one saved.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The seed values are written only when the save file is missing, so later starts keep
        // whatever the file already holds.
        if (!File.Exists(PlayerPrefs.path))
        {
            // Nothing in the game earns currency yet: start from what a save from earlier play holds.
            GData.goldcube = 20;
            GData.silvercoin = 1000;
            GData.Save();
        }
        Console.WriteLine("save: " + PlayerPrefs.path);
        // The Factory comes first and is kept for the whole run; Factory.Instance finds it by
        // searching the scene, so it has to exist before anything asks for it.
        scenes.MakeFactory();
        GameObject selection = scenes.BuildSelection();
        // Frames are run before any state is read, so the new scene's components get their updates
        // first.
        Host.RunFrames(2);
        Console.WriteLine("gold cube label: " + GameObject.Find("goldcube").GetComponent<Text>().text + ", silver coins: " + GData.silvercoin);
        foreach (dungeonlist_item item in UnityEngine.Object.FindObjectsOfType<dungeonlist_item>())
        {
            // GetComponentsInChildren skips inactive objects by default, so the star count is the
            // number of star images left active, from 0 to the three each item is copied with.
            Console.WriteLine("dungeon " + StaticDb.Instance.dungeon[item.elementDBID].name.Value + ": progress " + item.txtProgress.GetComponent<Text>().text
                + ", wins " + item.txtWins.text + ", stars " + item.gameObject.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("star")));
        }
        // FindObjectsOfType returns only active objects; the video buttons exist because
        // VideoAdsBtn requires a Button, which AddComponent adds with it.
        Console.WriteLine("video buttons interactable: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name.StartsWith("video")).Select(b => b.interactable)));

        // Moving the content by -(300 + 10) = -310 puts the first 300-wide cell fully off to the
        // left, so the second item is the one in view.
        GameObject.Find("content").transform.localPosition = new Vector3(-scenes.cellWidth - 10, 0, 0);
        Host.RunFrames(2);
        Console.WriteLine("scrolled to index " + GData.selectedDungeonID + ": " + StaticDb.Instance.dungeon[GData.selectedDungeonDBID].name.Value
            + ", on the podium: " + GameObject.Find("podium").transform.GetChild(0).GetChild(0).name);
        // Called directly, as a click on the buy button would.
        UnityEngine.Object.FindObjectOfType<dungeonlist>().TryBuySelected();
        Host.RunFrames(1);
        // Only active buttons are listed, so btnStart shows here only if buying activated it.
        Console.WriteLine("after buying: gold cubes " + GameObject.Find("goldcube").GetComponent<Text>().text + ", silver coins " + GData.silvercoin
            + ", buttons shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name.StartsWith("btn")).Select(b => b.name)));

        // Unity carries out Destroy at the end of a frame, so the selection's objects are still
        // there while BuildLevel runs, until the next frame is run.
        UnityEngine.Object.Destroy(selection);
        PlayLevel();
    }

    private static void PlayLevel()
    {
        // The same shared instance that the game's scripts raise events on.
        EventManager events = Singleton<EventManager>.Instance;
        events.AddListener<E_HideShowDlg_Beginwave>(e => Console.WriteLine("begin-wave dialog shown"));
        events.AddListener<E_HideShowDlg_Endwave>(e => Console.WriteLine("end-wave dialog shown"));
        events.AddListener<E_PlayerNearBase>(e => Console.WriteLine("player near base: " + e.near));
        scenes.BuildLevel();
        Host.RunFrames(1);
        Console.WriteLine("level of " + StaticDb.Instance.dungeon[game.dungeonID].name.Value + ": mode " + game.Instance.gameMode + ", energy " + GData.energy
            + ", pooled enemies " + game.enemyPool.Count + ", player at " + game.playerPosition);
        // The collider comes from the player's tank, so the spawn point's check for a player
        // component passes.
        Collider tank = game.mplayer.GetComponent<Collider>();
        // SendMessage calls the private trigger handlers by name, in place of physics contacts:
        // first the tank leaves the spawn point, then it enters the hide zone.
        GameObject.Find("spawnpoint").SendMessage("OnTriggerExit", tank);
        GameObject.Find("hidezone").SendMessage("OnTriggerEnter", tank);
        Console.WriteLine("in the hide-from-radar zone, radar marker shown: " + game.mplayer.radarMarker.activeSelf);

        events.TriggerEvent(new E_TrainingClose());
        Console.WriteLine("training closed: mode " + game.Instance.gameMode);
        events.TriggerEvent(new E_FirstWaveStart());
        // At most 30 rounds of 50 frames each; the loop stops as soon as currentWave is no longer
        // 1.
        for (int second = 0; second < 30 && game.currentWave == 1; second++)
        {
            // Distinct keeps an enemy that appears twice in the list from being printed and zeroed
            // twice.
            foreach (enemy e in game.Instance.allenemys.Where(e => e.gameObject.activeSelf).Distinct())
            {
                Console.WriteLine("t=" + Time.time.ToString("0.0") + " shot down " + e.name + " at " + e.transform.position + ", speed " + e.tankspeed);
                // With HP at 0, the enemy's next FixedUpdate marks it dead, hands its rewards to
                // the level and deactivates it, so it drops out of the next round's list.
                scenes.SetHP(e, 0);
            }
            Host.RunFrames(50);
        }
        Console.WriteLine("wave cleared: current wave " + game.currentWave + ", saved progress " + GData.getDungeonProgress(game.dungeonID)
            + ", rewards: " + game.Instance.reward_ingoldcube + " gold cubes, " + game.Instance.reward_insilvercoin + " silver coins, " + game.Instance.reward_inenergy + " energy");
        ShopAtTheBase();
    }

    private static void ShopAtTheBase()
    {
        // Gives the player a known HP of 120 before the shop reads its values.
        scenes.SetHP(game.mplayer, 120);
        Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Homebase(true));
        Host.RunFrames(1);
        homebasedlg shop = UnityEngine.Object.FindObjectOfType<homebasedlg>();
        PrintShop("shop opened, time scale " + Time.timeScale, shop);
        // The click handlers are called directly, as button presses would call them.
        shop.onbtnWeapon_Click();
        shop.onbtnRevive_Click();
        PrintShop("bought a weapon upgrade and a revive", shop);
        // 50 × 30 = 1500 frames, which the printed label counts as 30 s, at 50 frames a second.
        Host.RunFrames(50 * 30);
        PrintShop("30 s later", shop);
        Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Homebase(false));
        Console.WriteLine("shop closed: shown " + shop.gameObject.activeSelf + ", time scale " + Time.timeScale);
    }

    private static void PrintShop(string when, homebasedlg shop)
    {
        Console.WriteLine(when + ": gold cubes " + GData.goldcube + ", silver coins " + GData.silvercoin + ", player damage "
            + game.mplayer.RoleParams.GetParam(EParamType.DAMAGE).m_iVal + ", HP " + game.mplayer.RoleParams.GetParam(EParamType.HP).m_iVal);
        foreach (Button b in shop.gameObject.GetComponentsInChildren<Button>())
        {
            // Each button line shows its Text children with non-null text as name=text; buttons
            // that are not interactable are marked disabled.
            Console.WriteLine("  " + b.name + (b.interactable ? "" : " (disabled)") + ": " + string.Join(" ", b.gameObject.GetComponentsInChildren<Text>().Where(t => t.text != null).Select(t => t.name + "=" + t.text)));
        }
    }
}
