/*
 * Checks the dungeon selection screen and the save data behind it. It covers the static tables and
 * the scrolling list of the season's dungeons with progress, wins and stars. It also covers
 * selection by scroll offset with its sound and podium view, buying the selected dungeon, the gold
 * cube label, the rewarded video buttons and saving. Tests set PlayerPrefs or GData values before
 * MakeFactory and BuildSelection so the list reads them when built. Reassigning PlayerPrefs.path
 * to itself reloads the save file, so later values show what was written.
 */
using System.Linq;
using dorveno.wboglobal;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using wbodungeonlist;
using Xunit;

public class selectiontests : scenetest
{
    private dungeonlist_item[] Items()
    {
        // Sorting by elementID makes index 0 the leftmost entry, whatever order FindObjectsOfType
        // returns.
        return Object.FindObjectsOfType<dungeonlist_item>().OrderBy(i => i.elementID).ToArray();
    }

    private void Scroll(float x)
    {
        // Moves the list content to x and runs two frames so the list can react to the new offset.
        GameObject.Find("content").transform.localPosition = new Vector3(x, 0, 0);
        Host.RunFrames(2);
    }

    [Fact]
    public void StaticDbHoldsTheShippedTables()
    {
        Assert.Equal("Swamp Gate", StaticDb.Instance.dungeon[2].name.Value);
        Assert.Equal(1, StaticDb.Instance.vehicle[3].isflying.Value);
        Assert.Equal(new[] { "revive", "upgrade_weapon", "upgrade_body", "random_effect" }, StaticDb.Instance.prices.Values.Select(p => p.itemname.Value));
        Assert.Equal(2, StaticDb.Instance.seasons.Count);
    }

    [Fact]
    public void ListShowsTheSeasonsDungeonsInOrderWithProgressWinsAndStars()
    {
        // Progress and wins are keyed by dungeon DB id and must be set before the factory and
        // selection are built.
        PlayerPrefs.SetInt("progress_3", 2);
        PlayerPrefs.SetInt("wins_3", 4);
        PlayerPrefs.SetInt("wins_2", 7);
        scenes.MakeFactory();
        scenes.BuildSelection();
        Host.RunFrames(1);
        dungeonlist_item[] items = Items();

        // Season 1 lists DB ids 2, 3, 4, 1. Only the first item shows leftspacer, only the last
        // shows rightspacer, and the content is four cells wide.
        Assert.Equal(new[] { 2, 3, 4, 1 }, items.Select(i => i.elementDBID));
        Assert.Equal(new[] { true, false, false, false }, items.Select(i => i.transform.FindChild("leftspacer").gameObject.activeSelf));
        Assert.Equal(new[] { false, false, false, true }, items.Select(i => i.transform.FindChild("rightspacer").gameObject.activeSelf));
        Assert.Equal("picture3", items[1].transform.FindChild("dungeonview").GetChild(0).name);
        Assert.Equal(4 * scenes.cellWidth, ((RectTransform)GameObject.Find("content").transform).sizeDelta.x);
        // Dungeon 3, at index 1, shows progress 2/2 and wins 4/6. Its item shows two active stars,
        // against three, zero and zero for the others.
        Assert.Equal("2/2", items[1].txtProgress.GetComponent<Text>().text);
        Assert.Equal("4/6", items[1].txtWins.text);
        Assert.Equal(new[] { 3, 2, 0, 0 }, items.Select(i => new[] { i.starOne, i.starTwo, i.starThree }.Count(s => s.gameObject.activeSelf)));
    }

