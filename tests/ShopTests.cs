/*
 * Each test drives a fresh game with scripted clicks, waits and drags through Game.Do, then checks
 * the text screen dump through Value, Values and the local Buttons filter. Between steps it reads
 * or backdates Game.GC fields directly. State carries from one Do call to the next within a using
 * block. The saved state is seeded through Game.Played's callback or the Away helper.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rocket shop, the upgrade offer, the boosters shop, the crystals shop, offline earnings.</summary>
public class ShopTests
{
    /// <summary>
    /// Keeps the trimmed dump lines that start with the prefix and hold no colon, so labelled
    /// "name: value" lines drop out and only button lines remain, in screen order; repeated names
    /// stay, which lets a test check a button by its position.
    /// </summary>
    static string[] Buttons(string screen, string prefix)
    {
        return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix) && !l.Contains(":")).ToArray();
    }

    [Fact]
    public void RocketShopSellsForCoinsCrystalsOrAVideoByLevel()
    {
        // The 30 saved crystals equal the CardCrystalPrice checked below, so the crystal purchase
        // later leaves exactly 0.
        using (Game game = Game.Played(save => { save.currLevel = 8; save.Crystals = 30; }))
        {
            string screen = game.Do("click btnShop", "screen");
            Assert.Equal(new[] { "btnShopBuy", "btnShopBuy", "btnShopBuy", "btnShopAd", "btnShopBuy", "btnShopCrystals", "btnShopCrystalsDis", "btnShopClose" },
                Buttons(screen, "btnShop"));
            Assert.Equal("Unlocks at level 12", screen.Value("CardUnlockLabel"));
            Assert.Equal("30", screen.Value("CardCrystalPrice"));

            // The trailing number picks the nth matching button, so this buys from the second coin
            // card, and the rocket lands in Cell1.
            screen = game.Do("click btnShopBuy 2", "screen");
            Assert.Equal("Bottle Rocket", screen.Value("Cell1"));
            // The video card delivers only after a one-second wait, and afterwards the same card
            // turns into a coin button, seen at index 3 of the button list.
            screen = game.Do("click btnShopAd", "wait 1", "screen");
            Assert.Equal("Comet", screen.Value("Cell2"));
            Assert.Equal("btnShopBuy", Buttons(screen, "btnShop")[3]);
            screen = game.Do("click btnShopCrystals", "screen");
            Assert.Equal("Thunderbolt", screen.Value("Cell3"));
            Assert.Equal(0, Game.GC.Crystals);

            // After 31 seconds, three shop open-and-close cycles show exactly one interstitial,
            // and the last close leaves no dialog open.
            string output = game.Do("wait 31", "click btnShopClose", "click btnShop", "click btnShopClose", "click btnShop", "click btnShopClose", "screen");
            Assert.Equal(1, output.Count("[AdinCube] interstitial shown"));
            Assert.Equal("none", output.Value("dialog"));
        }
    }

    [Fact]
    public void BuyingAnOldRocketOffersTheUpgradeForCrystalsOrAVideo()
    {
        using (Game game = Game.Played(save => save.currLevel = 8))
        {
            game.Do("click btnShop");
            // Backdating the last shop opening by 61 seconds makes buying an old rocket end in the
            // upgrade offer when the shop closes; a buy made without backdating, further down,
            // keeps ShopWindow open instead.
            Game.GC.lastTimeOpenShopWindow = Game.GC.currentTime() - 61;
            string screen = game.Do("click btnShopBuy 1", "click btnShopClose", "screen");
            Assert.Equal("UpgradeRocketWindow", screen.Value("dialog"));
            Assert.Equal("Firecracker", screen.Value("UpgradeFrom"));
            Assert.Equal("Meteor", screen.Value("UpgradeTo"));
            Assert.Equal("X5", screen.Value("UpgradePrice"));
            // These values are captured while the offer is open, so the assertion after
            // btnUpgradeClose expects the coin price of the Firecracker to be taken once the offer
            // is declined.
            double coins = Game.GC.Coins, price = Game.GC.GetRocketManager().GetRocketPrice(0);
            screen = game.Do("click btnUpgradeClose", "screen");
            Assert.Equal("Firecracker", screen.Value("Cell1"));
            Assert.Equal(coins - price, Game.GC.Coins);

            screen = game.Do("click btnShop", "click btnShopBuy 1", "screen");
            Assert.Equal("Firecracker", screen.Value("Cell2"));
            Assert.Equal("ShopWindow", screen.Value("dialog"));

            Game.GC.lastTimeOpenShopWindow = Game.GC.currentTime() - 61;
            // The shop is still open here, so only the backdate is repeated; taking the upgrade
            // for crystals leaves 1 crystal after the X5 price.
            screen = game.Do("click btnShopBuy 1", "click btnShopClose", "click btnUpgradeCrystals", "screen");
            Assert.Equal("Meteor", screen.Value("Cell3"));
            Assert.Equal(1, Game.GC.Crystals);

            Game.GC.lastTimeOpenShopWindow = Game.GC.currentTime() - 61;
            screen = game.Do("click btnShop", "click btnShopBuy 1", "click btnShopClose", "click btnUpgradeAd", "wait 1", "screen");
            Assert.Equal("Meteor", screen.Value("Cell4"));
        }
    }

    [Fact]
    public void BoostersShopRaisesABoosterForCoins()
    {
        // With 12000 coins, the 10k earnings booster leaves 2000, which is too little for the 10k
        // damage booster but enough for the 1000 laser booster, leaving 1000.
        using (Game game = Game.Played(save => save.Coins = 12000))
        {
            string screen = game.Do("click btnUpgrade", "screen");
            Assert.Equal(new[] { "Unlock the laser", "Rocket damage", "Offline earnings" }, screen.Values("BoosterDesc"));
            Assert.Equal(new[] { "Level 1", "Level 1", "Level 1" }, screen.Values("BoosterLevel"));
            Assert.Equal(new[] { "1000", "10k", "10k" }, screen.Values("BoosterPrice"));
            Assert.Equal(new[] { "20", "0 %", "0 %" }, screen.Values("BoosterNow"));
            Assert.Equal(new[] { "50", "1 %", "1 %" }, screen.Values("BoosterNext"));

            // Raising a booster moves its Next value into Now and lifts its price, here from 10k
            // to 31k.
            screen = game.Do("click btnBuyBooster 3", "screen");
            Assert.Equal(new[] { "Level 1", "Level 1", "Level 2" }, screen.Values("BoosterLevel"));
            Assert.Equal(new[] { "20", "0 %", "1 %" }, screen.Values("BoosterNow"));
            Assert.Equal(new[] { "1000", "10k", "31k" }, screen.Values("BoosterPrice"));
            Assert.Equal(2000, Game.GC.Coins);
            Assert.Equal(1, Game.GC.IncomingEarningsBoost);

            // The damage click is refused for lack of coins, so only the laser level rises.
            screen = game.Do("click btnBuyBooster 2", "click btnBuyBooster 1", "screen");
            Assert.Equal(new[] { "Level 2", "Level 1", "Level 2" }, screen.Values("BoosterLevel"));
            Assert.Equal(1000, Game.GC.Coins);
            screen = game.Do("click btnBoostersClose", "screen");
            Assert.Equal("50", screen.Value("LaserBoosterLabel"));
            Assert.Equal("+1 %", screen.Value("EarningBoosterLabel"));
        }
    }

    [Fact]
    public void CrystalPacksAreBoughtOnlyWhenTheStorePays()
    {
        using (Game game = Game.Played())
        {
            string screen = game.Do("click btnCrystalsShop", "screen");
            Assert.Equal(new[] { "No ads", "Chest of crystals", "Bag of crystals", "Handful of crystals", "Restore purchases" }, screen.Values("PackName"));
            Assert.Equal(new[] { "$2.99", "$9.99", "$4.99", "$0.99", "..." }, screen.Values("PackPrice"));

            // Until the store answers, a wait screen covers the game; with purchases unpaid, one
            // second later it closes back to CrystalsShop and the crystals stay at 6.
            screen = game.Do("click btnBuyPack 2", "screen");
            Assert.Contains("\nwait screen\n", screen);
            screen = game.Do("wait 1", "screen");
            Assert.DoesNotContain("wait screen", screen);
            Assert.Equal("CrystalsShop", screen.Value("dialog"));
            Assert.Equal(6, Game.GC.Crystals);

            // From here the store completes purchases, so the chest pack opens the result dialog
            // and adds 1000 crystals, 6 + 1000 = 1006.
            StoreStandIn.PayPurchases(true);
            screen = game.Do("click btnBuyPack 2", "wait 1", "screen");
            Assert.Equal("InAppPurchaseResult", screen.Value("dialog"));
            Assert.Equal("CONGRATULATIONS!", screen.Value("ResultTitle"));
            Assert.Equal("You got 1000 crystals!", screen.Value("ResultCrystals"));
            Assert.Equal(1006, Game.GC.Crystals);

            // No ads adds no crystals but hides the banner and sets DisableNonRewardedAd, so the
            // same 31-second wait and shop cycles that showed one interstitial in the rocket shop
            // test now show none.
            string output = game.Do("click btnResultClose", "click btnCrystalsShop", "click btnBuyPack 1", "wait 1", "click btnResultClose", "wait 31");
            Assert.Equal(1006, Game.GC.Crystals);
            Assert.Contains("[AdinCube] banner hidden", output);
            Assert.True(AdManager.inst.DisableNonRewardedAd);
            output = game.Do("click btnShop", "click btnShopClose", "click btnShop", "click btnShopClose", "click btnShop", "click btnShopClose");
            Assert.DoesNotContain("interstitial shown", output);

            // Once No ads is bought it leaves the list, so pack 4 is now Restore purchases, which
            // reports success yet adds no crystals.
            screen = game.Do("click btnCrystalsShop", "screen");
            Assert.Equal(new[] { "Chest of crystals", "Bag of crystals", "Handful of crystals", "Restore purchases" }, screen.Values("PackName"));
            screen = game.Do("click btnBuyPack 4", "wait 1", "screen");
            Assert.Equal("CONGRATULATIONS!", screen.Value("ResultTitle"));
            Assert.Equal(1006, Game.GC.Crystals);
        }
    }

    /// <summary>
    /// Seeds the crystals, sets LauncherCell[0] to 0 and stores a last-save time the given seconds
    /// in the past through DateTime.ToBinary, so loading opens the offline earnings dialog.
    /// </summary>
    static Game Away(int seconds, int crystals = 6)
    {
        return Game.Played(save =>
        {
            save.Crystals = crystals;
            save.LauncherCell[0] = 0;
            save.lastTimeSaved = System.DateTime.Now.AddSeconds(-seconds).ToBinary();
        });
    }

    [Fact]
    public void OfflineEarningsAreTakenOnceAtOneTwoOrThreeTimes()
    {
        // An hour away earns 1125, and the 2x and 3x offers are exact multiples, 2250 and 3375;
        // coins are compared to six decimal places.
        using (Game game = Away(3600))
        {
            string screen = game.Screen();
            Assert.Equal("OfflineEarningsWindow", screen.Value("dialog"));
            Assert.Equal("While you were away your  rockets earned 1125 $", screen.Value("OfflineLabel"));
            Assert.Equal("2250", screen.Value("Offline2xLabel"));
            Assert.Equal("3375", screen.Value("Offline3xLabel"));
            double coins = Game.GC.Coins;
            screen = game.Do("click btnOffline2x", "screen");
            Assert.Equal("none", screen.Value("dialog"));
            Assert.Equal(coins + 2250, Game.GC.Coins, 6);
        }
        using (Game game = Away(3600))
        {
            double coins = Game.GC.Coins;
            game.Do("click btnOfflineTake");
            Assert.Equal(coins + 1125, Game.GC.Coins, 6);
        }
        using (Game game = Away(3600))
        {
            double coins = Game.GC.Coins;
            // The 3x option also costs crystals, taking them from 6 to 3.
            game.Do("click btnOffline3x");
            Assert.Equal(coins + 3375, Game.GC.Coins, 6);
            Assert.Equal(3, Game.GC.Crystals);
        }
        // With only 2 crystals the 3x option can't be paid, so only the base 1125 is credited and
        // the crystals shop opens.
        using (Game game = Away(3600, 2))
        {
            double coins = Game.GC.Coins;
            string screen = game.Do("click btnOffline3x", "screen");
            Assert.Equal(coins + 1125, Game.GC.Coins, 6);
            Assert.Equal("CrystalsShop", screen.Value("dialog"));
        }
    }
}
