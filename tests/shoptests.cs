/*
 * Builds the dungeon 3 level for each test and drives its homebasedlg through
 * E_HideShowDlg_Homebase events and its click handlers. Checks cover time pausing, price and
 * upgrade labels, and which buttons are enabled for the player's gold cubes and silver coins. They
 * also check what each paid item does to the player's params, active effect and saved funds.
 * Button states are set when the dialog is shown, so ShowSecondTime hides it and shows it again
 * after changing funds. AssertSaved reloads the save file to compare the saved amounts.
 */
using System.Linq;
using dorveno;
using dorveno.wboglobal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class shoptests : scenetest
{
    private homebasedlg m_shop;

    public shoptests()
    {
        GData.selectedDungeonDBID = 3;
        scenes.MakeFactory();
        // The dialog is found under the level's homebase child. It stays inactive until the first
        // show event.
        m_shop = scenes.BuildLevel().transform.FindChild("homebase").GetComponent<homebasedlg>();
        Host.RunFrames(1);
    }

    private void Show(bool show)
    {
        // Each toggle runs one frame so the dialog's show or hide work has taken effect before the
        // asserts.
        Singleton<EventManager>.Instance.TriggerEvent(new E_HideShowDlg_Homebase(show));
        Host.RunFrames(1);
    }

    /// <summary>
    /// Shows the dialog once, then again after setting what the player can pay.
    /// </summary>
    private void ShowSecondTime(int goldcube, int silvercoin)
    {
        Show(true);
        Show(false);
        GData.goldcube = goldcube;
        GData.silvercoin = silvercoin;
        Show(true);
    }

    private static bool[] Interactable(params GameObject[] buttons)
    {
        return buttons.Select(b => b.GetComponent<Button>().interactable).ToArray();
    }

    private static string Label(GameObject go)
    {
        return go.activeSelf ? go.GetComponentInChildren<Text>().text : null;
    }

    private string[] ShownResults()
    {
        // GetComponentsInChildren returns the result transform itself first, so Skip(1) leaves the
        // names of its children only.
        return m_shop.btnRandomEffect.transform.FindChild("result").gameObject.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray();
    }

    private void AssertSaved(int goldcube, int silvercoin)
    {
        // Reassigning the same path reloads from the save file, so the amounts compared are the
        // saved ones and not in-memory values.
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(new[] { goldcube, silvercoin }, new[] { GData.goldcube, GData.silvercoin });
    }

    private static Param Player(EParamType type)
    {
        return game.mplayer.RoleParams.GetParam(type);
    }

    [Fact]
    public void ShowingStopsGameTimeAndHidingStartsItAgain()
    {
        Assert.False(m_shop.gameObject.activeSelf);
        Show(true);
        Assert.True(m_shop.gameObject.activeSelf);
        // Showing the dialog sets Time.timeScale to 0, and hiding it restores 1.
        Assert.Equal(0f, Time.timeScale);
        Show(false);
        Assert.False(m_shop.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ItemsShowTheirPricesAndTheUpgradedValues()
    {
        Show(true);
        // Labels run in the order revive, weapon, body, random effect, each as gold then silver.
        // null marks an inactive price, so body has no gold price and random effect has no silver
        // price.
        Assert.Equal(new[] { "2", "50", "1", "100", null, "100", "1", null },
            new[] { m_shop.RevivePrice_inGC, m_shop.RevivePrice_inSC, m_shop.WeaponPrice_inGC, m_shop.WeaponPrice_inSC, m_shop.BodyPrice_inGC,
                m_shop.BodyPrice_inSC, m_shop.RandomEffectPrice_inGC, m_shop.RandomEffectPrice_inSC }.Select(Label));
        // Upgrade labels show the current value plus a step: damage 50 +10 and HP 300 +10.
        Assert.Equal("50 <color=yellow>+10</color>", Label(m_shop.btnWeapon.transform.FindChild("TextUpgrade").gameObject));
        Assert.Equal("300 <color=yellow>+10</color>", Label(m_shop.btnBody.transform.FindChild("TextUpgrade").gameObject));
    }

    [Fact]
    public void EachShowingEnablesOnlyWhatThePlayerCanPay()
    {
        GData.goldcube = 0;
        GData.silvercoin = 99;
        Show(true);
        // With 0 gold and 99 silver nothing is affordable. With 1 gold and 100 silver everything
        // except revive is, since revive needs 2 gold and 50 silver.
        Assert.Equal(new[] { false, false, false, false }, Interactable(m_shop.btnRevive, m_shop.btnWeapon, m_shop.btnBody, m_shop.btnRandomEffect));
        Show(false);
        ShowSecondTime(1, 100);
        Assert.Equal(new[] { false, true, true, true }, Interactable(m_shop.btnRevive, m_shop.btnWeapon, m_shop.btnBody, m_shop.btnRandomEffect));
        Assert.Equal(new[] { "?" }, ShownResults());
        Assert.True(m_shop.btnRandomEffect.transform.FindChild("price").gameObject.activeSelf);
        ShowSecondTime(0, 99);
        Assert.Equal(new[] { false, false, false, false }, Interactable(m_shop.btnRevive, m_shop.btnWeapon, m_shop.btnBody, m_shop.btnRandomEffect));
    }

    [Fact]
    public void PaidReviveRestoresTheParamsThenCoolsDown()
    {
        // Starting from 3 gold and 100 silver, revive charges 2 and 50, leaving 1 and 50. It
        // restores HP from 40 to 300, hides the price and disables the button.
        ShowSecondTime(3, 100);
        scenes.SetHP(game.mplayer, 40);
        float clicked = game.Instance.independentTimer;
        m_shop.onbtnRevive_Click();
        Assert.Equal(300, Player(EParamType.HP).m_iVal);
        Assert.False(m_shop.btnRevive.transform.FindChild("price").gameObject.activeSelf);
        Assert.Equal(new[] { false }, Interactable(m_shop.btnRevive));
        AssertSaved(1, 50);

        // After 1510 frames the timer label reads 120 minus the elapsed independentTimer. A click
        // during the cooldown charges nothing.
        Host.RunFrames(50 * 30 + 10);
        Assert.Equal((120 - (game.Instance.independentTimer - clicked)).ToString(), Label(m_shop.ReviveTimer));
        m_shop.onbtnRevive_Click();
        AssertSaved(1, 50);
        // Once the cooldown is over, the price shows again and the timer hides. The button stays
        // disabled because 1 gold is below revive's 2.
        Host.RunFrames(50 * 95);
        Assert.Equal(new[] { false }, Interactable(m_shop.btnRevive));
        Assert.True(m_shop.btnRevive.transform.FindChild("price").gameObject.activeSelf);
        Assert.False(m_shop.ReviveTimer.activeSelf);
    }

    [Fact]
    public void PaidUpgradesRaiseDamageAndHP()
    {
        // Starting from 1 gold and 250 silver, body costs 100 silver and weapon costs 1 gold and
        // 100 silver, leaving 0 and 50. Damage rises 50 to 60 and HP rises 300 to 310, with value,
        // revive value and max all at 310.
        ShowSecondTime(1, 250);
        m_shop.onbtnBody_Click();
        m_shop.onbtnWeapon_Click();
        Param damage = Player(EParamType.DAMAGE), hp = Player(EParamType.HP);
        Assert.Equal(new[] { 60, 60, 4000, 310, 310, 310 }, new[] { damage.m_iVal, damage.m_iReviveValue, damage.m_iMaxVal, hp.m_iVal, hp.m_iReviveValue, hp.m_iMaxVal });
        Assert.Equal("60 <color=yellow>+10</color>", Label(m_shop.btnWeapon.transform.FindChild("TextUpgrade").gameObject));
        Assert.Equal("310 <color=yellow>+10</color>", Label(m_shop.btnBody.transform.FindChild("TextUpgrade").gameObject));
        AssertSaved(0, 50);

        // A second round with 0 gold and 50 silver raises nothing and charges nothing.
        m_shop.onbtnWeapon_Click();
        m_shop.onbtnBody_Click();
        Assert.Equal(new[] { 60, 310 }, new[] { Player(EParamType.DAMAGE).m_iVal, Player(EParamType.HP).m_iVal });
        AssertSaved(0, 50);
    }

    [Fact]
    public void PaidRandomEffectGoesToThePlayerAndShowsOnlyItsResult()
    {
        // Indexed by the effect's integer value minus one.
        string[] results = { "goublegun", "goublemoney", "goublespeed", "goublespeedgun", "enemyslow", "revive" };
        // With 0 gold the click does nothing: there is no effect and the result stays "?". With 1
        // gold it costs that gold, sets an effect, shows only that effect's result and disables
        // the button.
        ShowSecondTime(0, 0);
        m_shop.onbtnRandomEffect_Click();
        Assert.Equal(tankobject.Effects.NULL, game.mplayer.activeEffect);
        Assert.Equal(new[] { "?" }, ShownResults());

        ShowSecondTime(1, 0);
        m_shop.onbtnRandomEffect_Click();
        Assert.Equal(new[] { results[(int)game.mplayer.activeEffect - 1] }, ShownResults());
        Assert.Equal(new[] { false }, Interactable(m_shop.btnRandomEffect));
        AssertSaved(0, 0);
    }
}
