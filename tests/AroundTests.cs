/*
 * Drives whole play sessions through the Game harness and checks the text it returns: Do runs
 * scripted inputs such as clicks, drags, taps, waits and keys, and returns the output, including a
 * "screen" dump when asked. Value reads one labelled entry from a dump, Count counts a substring,
 * and Restart reloads from the save. Game.Played builds a save through an optional editor
 * callback, while a bare new Game starts with no editor. Some tests also set game state directly
 * through Game.GC, AdManager.inst or the static Screen fields between steps, and read the result
 * on the next dump.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boosts for ads, the tutorial, ads, sound, analytics, the HUD, the camera, the back key.</summary>
public class AroundTests
{
    /// <summary>
    /// The editor sets LauncherCell[0] to 0 and then applies the caller's change to the same save,
    /// so a test's change runs last and can override that setting.
    /// </summary>
    static Game Loaded(System.Action<SaveGame> change = null)
    {
        return Game.Played(save =>
        {
            save.LauncherCell[0] = 0;
            change?.Invoke(save);
        });
    }

    [Fact]
    public void BoostsForAVideoRunOnATimerAndComeBackFromASave()
    {
        using (Game game = Loaded())
        {
            string screen = game.Do("click btnDamageBoost", "screen");
            // Right after the click the damage-boost timer already reads 01:59, and the boost
            // doubles this save's base DPS of 2.5 to 5.
            Assert.Equal("01:59", screen.Value("DamageBoostTimer"));
            Assert.Equal("Damage x2", screen.Value("BoostLabel"));
            Assert.Equal(2.5 * 2, Game.GC.DPS, 6);
            screen = game.Do("wait 10", "screen");
            Assert.Equal("01:49", screen.Value("DamageBoostTimer"));

            // The timer goes from 01:49 to 01:48 across the restart instead of resetting, so its
            // remaining time comes back from the save.
            game.Restart();
            screen = game.Screen();
            Assert.Equal("01:48", screen.Value("DamageBoostTimer"));
            screen = game.Do("click btnLaunchBoost", "screen");
            Assert.Equal("01:59", screen.Value("LaunchBoostTimer"));
            // With both boosts running, DPS is 2.5 × 4 = 10.
            Assert.Equal(2.5 * 4, Game.GC.DPS, 6);

            // 110 s is more than the 01:48 left on the damage boost but less than the launch
            // boost's 01:59, so only the damage boost has ended, and DPS falls to 2.5 × 2 with the
            // launch boost alone.
            screen = game.Do("wait 110", "screen");
            Assert.Null(screen.Value("DamageBoostTimer"));
            Assert.Null(screen.Value("BoostLabel"));
            Assert.Equal("x2 damage for a video", screen.Value("DamageBoostCaption"));
            Assert.Equal(2.5 * 2, Game.GC.DPS, 6);
            // The last 10 s run out the launch boost (01:59 − 110 s leaves about 9 s), and DPS
            // returns to the base 2.5.
            Assert.Null(game.Do("wait 10", "screen").Value("LaunchBoostTimer"));
            Assert.Equal(2.5, Game.GC.DPS, 6);

            // A second video in one session: its reward, and no error from earlier handlers.
            Assert.Equal("01:59", game.Do("click btnDamageBoost", "screen").Value("DamageBoostTimer"));
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void TheLaunchBoostButtonSlidesInAndOutOnItsOwnTimer()
    {
        using (Game game = Game.Played())
        {
            // Only the anchored x position is checked: −250 while the button is listed unlocked,
            // and 0 while it is listed locked.
            RectTransform button = (RectTransform)UIController.inst.transform.Find("PortraitLayout/HUD/btnLaunchBoost");
            Assert.Contains("  btnLaunchBoost\n", game.Screen());
            Assert.Equal(-250, button.anchoredPosition.x, 3);
            // Nothing is clicked, so the change at 30 s and the return 60 s later come from the
            // button's own timer.
            Assert.Contains("  btnLaunchBoost (locked)\n", game.Do("wait 30", "screen"));
            Assert.Equal(0, button.anchoredPosition.x, 3);
            Assert.Contains("  btnLaunchBoost\n", game.Do("wait 60", "screen"));
            Assert.Equal(-250, button.anchoredPosition.x, 3);
        }
    }

    [Fact]
    public void TheTutorialLeadsFromBuyingToTheLaserWithItsFingerAndLocks()
    {
        using (Game game = new Game())
        {
            // A fresh Game has no save editor, so the tutorial starts. Each step locks every
            // button except the one it wants next.
            string screen = game.Do("click btnBuyRocket", "screen");
            Assert.Equal("Firecracker", screen.Value("Cell1"));
            Assert.Contains("  btnBuyRocket (locked)\n", screen);
            Assert.Contains("  btnUpgrade (locked)\n", screen);

            // After the first rocket is moved and taken, the shop is also locked until the rocket
            // is dragged onto Launcher0, which frees the buy and upgrade buttons and removes the
            // finger.
            screen = game.Do("drag Cell1 Cell0", "click btnTakeRocket", "screen");
            Assert.Contains("  btnShop (locked)\n", screen);
            screen = game.Do("drag Cell0 Launcher0", "screen");
            Assert.Contains("  btnUpgrade\n", screen);
            Assert.Contains("  btnBuyRocket\n", screen);
            Assert.Null(screen.Value("finger"));

            // Two more buys, two drags and a tap end with a Skyrocket in Cell0, and the finger
            // then points at btnUpgrade while buying is locked again.
            screen = game.Do("click btnBuyRocket", "click btnBuyRocket", "drag Cell2 Cell1", "tap Cell0", "drag Cell1 Cell0", "click btnTakeRocket", "screen");
            Assert.Equal("Skyrocket", screen.Value("Cell0"));
            Assert.Equal("at btnUpgrade", screen.Value("finger"));
            Assert.Contains("  btnBuyRocket (locked)\n", screen);

            screen = game.Do("click btnUpgrade", "screen");
            Assert.Equal("at btnBuyBooster", screen.Value("finger"));
            // The two booster clicks carry arguments 2 and 1. Afterwards no dialog is open and the
            // finger has moved to the laser.
            string output = game.Do("click btnBuyBooster 2", "click btnBuyBooster 1", "screen");
            Assert.Equal("none", output.Value("dialog"));
            Assert.Equal("at btnLaser", output.Value("finger"));
            Assert.Equal("Tap the laser!", output.Value("LaserTutorialLabel"));
            Assert.Contains("  btnUpgrade (locked)\n", output);
            // The banner stays hidden until the tutorial ends.
            Assert.DoesNotContain("banner shown", output);

            // The first laser tap ends the tutorial: the banner is shown, the finger and the laser
            // label are gone, and upgrading is unlocked.
            output = game.Do("click btnLaser", "screen");
            Assert.Contains("[AdinCube] banner shown", output);
            Assert.Null(output.Value("finger"));
            Assert.Null(output.Value("LaserTutorialLabel"));
            Assert.Contains("  btnUpgrade\n", output);
            Assert.True(Tutorial.Instance.isEnd());
        }
    }

    [Fact]
    public void AdsShowOnlyWhenTheGateAndThePlayerAllow()
    {
        // A game that has not been played shows no banner, even after 2 s.
        using (Game game = new Game())
            Assert.DoesNotContain("banner shown", game.Do("wait 2"));
        using (Game game = Game.Played())
        {
            Assert.Contains("[AdinCube] banner shown", game.Output);
            // One shop open and close; the steps are kept in one string and split on '|' so they
            // can be repeated and joined with waits.
            string close = "click btnShop|click btnShopClose";
            // After 31 s, two shop closes give no interstitial, and the third close in the next
            // call gives exactly one, with the banner hidden.
            string output = game.Do(("wait 31|" + close + "|" + close).Split('|'));
            Assert.Equal(0, output.Count("interstitial shown"));
            output = game.Do(close.Split('|'));
            Assert.Equal(1, output.Count("interstitial shown"));
            Assert.Contains("[AdinCube] banner hidden", output);
            // Three closes straight after that interstitial give none; after another 31 s a single
            // close gives one, and the banner is shown again.
            output = game.Do((close + "|" + close + "|" + close).Split('|'));
            Assert.Equal(0, output.Count("interstitial shown"));
            output = game.Do(("wait 31|" + close).Split('|'));
            Assert.Equal(1, output.Count("interstitial shown"));
            Assert.Contains("[AdinCube] banner shown", output);

            // forceDisableNonRewardedAd stops interstitials within the running session.
            AdManager.inst.forceDisableNonRewardedAd = true;
            Assert.DoesNotContain("interstitial shown", game.Do(("wait 31|" + close + "|" + close + "|" + close).Split('|')));
            AdManager.inst.DisableNonRewardedAd = true;
            game.Restart();
            // Output is cut at the last activate_app line so that only the restarted session is
            // checked for a banner.
            Assert.DoesNotContain("banner shown", game.Output.Substring(game.Output.LastIndexOf("[Facebook] activate_app")));
            output = game.Do("wait 40", "click btnShop", "click btnShopClose", "click btnShop", "click btnShopClose", "click btnShop", "click btnShopClose");
            Assert.DoesNotContain("banner shown", output);
            Assert.DoesNotContain("interstitial shown", output);
        }
    }

    [Fact]
    public void MuteStopsTheSoundsAndIsSaved()
    {
        using (Game game = Game.Played())
        {
            Assert.Contains("[Audio] Merge", game.Do("click btnBuyRocket"));
            // Ten laser clicks are needed before the BigExplosion sound appears in the output.
            Assert.Contains("[Audio] BigExplosion", game.Do("click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser"));
            Assert.Contains("[Audio] Release", game.Do("drag Cell1 Cell4"));
            // After btnMute, buying, dragging and firing log no sound at all.
            string output = game.Do("click btnMute", "click btnBuyRocket", "drag Cell4 Cell5", "click btnLaser");
            Assert.DoesNotContain("[Audio]", output);
            // The saved JSON holds the settings as a JSON string under MySettings, so the string
            // is read and then parsed again into a SaveGame to check muted.
            Assert.True(JsonUtility.FromJson<SaveGame>(System.Text.Json.Nodes.JsonNode.Parse(game.SavedJson())["MySettings"].GetValue<string>()).muted);
            game.Restart();
            // The muted state survives the restart, and the next btnMute click unmutes and logs a
            // sound again.
            Assert.DoesNotContain("[Audio]", game.Do("click btnBuyRocket"));
            Assert.Contains("[Audio] 10", game.Do("click btnMute"));
        }
    }

    [Fact]
    public void AnalyticsServicesHearOfLevelsPhasesAndAds()
    {
        using (Game game = Game.Played())
        {
            // The inputs buy and place a rocket, fire the laser ten times, and watch a boost
            // video, so that a rocket, a castle phase and a rewarded ad are all reported.
            string output = game.Do("click btnBuyRocket", "drag Cell1 Cell0", "click btnTakeRocket",
                "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser", "click btnLaser",
                "click btnDamageBoost", "wait 1");
            // Each of the four services must receive the same four events; Facebook is checked for
            // other event names.
            foreach (string service in new[] { "GameAnalytics", "UnityAnalytics", "Firebase", "Flurry" })
            {
                Assert.Contains("[" + service + "] rocket_1", output);
                Assert.Contains("[" + service + "] castle_0_phase_1", output);
                Assert.Contains("[" + service + "] dps_boost_for_ad_pressed", output);
                Assert.Contains("[" + service + "] dps_boost_for_ad_success", output);
            }
            Assert.Contains("[Facebook] unlocked_unit", output);
            Assert.Contains("[Facebook] rewarded_shown", output);
        }
    }

    [Fact]
    public void TheHudFollowsTheGame()
    {
        using (Game game = Game.Played(save => { save.Coins = 150; save.currLevel = 5; }))
        {
            Text price = UIController.inst.transform.Find("PortraitLayout/HUD/Footer/btnBuyRocket/RocketPrice").GetComponent<Text>();
            string screen = game.Screen();
            Assert.Equal("Coins: 150", screen.Value("CoinsBarLabel"));
            // The label shows the saved level plus one: currLevel 5 is shown as 6, and level 6
            // later as 7.
            Assert.Equal("6", screen.Value("LevelLabel"));
            Assert.Null(screen.Value("AdRocketBadgeLabel"));
            Assert.Equal(Color.white, price.color);

            screen = game.Do("click btnBuyRocket", "click btnLaser", "screen");
            Assert.Equal("Coins: 70", screen.Value("CoinsBarLabel"));
            Assert.Equal("110", screen.Value("RocketPrice"));
            // The price turns to the alert colour once 70 coins are below the shown price of 110;
            // it was white at 150 coins.
            Assert.Equal(UIController.inst.alertColor, price.color);
            // One laser click takes 20 of the castle's 1200 HP.
            Assert.Equal("HP: 1180 / 1200", screen.Value("HpBarLabel"));

            screen = game.Do("drag Cell0 Launcher0", "screen");
            Assert.Equal("DPS: 3", screen.Value("DpsBarLabel"));
            // Changing Game.GC directly does not refresh the HUD by itself; the new crystal count
            // appears after the next wait, and the new level after the next click.
            Game.GC.Crystals -= 3;
            Assert.Equal("Crystals: 3", game.Do("wait 1", "screen").Value("CrystalsBarLabel"));
            Game.GC.Level = 6;
            screen = game.Do("click btnTakeRocket", "screen");
            Assert.Equal("7", screen.Value("LevelLabel"));
            Assert.Equal("Free rocket!", screen.Value("AdRocketBadgeLabel"));
        }
    }

    [Fact]
    public void TheCameraRidesItsDollyAndFollowsEachCastle()
    {
        using (Game game = Game.Played(save => { save.castlePhase = 2; save.castleHP = 10; }))
        {
            CinemachineBrain brain = Camera.main.GetComponent<CinemachineBrain>();
            // The active virtual camera at start looks at the current castle's cameraTarget.
            CinemachineVirtualCamera first = brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>();
            Assert.Equal(Game.GC.GetCastle().cameraTarget, first.LookAt);
            Vector3 start = Camera.main.transform.position;
            Vector3 press = Camera.main.WorldToScreenPoint(new Vector3(0, 40, 110));
            // Dragging up by 480 pixels from a point near the castle moves the dolly to path
            // position 1 and lifts the camera by more than 5 units after one Host.Step.
            Host.MouseDown(press);
            Host.MouseMove(press - new Vector3(0, 480, 0));
            Host.Step();
            Assert.Equal(1, first.GetComponent<CinemachineTrackedDolly>().m_PathPosition, 3);
            Assert.True(Camera.main.transform.position.y > start.y + 5);
            // Releasing the mouse and stepping once puts the camera back at its exact start
            // position.
            Host.MouseUp();
            Host.Step();
            Assert.Equal(start, Camera.main.transform.position);

            // With castleHP 10, one laser click ends the phase. Closing the result and waiting 8 s
            // brings the next castle, which gets a new virtual camera looking at its own target.
            Assert.Equal("Level1, phase 1 of 3", game.Do("click btnLaser", "click btnResultClose", "wait 8", "screen").Value("castle"));
            CinemachineVirtualCamera next = brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>();
            Assert.NotSame(first, next);
            Assert.Equal(Game.GC.GetCastle().cameraTarget, next.LookAt);
            Assert.Equal(3, next.transform.parent.childCount); // the first, one copy for the first castle, one for the next
        }
        // The safe area is a static setting, so the finally block restores it for later tests. At
        // 1080 × 1920, x 54 gives 54 / 1080 = 0.05 and height 1800 gives 1800 / 1920 = 0.9375 in
        // the camera rect.
        Screen.notchedSafeArea = new Rect(54, 0, 1026, 1800);
        try
        {
            using (Game game = new Game())
                Assert.Equal(new Rect(0.05f, 0, 1, 0.9375f), Camera.main.rect);
            using (Game game = Game.Played())
            {
                game.Do("wait 1.5");
                // Once a played game has run for 1.5 s, the rect also leaves 50 pixels at the
                // bottom, for a height of 1750 / 1920.
                Assert.Equal(new Rect(0.05f, 50 / 1920f, 1, 1750 / 1920f), Camera.main.rect);
            }
        }
        finally
        {
            Screen.notchedSafeArea = null;
        }
        // A taller 2400-pixel screen starts the camera at dolly 0 with a field of view of 75; the
        // height is restored to 1920 afterwards.
        Screen.height = 2400;
        try
        {
            using (Game game = new Game())
                Assert.Equal("dolly 0.00, field of view 75", game.Screen().Value("camera"));
        }
        finally
        {
            Screen.height = 1920;
        }
    }

    [Fact]
    public void EscapeQuitsWhileInPlay()
    {
        using (Game game = Game.Played())
        {
            // Placing a rocket and waiting 10 s changes coins and castle HP before Escape is
            // pressed.
            game.Do("drag Cell0 Launcher0", "wait 10", "key Escape");
            Assert.True(Host.QuitRequested);
            double coins = Game.GC.Coins, hp = Game.GC.GetCastle().phase.HP;
            Host.End(); // the app is gone: only what Escape saved comes back
            game.Restart();
            // The values read just before Host.End must equal the reloaded save, so Escape saved
            // the state at that moment, including the rocket in Launcher0.
            Assert.Equal((coins, hp), (Game.GC.loadedData.Coins, Game.GC.loadedData.castleHP));
            Assert.Equal("Firecracker (in Launcher0)", game.Screen().Value("Cell0"));
        }
    }
}
