using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using BT = BoostersType;
using ID = DialogManager.DIALOG_ID;

public class RuleTests
{
    static int Count(string screen, string prefix) => Regex.Matches(screen, "\n  " + prefix + @"\d+: ").Count;

    /// <summary>Requests n interstitials; one character a request, '1' where an ad was shown.</summary>
    static string Ads(int n)
    {
        TextWriter before = Console.Out;
        string shown = "";
        for (int i = 0; i < n; i++)
        {
            StringWriter w = new StringWriter();
            Console.SetOut(w);
            AdManager.inst.ShowInterstitial();
            Console.SetOut(before);
            shown += w.ToString().Contains("[AdinCube] interstitial shown") ? "1" : "0";
        }
        return shown;
    }

    [Fact]
    public void CastleHitCarriesOverflowPaysAtMostRemainingHpAndWinsOnce()
    {
        using (Game game = Game.Played())
        {
            Castle castle = Game.GC.GetCastle();
            double coins = Game.GC.Coins;
            int crystals = Game.GC.Crystals;
            castle.Hit(250);
            Assert.Equal(1, castle.currentPhase);
            Assert.Equal(350, castle.phase.HP);
            Assert.Equal(coins + 250, Game.GC.Coins);
            string screen = game.Do("wait 0.5", "screen");
            Assert.Equal("Level0, phase 2 of 3", screen.Value("castle"));
            Assert.Equal("HP: 950 / 1200", screen.Value("HpBarLabel"));

            castle.Hit(5000);
            Assert.Equal(coins + 1200, Game.GC.Coins);
            Assert.True(castle.destroyed);
            Assert.Equal(2, castle.currentPhase);
            Assert.Equal(0, castle.GetHP());
            screen = game.Do("wait 0.5", "screen");
            Assert.Equal("InAppPurchaseResult", screen.Value("dialog"));
            Assert.Equal("Level complete !", screen.Value("ResultTitle"));
            Assert.Equal(crystals + 5, Game.GC.Crystals);

            castle.Hit(100);
            Assert.Equal(coins + 1200, Game.GC.Coins);
            Assert.Equal(0, castle.GetHP());
            Assert.False(Game.GC.NeedLevelRewarded);
            Assert.Equal(crystals + 5, Game.GC.Crystals);
        }
    }

    [Fact]
    public void BoostersUseTheTableThenTheFormulasAndRocketDamageAddsItsPercentage()
    {
        using (Game game = Game.Played(save => save.LauncherCell[0] = 0))
        {
            BoosterManager b = Game.GC.GetBoosterManager();
            Assert.Equal(2, b.getBosterMaxLevel(BT.Laser));
            Assert.Equal(0, b.getBosterMaxLevel(BT.Rocket));
            Assert.Equal(150, b.getBoosterMultiplier(BT.Laser, 2));
            Assert.Equal(315, b.getBoosterMultiplier(BT.Laser, 3), 0.01);
            Assert.Equal(661.5, b.getBoosterMultiplier(BT.Laser, 4), 0.01);
            Assert.Equal(1.5, b.getBoosterMultiplier(BT.Rocket, 2));
            Assert.Equal(4, b.getBoosterMultiplier(BT.Rocket, 7));
            Assert.Equal(3, b.getBoosterMultiplier(BT.Earning, 3));
            Assert.Equal(1000, b.getBoosterPriceNextLevel(BT.Laser));
            Assert.Equal(10000, b.getBoosterPriceNextLevel(BT.Rocket));

            Assert.Equal(2.5, Game.GC.BaseDPS);
            Assert.Equal(0, Game.GC.RocketDamageBoost);
            Assert.Equal(2.5, Game.GC.DPS, 1e-9);

            b.increaseBoostLevel(BT.Laser);
            b.increaseBoostLevel(BT.Laser);
            Assert.Equal((2, 0, 0), (b.getBosterLevel(BT.Laser), b.getBosterLevel(BT.Rocket), b.getBosterLevel(BT.Earning)));
            Assert.Equal(150, b.getBoosterMultiplier(BT.Laser));
            Assert.Equal(46500, b.getBoosterPriceNextLevel(BT.Laser), 0.1);

            b.increaseBoostLevel(BT.Rocket);
            b.increaseBoostLevel(BT.Rocket);
            Assert.Equal((2, 2, 0), (b.getBosterLevel(BT.Laser), b.getBosterLevel(BT.Rocket), b.getBosterLevel(BT.Earning)));
            Assert.Equal(1.5, Game.GC.RocketDamageBoost);
            Assert.Equal(2.5375, Game.GC.DPS, 1e-9);
            Assert.Equal(10000 * Math.Pow(3.1, 2), b.getBoosterPriceNextLevel(BT.Rocket), 1.0); // float Pow
        }
    }


