using System;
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
    public const float cellWidth = 300;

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
        go.SetActive(false);
        Factory factory = go.AddComponent<Factory>();
        Transform prefabs = Make("prefabs", go.transform).transform;
        prefabs.gameObject.SetActive(false);
        factory.m_dungeonSprites = new Transform[StaticDb.Instance.dungeon.Count + 1];
        foreach (long id in StaticDb.Instance.dungeon.Keys)
        {
            factory.m_dungeonSprites[id] = Make("picture" + id, prefabs, typeof(Image)).transform;
        }
        go.SetActive(true);
        return factory;
    }

    public static GameObject BuildSelection()
    {
        GameObject root = Make("selection", null);
        root.SetActive(false);
        Transform prefabs = Make("prefabs", root.transform).transform;
        prefabs.gameObject.SetActive(false);

        GameObject item = Make("dungeonitem", prefabs, typeof(dungeonlist_item));
        dungeonlist_item it = item.GetComponent<dungeonlist_item>();
        Make("leftspacer", item.transform);
        Make("dungeonview", item.transform);
        Make("rightspacer", item.transform);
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
        sel.btnStart.gameObject.SetActive(false);
        sel.btnBuy = Make("btnBuy", selector.transform, typeof(Button)).GetComponent<Button>();
        Transform scroll = Make("scroll", selector.transform).transform;
        GameObject content = Make("content", scroll, typeof(GridLayoutGroup));
        content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cellWidth, 400);
        ((RectTransform)content.transform).sizeDelta = new Vector2(0, 400);
        dungeonlist list = Make("list", scroll, typeof(AudioSource), typeof(dungeonlist)).GetComponent<dungeonlist>();
        list.go_content = content.transform;
        list.pb_dungeonitem = item.transform;
        list.go_dungeonpodium = Make("podium", selector.transform).transform;

        Make("goldcube", root.transform, typeof(Text), typeof(goldcube_update));
        GameObject videos = Make("rewardedvideos", root.transform, typeof(rewardedvideosdlg));
        videos.GetComponent<rewardedvideosdlg>().m_buttons = new[]
        {
            Make("video1", videos.transform, typeof(WBOffline.dialogs.VideoAdsBtn)).GetComponent<WBOffline.dialogs.VideoAdsBtn>(),
            Make("video2", videos.transform, typeof(WBOffline.dialogs.VideoAdsBtn)).GetComponent<WBOffline.dialogs.VideoAdsBtn>(),
        };
        root.SetActive(true);
        return root;
    }
}
