using System;
using System.IO;
using System.Linq;
using dorveno.wboglobal;
using UnityEngine;
using UnityEngine.UI;
using wbodungeonlist;

/// <summary>
/// The start: does the engine's part. It builds the selection scene, scrolls to the second dungeon
/// and buys it, as a player's clicks would. The save lives in PlayerPrefs.path; a second start shows
/// what the first one saved.
/// </summary>
public static class Program
{
    public static void Main()
    {
        if (!File.Exists(PlayerPrefs.path))
        {
            // Nothing in the game earns currency yet: start from what a save from earlier play holds.
            GData.goldcube = 20;
            GData.silvercoin = 1000;
            GData.Save();
        }
        Console.WriteLine("save: " + PlayerPrefs.path);
        scenes.MakeFactory();
        scenes.BuildSelection();
        Host.RunFrames(2);
        Console.WriteLine("gold cube label: " + GameObject.Find("goldcube").GetComponent<Text>().text + ", silver coins: " + GData.silvercoin);
        foreach (dungeonlist_item item in UnityEngine.Object.FindObjectsOfType<dungeonlist_item>())
        {
            Console.WriteLine("dungeon " + StaticDb.Instance.dungeon[item.elementDBID].name.Value + ": progress " + item.txtProgress.GetComponent<Text>().text
                + ", wins " + item.txtWins.text + ", stars " + item.gameObject.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("star")));
        }
        Console.WriteLine("video buttons interactable: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name.StartsWith("video")).Select(b => b.interactable)));

        GameObject.Find("content").transform.localPosition = new Vector3(-scenes.cellWidth - 10, 0, 0);
        Host.RunFrames(2);
        Console.WriteLine("scrolled to index " + GData.selectedDungeonID + ": " + StaticDb.Instance.dungeon[GData.selectedDungeonDBID].name.Value
            + ", on the podium: " + GameObject.Find("podium").transform.GetChild(0).GetChild(0).name);
        UnityEngine.Object.FindObjectOfType<dungeonlist>().TryBuySelected();
        Host.RunFrames(1);
        Console.WriteLine("after buying: gold cubes " + GameObject.Find("goldcube").GetComponent<Text>().text + ", silver coins " + GData.silvercoin
            + ", buttons shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name.StartsWith("btn")).Select(b => b.name)));
    }
}