    [Fact]
    public void LevelOnlyRisesUnlockingCellsAndLaunchersAndOpeningTheNewRocketDialog()
    {
        using (Game game = Game.Played())
        {
            int[] cells = { 10, 10, 11, 11, 13, 13, 15, 15, 15 }, launchers = { 6, 6, 6, 6, 8, 8, 8, 10, 10 };
            for (int level = 1; level <= 8; level++)
            {
                Game.GC.Level = level;
                string screen = game.Do("wait 0.5", "screen");
                Assert.Equal(level, Game.GC.Level);
                Assert.Equal("NewRocketUnlockedWindow", screen.Value("dialog"));
                Assert.Equal(cells[level], Count(screen, "Cell"));
                Assert.Equal(launchers[level], Count(screen, "Launcher"));
                game.Do("click btnTakeRocket", "wait 0.5");

                Game.GC.Level = level;
                Game.GC.Level = level - 1;
                screen = game.Do("wait 0.5", "screen");
                Assert.Equal(level, Game.GC.Level);
                Assert.Equal("none", screen.Value("dialog"));
                Assert.Equal(cells[level], Count(screen, "Cell"));
                Assert.Equal(launchers[level], Count(screen, "Launcher"));
            }
        }
    }

    [Fact]
    public void ShortenedNumbersShowWholeBelowTenThousandElseTwoDecimalsAndSuffix()
    {
        using (Game game = Game.Played())
        {
            var cases = new (double, string)[] { (0, "0"), (9735, "9735"), (10000, "10k"), (12345, "12.35k"), (1234567, "1.23m"), (2.5e9, "2.5b") };
            foreach (var (coins, shown) in cases)
            {
                Game.GC.Coins = coins;
                Assert.Equal("Coins: " + shown, game.Do("wait 3", "screen").Value("CoinsBarLabel"));
            }
        }
    }

    [Fact]
    public void InterstitialShowsOnTheThirdRequestAfterTheIntervalResetByCrystalSpendingAndOffWhenDisabled()
    {
        using (Game game = Game.Played())
        {
            game.Do("wait 31");
            Assert.Equal("001", Ads(3));
            game.Do("wait 31");
            Assert.Equal("001", Ads(3)); // the show restarted the count
            Assert.Equal("000", Ads(3)); // within 30 s of the show
            game.Do("wait 31");
            Game.GC.Crystals -= 1;
            Assert.Equal("0", Ads(1)); // count 4 would show without the reset
            game.Do("wait 31");
            Assert.Equal("01", Ads(2));

            AdManager.inst.DisableNonRewardedAd = true;
            game.Do("wait 31");
            Assert.Equal("000000", Ads(6));
        }
    }

    [Fact]
    public void DialogsQueueBehindTheOpenOneAndShowLatestFirst()
    {
        using (Game game = Game.Played())
        {
            DialogManager dm = Game.GC.DialogManager;
            Assert.False(dm.isShowDialog(ID.EMPTY));
            dm.showDialog(ID.CrystalsShopDlg);
            dm.showDialog(ID.BoosterShop);
            dm.showDialog(ID.Shop);
            Assert.True(dm.isShowDialog(ID.EMPTY));
            Assert.True(dm.isShowDialog(ID.CrystalsShopDlg));
            Assert.False(dm.isShowDialog(ID.Shop));
            Assert.Equal("CrystalsShop", game.Do("wait 0.5", "screen").Value("dialog"));

            dm.closeDialog(dm.m_dialogsPortrait.Dialogs.Select(d => d.GetComponent<BaseDialog>()).First(d => d.getID() == ID.Shop));
            Assert.Equal("CrystalsShop", game.Do("wait 0.5", "screen").Value("dialog"));
            foreach (string next in new[] { "ShopWindow", "BoostersShopWindow", "none" })
            {
                dm.closeDialog();
                Assert.Equal(next, game.Do("wait 0.5", "screen").Value("dialog"));
            }
            Assert.False(dm.isShowDialog(ID.EMPTY));
        }
    }

