/*
 * Checks the skin menus against saved prefs: the manager's list and its Use buttons, the skin worn
 * at start, the unlock menu's money, button and badge, random unlocks, the confirm menu and bought
 * premium money. Each test writes PlayerPrefs before Start, or between Reopen calls so the unlock
 * menu reads them again, then reads the built scene. Connected tests also read the EditSkin packet
 * the client sends.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkinTests : Play
{
    /// <summary>
    /// Items come back in the order the menu built its rows.
    /// </summary>
    SkinManagerItem[] Items() => scene.skinManager.content.transform.Cast<Transform>().Select(t => t.GetComponent<SkinManagerItem>()).ToArray();

    /// <summary>
    /// Closing and opening again makes the unlock menu read prefs and score anew.
    /// </summary>
    SkinUnlockMenu Reopen()
    {
        scene.game.closeSkinUnlockMenu();
        scene.game.openSkinUnlockMenu();
        return scene.unlockMenu;
    }

    [Fact]
    public void The_menu_lists_owned_skins_then_locked_ones_and_Active_wins_over_Locked()
    {
        PlayerPrefsX.SetIntArray("unlockedSkins", new[] { 7, 2 });
        PlayerPrefs.SetInt("selectedSkin", 5);
        Start();
        scene.game.openSkinManager();
        SkinManagerItem[] items = Items();
        // Owned skins 2 and 7 come first in rising order, though saved as 7, 2, followed by the
        // eight others, ten skins in all.
        Assert.Equal(new[] { 2, 7, 0, 1, 3, 4, 5, 6, 8, 9 }, items.Select(i => i.itemIndex));
        // Skin 5 is selected but not owned, and it still shows Active.
        Assert.Equal(new[] { "Use", "Use", "Locked", "Locked", "Locked", "Locked", "Active", "Locked", "Locked", "Locked" }, items.Select(i => i.buttonText.text));
        Assert.Equal("Duchess", items[0].itemText.text);
        Assert.Equal(scene.game.skinColor[2], items[0].skinIcon.color);
        // A locked skin's icon is black.
        Assert.Equal(Color.black, items[2].skinIcon.color);
        // Item 6 is skin 5, the active one, shown with the button7 sprite.
        Assert.Equal("button7", items[6].button.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void Use_saves_wears_and_sends_the_skin_and_rebuilds_the_menu()
    {
        PlayerPrefsX.SetIntArray("unlockedSkins", new[] { 0, 3 });
        StartConnected();
        scene.game.openSkinManager();
        var log = Log();
        // The rows are skin 0, skin 3, then locked skin 1. Items is read again after each press
        // because the menu is rebuilt.
        Items()[0].selectCurrentSkin();
        Items()[2].selectCurrentSkin();
        Items()[1].selectCurrentSkin();
        PlayerLoop.Frame();
        Assert.Equal(3, PlayerPrefs.GetInt("selectedSkin"));
        Assert.Equal("icon4", Part(scene.game.touchScript.gameObject, "dollar_skin_icon").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("jump3", scene.game.touchScript.GetComponent<AudioSource>().clip.name);
        Assert.Equal("background3", scene.game.background.sprite.name);
        Assert.Equal("terrain3", scene.game.terrain.material.name);
        Assert.Equal(new[] { "Use", "Active" }, Items().Take(2).Select(i => i.buttonText.text));
        // The first packet the client sends is skin 3's: icon 4 as 4, 0, then 4, 5, 3, 3. So
        // neither the press on skin 0 nor the one on locked skin 1 sent a packet.
        Assert.Equal(new byte[] { (byte)ClientToServerPacket.EditSkin, 4, 0, 4, 5, 3, 3 }, Answers(1)[0]);
        // Only one of the three presses logs select_skin.
        Assert.Single(Regex.Matches(log.ToString(), "select_skin"));
    }

    [Fact]
    public void At_start_the_player_wears_the_saved_skin()
    {
        PlayerPrefs.SetInt("selectedSkin", 6);
        Start();
        Transform icon = Part(scene.game.touchScript.gameObject, "dollar_skin_icon");
        // Skin 6 wears icon 189 with skin color 13 and its own background.
        Assert.Equal("icon189", icon.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(scene.game.skinColor[13], icon.GetComponent<SpriteRenderer>().material.color);
        Assert.Equal("background6", scene.game.background.sprite.name);
    }

    [Fact]
    public void Money_is_the_best_score_less_past_unlocks_plus_premium_and_sets_the_button_and_badge()
    {
        PlayerPrefs.SetInt("HighScore1", 100);
        PlayerPrefs.SetInt("premiumMoney", 5);
        PlayerPrefsX.SetIntArray("unlockedSkins", new[] { 0, 1, 2 });
        Start();
        scene.game.score = 120;
        SkinUnlockMenu menu = Reopen();
        // Score 120 beats the saved best of 100. So 120, less 60 for the three owned skins, plus 5
        // premium gives 65, and the best is saved as 120.
        Assert.Equal("65", menu.moneyText.text);
        Assert.Equal(120, PlayerPrefs.GetInt("HighScore1"));
        Assert.Equal(Color.white, menu.unlockButtonText.color);
        menu.updateMenuButton();
        // 65 pays for two 30-point unlocks, shown on the menu button with the new-item animation.
        Assert.Equal("2", menu.buttonUnlockText.text);
        Assert.True(menu.buttonAnimator.GetBool("idleNewItem"));

        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("HighScore1", 20);
        scene.game.score = 0;
        Reopen().updateMenuButton();
        // With no owned skins and no premium, 20 is short of the 30 an unlock needs. That gives
        // red text, the button5 sprite and no animation.
        Assert.Equal("20", menu.moneyText.text);
        Assert.Equal(Color.red, menu.unlockButtonText.color);
        Assert.Equal("button5", menu.unlockButton.GetComponent<Image>().sprite.name);
        Assert.False(menu.buttonAnimator.GetBool("idleNewItem"));

        PlayerPrefs.SetInt("HighScore1", 1000);
        PlayerPrefsX.SetIntArray("unlockedSkins", Enumerable.Range(0, 9).ToArray());
        Reopen().updateMenuButton();
        // With nine of ten skins owned only one is left to unlock, though 1000 would pay for more.
        Assert.Equal("1", menu.buttonUnlockText.text);
        PlayerPrefsX.SetIntArray("unlockedSkins", Enumerable.Range(0, 10).ToArray());
        Reopen();
        // With all ten owned the unlock button is hidden.
        Assert.False(menu.unlockButton.gameObject.activeSelf);
    }

    [Fact]
    public void Unlock_owns_selects_and_sends_a_random_locked_skin_and_closes_the_menu()
    {
        PlayerPrefs.SetInt("HighScore1", 29);
        StartConnected();
        scene.game.openSkinUnlockMenu();
        // 29 is one point short, so nothing is unlocked and the menu stays open.
        scene.unlockMenu.unlockNewSkin();
        Assert.Empty(PlayerPrefsX.GetIntArray("unlockedSkins"));
        Assert.True(scene.game.skinUnlockMenuOpened);

        scene.game.score = 30;
        Reopen().unlockNewSkin();
        int skin = Assert.Single(PlayerPrefsX.GetIntArray("unlockedSkins"));
        Assert.Equal(skin, PlayerPrefs.GetInt("selectedSkin"));
        Assert.False(scene.game.skinUnlockMenuOpened || scene.unlockMenu.gameObject.activeSelf);
        // Bytes 1 and 2 of the EditSkin answer hold the new skin's icon as a little-endian ushort.
        Assert.Equal(SkinDatabase.Instance.skinData[skin].skinIcon, BitConverter.ToUInt16(Answers(1)[0], 1));

        PlayerPrefsX.SetIntArray("unlockedSkins", Enumerable.Range(0, 10).ToArray());
        // With every skin owned there is nothing to draw, so the result is -1 and the list is
        // unchanged.
        Assert.Equal(-1, scene.skinManager.unlockRandomSkin());
        Assert.Equal(10, PlayerPrefsX.GetIntArray("unlockedSkins").Length);
    }

    [Fact]
    public void The_confirm_menu_opens_only_with_30_and_closes_with_the_menu()
    {
        PlayerPrefs.SetInt("HighScore1", 29);
        Start();
        // 29 does not open the confirm menu and 30 does. Closing the unlock menu closes it as
        // well.
        Reopen().openConfirmMenu();
        Assert.False(scene.unlockMenu.unlockConfirmMenu.activeSelf);
        scene.game.score = 30;
        Reopen().openConfirmMenu();
        Assert.True(scene.unlockMenu.unlockConfirmMenu.activeSelf);
        scene.game.closeSkinUnlockMenu();
        Assert.False(scene.unlockMenu.unlockConfirmMenu.activeSelf);
    }

    [Fact]
    public void Bought_currency_adds_to_the_saved_premium_money_and_refreshes_the_texts()
    {
        PlayerPrefs.SetInt("premiumMoney", 50);
        Start();
        // 50 saved plus 10 gives 60 in prefs, in the money text and in the score text.
        scene.unlockMenu.addPremiumMoney(10);
        Assert.Equal(60, PlayerPrefs.GetInt("premiumMoney"));
        Assert.Equal("60", scene.unlockMenu.moneyText.text);
        Assert.Equal("60", scene.game.scoreText.text);
    }
}