    [Fact]
    public void ScrollingSelectsByOffsetPlaysOnceAndMovesTheViewToThePodium()
    {
        scenes.MakeFactory();
        scenes.BuildSelection();
        Host.RunFrames(1);
        Transform podium = GameObject.Find("podium").transform;
        AudioSource sound = Object.FindObjectOfType<AudioSource>();

        // An offset of two cells plus 50 selects index 2, DB id 4, and moves its picture to the
        // podium. The sound plays once.
        Scroll(-2 * scenes.cellWidth - 50);
        Assert.Equal(2, GData.selectedDungeonID);
        Assert.Equal(4, GData.selectedDungeonDBID);
        Assert.Equal("picture4", podium.GetChild(0).GetChild(0).name);
        Assert.Equal(1, sound.timesPlayed);

        // Staying in the same cell at -80 selects nothing new and plays no sound.
        Scroll(-2 * scenes.cellWidth - 80);
        Assert.Equal(1, sound.timesPlayed);

        // Going back to -10 selects index 0, DB id 2, and plays again. The podium holds one view,
        // and index 2 keeps a dungeonview of its own.
        Scroll(-10);
        Assert.Equal(2, GData.selectedDungeonDBID);
        Assert.Equal(2, sound.timesPlayed);
        Assert.Equal(1, podium.childCount);
        Assert.Equal("picture2", podium.GetChild(0).GetChild(0).name);
        Assert.NotNull(Items()[2].transform.FindChild("dungeonview"));
    }

    [Fact]
    public void BuyingPaysOnceSavesAndLeavesOnlyTheStartButton()
    {
        GData.goldcube = 12;
        GData.silvercoin = 1000;
        scenes.MakeFactory();
        scenes.BuildSelection();
        Scroll(-10);
        dungeonlist list = Object.FindObjectOfType<dungeonlist>();

        // Buying DB id 2 with 12 gold and 1000 silver costs 5 gold and 200 silver. The result is
        // saved, and btnStart is the only btn-named button left.
        list.TryBuySelected();
        Assert.Equal(new[] { "btnStart" }, Object.FindObjectsOfType<Button>().Where(b => b.name.StartsWith("btn")).Select(b => b.name));
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(7, GData.goldcube);
        Assert.Equal(800, GData.silvercoin);

        // A second purchase of the same dungeon is refused. Index 1 is refused with 7 gold and 800
        // silver, and again with 100 gold and 399 silver, leaving gold unchanged.
        Assert.False(GData.TryBuyDungeon());
        Scroll(-scenes.cellWidth - 10);
        Assert.False(GData.TryBuyDungeon());
        GData.goldcube = 100;
        GData.silvercoin = 399;
        Assert.False(GData.TryBuyDungeon());
        Assert.Equal(100, GData.goldcube);
    }

    [Fact]
    public void GoldCubeLabelFollowsTheAmount()
    {
        GData.goldcube = 5;
        scenes.MakeFactory();
        scenes.BuildSelection();
        Host.RunFrames(1);
        Text label = GameObject.Find("goldcube").GetComponent<Text>();
        Assert.Equal("5", label.text);
        GData.goldcube = 9;
        // The label is refreshed from GData.goldcube on the next frame.
        Host.RunFrames(1);
        Assert.Equal("9", label.text);
    }

    [Fact]
    public void OpeningTheVideosDialogSetsEveryButtonFromTheAdService()
    {
        scenes.BuildSelection();
        GameObject dlg = GameObject.Find("rewardedvideos");
        Button[] buttons = dlg.GetComponentsInChildren<Button>();
        // The buttons are set from Advertisement.testVideoReady when the dialog becomes active, so
        // it is toggled off and on after the flag changes.
        Assert.All(buttons, b => Assert.False(b.interactable));

        dlg.SetActive(false);
        Advertisement.testVideoReady = true;
        dlg.SetActive(true);
        Assert.All(buttons, b => Assert.True(b.interactable));
    }

    [Fact]
    public void SavedDataIsThereAtTheNextStartAndUnsavedIsNot()
    {
        GData.goldcube = 3;
        GData.setDungeonProgress(2, 1);
        GData.Save();
        // Silver is changed after Save, so the reload drops it back to 0 while the saved gold and
        // progress remain.
        GData.silvercoin = 50;
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(3, GData.goldcube);
        Assert.Equal(1, GData.getDungeonProgress(2));
        Assert.Equal(0, GData.silvercoin);
    }
}