    static Game Away(int seconds, bool loaded = true, int earningLevel = 0) => Game.Played(save =>
    {
        save.lastTimeSaved = DateTime.Now.AddSeconds(-seconds).ToBinary();
        save.CellRocket[0] = 3; // Comet, 40 damage: BaseDPS 20
        save.currLevel = 3;
        if (loaded)
            save.LauncherCell[0] = 0;
        save.boostersData.First(b => b.m_type == BT.Earning).m_currLevel = earningLevel;
    });

    [Fact]
    public void OfflineRewardNeedsAMinuteAndALoadedLauncherPaysAnEighthOfDpsCappedAtEightHours()
    {
        foreach (var (seconds, loaded, reward) in new[] { (30, true, 0.0), (3600, false, 0.0), (3600, true, 9000.0), (9 * 3600, true, 72000.0) })
            using (Game game = Away(seconds, loaded))
            {
                Assert.Equal(reward, Game.GC.offlineReward);
                Assert.Equal(reward > 0 ? "OfflineEarningsWindow" : "none", game.Screen().Value("dialog"));
            }

        using (Game game = Away(3600, true, 2))
        {
            double coins = Game.GC.Coins;
            string screen = game.Do("click btnOfflineTake", "screen");
            Assert.Equal(coins + 9000 * 1.02, Game.GC.Coins, 1e-6);
            Assert.Equal(0, Game.GC.offlineReward);
            Assert.Equal("none", screen.Value("dialog"));
        }
    }

    [Fact]
    public void SavedGameComesBackAfterRestartAndFirstLaunchHasTheDefaults()
    {
        using (Game game = new Game())
        {
            SaveGame d = new SaveGame();
            GameController gc = Game.GC;
            Assert.Equal((d.Coins, d.Crystals, d.currLevel, d.cellsUnlocked, d.launchersUnlocked, d.castleLevel),
                (gc.Coins, gc.Crystals, gc.Level, gc.cellsUnlocked, gc.launchersUnlocked, gc.GetCastleManager().buildingIndex));
            Assert.Equal((0, 200.0), (gc.GetCastle().currentPhase, gc.GetCastle().phase.HP));
            Assert.All(Enum.GetValues<BT>(), t => Assert.Equal(0, gc.GetBoosterManager().getBosterLevel(t)));
        }

        using (Game game = Game.Played(save => { save.castleLevel = 1; save.castleHP = 0; }))
        {
            GameController gc = Game.GC;
            for (int level = 1; level <= 4; level++)
                gc.Level = level;
            game.Do("click btnTakeRocket");
            gc.GetCastle().Hit(1000);
            gc.Coins = 123456;
            gc.Crystals = 17;
            gc.GetRocketManager().rocketData[2].priceLevel = 3;
            gc.cells[5].cell.PlaceRocket(2);
            gc.launchers[7].PlaceRocket(gc.cells[5].cell.rocketData);
            gc.cells[5].cell.LinkedLauncher = gc.launchers[7];
            gc.GetBoosterManager().increaseBoostLevel(BT.Laser);
            gc.GetBoosterManager().increaseBoostLevel(BT.Earning);
            string before = game.Screen();

            game.Restart();
            gc = Game.GC;
            string after = game.Screen();
            Assert.Equal((123456.0, 17, 4, 13, 8), (gc.Coins, gc.Crystals, gc.Level, gc.cellsUnlocked, gc.launchersUnlocked));
            Assert.Equal(3, gc.GetRocketManager().rocketData[2].priceLevel);
            Assert.Equal("Skyrocket (in Launcher7)", after.Value("Cell5"));
            Assert.Equal("Skyrocket", after.Value("Launcher7"));
            foreach (string name in new[] { "Cell0", "Cell1", "Cell12" })
                Assert.Equal(before.Value(name), after.Value(name));
            BoosterManager b = gc.GetBoosterManager();
            Assert.Equal((1, 0, 1), (b.getBosterLevel(BT.Laser), b.getBosterLevel(BT.Rocket), b.getBosterLevel(BT.Earning)));
            Assert.Equal((1, 1, 1400.0), (gc.GetCastleManager().buildingIndex, gc.GetCastle().currentPhase, gc.GetCastle().phase.HP));
            Assert.Equal("Level1, phase 2 of 3", after.Value("castle"));
        }
    }
}
