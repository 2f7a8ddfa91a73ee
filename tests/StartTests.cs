/*
 * Checks the state of a brand-new game and that a played game comes back unchanged after Restart,
 * comparing named values from the screen dump.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchShowsTheStartingGameWithTheTutorialAtTheBuyButton()
    {
        using (Game game = new Game())
        {
            string screen = game.Screen();
            Assert.Equal("Coins: 10k", screen.Value("CoinsBarLabel"));
            Assert.Equal("Crystals: 6", screen.Value("CrystalsBarLabel"));
            Assert.Equal("1", screen.Value("LevelLabel"));
            Assert.Equal("Firecracker", screen.Value("Cell0"));
            Assert.Equal("empty", screen.Value("Cell9"));
            // There are ten cells, Cell0 to Cell9, and six launchers, Launcher0 to Launcher5; the
            // next index returns null.
            Assert.Null(screen.Value("Cell10"));
            Assert.Equal("empty", screen.Value("Launcher5"));
            Assert.Null(screen.Value("Launcher6"));
            Assert.Equal("Level0, phase 1 of 3", screen.Value("castle"));
            Assert.Equal("HP: 1200 / 1200", screen.Value("HpBarLabel"));
            Assert.Equal("at btnBuyRocket", screen.Value("finger"));
            // Locked controls show as two-space-indented lines ending in "(locked)", while the buy
            // button shows bare.
            foreach (string locked in new[] { "btnShop", "btnUpgrade", "btnCrystalsShop", "BoostPanel" })
                Assert.Contains("  " + locked + " (locked)\n", screen);
            Assert.Contains("  btnBuyRocket\n", screen);
        }
    }

    [Fact]
    public void ContinuedGameComesBackAsSaved()
    {
        using (Game game = new Game())
        {
            // Buys rockets, fills Cell0 and Launcher0, buys the first booster, starts the damage
            // boost and waits 3 seconds, so the saved state differs from a fresh one.
            game.Do("click btnBuyRocket", "drag Cell1 Cell0", "click btnTakeRocket", "drag Cell0 Launcher0",
                "click btnUpgrade", "click btnBuyBooster 1", "click btnBuyRocket", "click btnDamageBoost", "wait 3");
            string before = game.Screen();
            game.Restart();
            string after = game.Screen();
            foreach (string name in new[] { "CrystalsBarLabel", "LevelLabel", "RocketPrice", "LaserBoosterLabel", "Cell0", "Cell1", "Launcher0", "castle", "HpBarLabel" })
                Assert.Equal(before.Value(name), after.Value(name));
            Assert.Equal("Bottle Rocket (in Launcher0)", after.Value("Cell0"));
            // Only the "01:5" prefix is checked, so a few seconds of countdown around the restart
            // still pass.
            Assert.StartsWith("01:5", after.Value("DamageBoostTimer"));
            Assert.Equal("at btnLaser", after.Value("finger"));

            // Three more seconds after the restart must change the castle HP, which shows the
            // loaded game keeps running.
            string hp = after.Value("HpBarLabel");
            game.Do("wait 3");
            Assert.NotEqual(hp, game.Screen().Value("HpBarLabel"));
        }
    }
}
