using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Example;
using ObviNo.Geometry;
using ObviNo.Minesweeper;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuJobTests
    {
        static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        static bool On(string name) => GameObject.Find(name).GetComponent<Toggle>().isOn;

        /// <summary>
        /// Fails the test if the handler reports an exception.
        /// </summary>
        static void Click(string target, string method, string arg = null) => Assert.Null(GameScene.Click(target, method, arg));

        /// <summary>Starts a game with a tap in the centre, then resets it and confirms the popup.</summary>
        static void Forfeit()
        {
            GameScene.Tap(GameScene.ScreenCenter);
            Click("UI", "Reset");
            Click("Popup", "Result", "true");
        }

        static int Games(GameScene s)
        {
            s.Control.RetriveStats(s.MineGlobe.TileShape, s.MineGlobe.Size, s.MineGlobe.Density, out int games, out _, out _, out _, out _);
            return games;
        }

        [Fact]
        public void NewGameAsksThenUsesALifeOrOffersAnAdvertRevive()
        {
            GameScene s = Game.New();
            GameScene.Tap(GameScene.ScreenCenter);
            Mesh before = s.Globe.GetComponent<MeshFilter>().mesh;
            Click("UI", "Reset");
            Assert.Equal("Are you sure you want to forfeit the current game?", Text("Question"));
            Assert.NotNull(GameObject.Find("Hide Toggle"));
            Click("Popup", "Result", "true");
            Assert.Equal(1, Games(s));
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            Assert.NotSame(before, s.Globe.GetComponent<MeshFilter>().mesh);
            // Starting with three lives, the forfeit leaves two and clears the third defuser.
            Assert.Equal(2u, s.Control.Lives);
            Assert.False(On("Defuser 3"));

            Forfeit();
            Forfeit();
            Assert.Equal(0u, s.Control.Lives);
            // Only a skipped advert refuses the revive: a failed advert, or one never made ready,
            // still revives.
            foreach (ShowResult? advert in new ShowResult?[] { ShowResult.Skipped, null, ShowResult.Finished, ShowResult.Failed })
            {
                // Ends the grace from the last revive, so this forfeit needs a life again.
                GameScene.Set(s.Control, "m_GracePeriod", DateTime.MinValue);
                Forfeit();
                Assert.True(s.Adverts.activeSelf);
                if (advert != null)
                    AdvertStandIn.MakeReady("rewardedVideo", advert.Value);
                Click("Adverts", "WatchAdvert");
                bool revived = advert != ShowResult.Skipped;
                Assert.Equal(revived ? MineGlobe.GlobeState.fresh : MineGlobe.GlobeState.active, s.MineGlobe.State);
                Assert.Equal(revived, s.Control.IsInGrace());
                // A revive restores no life.
                Assert.Equal(0u, s.Control.Lives);
            }

            // In the grace period after a revive, a new game uses no life and shows no advert.
            Forfeit();
            Assert.False(s.Adverts.activeSelf);
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
        }

        [Fact]
        public void UsedLivesComeBackAfterTheDelayUpToThree()
        {
            GameScene s = Game.New();
            // Each 700 ms sleep below must bring back exactly one life, and lives stop at three.
            GameScene.Set(s.Control, "lifeRefreshDelay", 0.01);
            Forfeit();
            Forfeit();
            GameScene.Frame();
            Assert.Equal(1u, s.Control.Lives);
            Assert.Equal("01", Text("Life Time"));
            Assert.False(On("Defuser 2"));
            foreach (uint lives in new uint[] { 2, 3, 3 })
            {
                Thread.Sleep(700);
                GameScene.Frame();
                Assert.Equal(lives, s.Control.Lives);
            }
            Assert.True(On("Defuser 3"));
        }

        [Fact]
        public void SettingsShowChoicesAndStatsAndBuildTheChosenGlobe()
        {
            GameScene s = Game.New();
            Forfeit();
            Click("UI", "EnableSettingMenu", "true");
            // An out-of-range option comes back as the exception text instead of throwing.
            Assert.Equal("IndexOutOfRangeException: Option list only has 3 Options", GameScene.Click("Density", "SetSelected", "9"));
            string[] lines = s.Describe().Split('\n');
            Assert.Contains("Shape: triangle square [hexagon]", lines);
            Assert.Contains("Size: small [medium] large huge collosal", lines);
            Assert.Contains("Density: low [medium] high", lines);
            // The forfeit above counts for hexagon medium medium; the triangle settings have none.
            Assert.Equal("1", Text("Games"));
            Click("Shape", "SetSelected", "0");
            Assert.Equal("0", Text("Games"));
            Click("UI", "EnableSettingMenu", "false");
            Assert.False(s.Settings.activeSelf);
            Assert.Equal(TileGrid.Shape.triangle, s.MineGlobe.TileShape);
            Assert.Equal(320, s.MineGlobe.GetStates().Length);

            // With a game in play, only the popup's confirmation builds the new globe.
            GameScene.Tap(GameScene.ScreenCenter);
            Click("UI", "EnableSettingMenu", "true");
            Click("Shape", "SetSelected", "1");
            Click("UI", "EnableSettingMenu", "false");
            Assert.Equal("Forfeit current game and reset with new settings?", Text("Question"));
            Assert.Equal(TileGrid.Shape.triangle, s.MineGlobe.TileShape);
            Click("Popup", "Result", "true");
            Assert.Equal(294, s.MineGlobe.GetStates().Length);
            // the forfeited game counts for the settings it was played with
            Assert.Equal(0, Games(s));
            s.Control.RetriveStats(TileGrid.Shape.triangle, s.MineGlobe.Size, s.MineGlobe.Density, out int triangleGames, out _, out _, out _, out _);
            Assert.Equal(1, triangleGames);

            // Rows are triangle, square and hexagon; columns are the five sizes. Triangle sizes
            // grow fourfold (80, 320, 1280), square sizes are six n-by-n faces (6 × 7 × 7 = 294),
            // and each hexagon count is ten times a power of 3 plus 2 (10 × 27 + 2 = 272).
            int[,] tiles = { { 80, 320, 1280, 5120, 20480 }, { 150, 294, 600, 2400, 7776 }, { 92, 272, 812, 2432, 7292 } };
            for (int shape = 0; shape < 3; shape++)
                for (int size = 0; size < 5; size++)
                {
                    Click("UI", "EnableSettingMenu", "true");
                    Click("Shape", "SetSelected", shape.ToString());
                    Click("Size", "SetSelected", size.ToString());
                    Click("UI", "EnableSettingMenu", "false");
                    Assert.Equal(tiles[shape, size], s.MineGlobe.GetStates().Length);
                }
        }

        [Fact]
        public void StatisticsShowAskBeforeResetAndSurviveARestart()
        {
            GameScene s = Game.New();
            GameScene.Tap(GameScene.ScreenCenter);
            // Opening a mine loses the first game, so Reset below needs no confirmation.
            s.MineGlobe.Reveal(s.MineGlobe.GetMines()[0]);
            Click("UI", "Reset");
            GameScene.Tap(GameScene.ScreenCenter);
            // The 2.1 s wait gives the best time of 2 shown below.
            GameScene.Wait(2.1f);
            int[] mines = s.MineGlobe.GetMines();
            for (int i = 0; i < s.MineGlobe.GetStates().Length; i++)
                if (!mines.Contains(i) && s.MineGlobe.GetTileState(i) == MineTile.State.covered)
                    s.MineGlobe.Reveal(i);
            Assert.Equal(MineGlobe.GlobeState.victory, s.MineGlobe.State);
            Click("UI", "EnableSettingMenu", "true");
            string[] names = { "Games", "Wins", "Win Rate", "Best Time", "Streak", "Best Streak" };
            // One loss and one win: 1 of 2 is 50.00%, and the win starts a streak of 1.
            Assert.Equal(new[] { "2", "1", "50.00%", "2", "1", "1" }, names.Select(Text));
            Click("UI", "ResetStatsRequest");
            Assert.Equal("Reset statistics for current game settings?", Text("Question"));
            Click("Popup", "Result", "false");
            Assert.Equal("2", Text("Games"));
            Click("UI", "ResetStatsRequest");
            Click("Popup", "Result", "true");
            Assert.Equal(new[] { "0", "0", "-", "-", "0", "0" }, names.Select(Text));

            string data = Game.NewDataFolder();
            // The second run sees the first run's forfeit, so statistics are read back from disk.
            Game.RunExample(data, "tap 540 960\nclick UI Reset\nclick Popup Result true\n");
            string output = Game.RunExample(data, "click UI EnableSettingMenu true\n");
            Assert.Contains("Games 1 | Wins 0 | Win Rate 0.00% | Best Time - | Streak 0 | Best Streak 0", output);
        }

        [Fact]
        public void OptionsAreSavedShownAgainAndApplied()
        {
            GameScene s = Game.New();
            s.MineGlobe.TileShape = TileGrid.Shape.square;
            s.MineGlobe.CreateNewMineGlobe();
            GameScene.Tap(GameScene.ScreenCenter);
            MineTile.State[] states = s.MineGlobe.GetStates();

            string[] handlers = { "DoubleTapMode", "TwoFingerMode", "GameLossWarning", "HapticFeedback", "BatterySaverMode", "SpherizedCube" };
            string[] fields = { "doubleTapMode", "twoFingerMode", "gameLossWarning", "hapticFeedback", "batterySaver", "spherizedCube" };
            string[] toggles = { "Double Tap", "Two Finger", "Loss Warning", "Haptic Feedback", "Battery Saver", "Spherized Cube" };
            // Handlers, fields and toggles run in parallel; the two passes set each option both
            // ways.
            bool[] changed = { true, true, false, false, true, true };
            foreach (bool flip in new[] { true, false })
            {
                bool[] want = changed.Select(c => c == flip).ToArray();
                for (int i = 0; i < 6; i++)
                    Click("UI", handlers[i], want[i].ToString());
                string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "GamePref.dat"));
                for (int i = 0; i < 6; i++)
                    Assert.Contains("\"" + fields[i] + "\":" + (want[i] ? "true" : "false"), saved);
                Click("UI", "EnableOptionsMenu", "true");
                Assert.Equal(want, toggles.Select(On));
                Click("UI", "EnableOptionsMenu", "false");
                // The battery saver runs at half of 1080x1920.
                Assert.Equal(flip ? "540x960" : "1080x1920", Screen.width + "x" + Screen.height);
                // The spherized cube puts every vertex at radius 1.
                Assert.Equal(flip, s.Globe.GetComponent<MeshFilter>().mesh.vertices.All(v => Math.Abs(v.magnitude - 1f) < 1e-3f));
                // Changing options leaves the game in play untouched.
                Assert.Equal(states, s.MineGlobe.GetStates());
                Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);
            }
            Click("UI", "EnableOptionsMenu", "true");
            Click("UI", "DoubleTapMode", "true");
            Assert.Contains("| Double Tap on |", s.Describe());
            Assert.True(s.Control.DoubleTapMode);

            // Rebuilding a lost cube for the other shape records no second loss.
            s.MineGlobe.Reveal(s.MineGlobe.GetMines()[0]);
            // Rebuilding the lost cube for the other shape keeps it exploded.
            Click("UI", "SpherizedCube", "true");
            Assert.Equal(MineGlobe.GlobeState.exploded, s.MineGlobe.State);
            Assert.Equal(1, Games(s));
        }

        /// <summary>
        /// The globe and view lines plus the clock, to compare the state at quit with the state
        /// after restart.
        /// </summary>
        static string[] Lines(string state) => state.Split('\n').Where(l => l.StartsWith("globe") || l.StartsWith("view")).Append(Regex.Match(state, "Time \\d+").Value).ToArray();

        [Fact]
        public void QuittingSavesTheGameAndTheNextStartResumesIt()
        {
            string data = Game.NewDataFolder();
            string first = Game.RunExample(data, "tap 540 960\ndrag 0 1200\nhold 540 960\nhold 300 700\nwait 2\nquit\n");
            string[] last = Lines(first.Substring(first.LastIndexOf("> quit")));
            // Each part of the saved state must differ from a fresh start, or the comparison below
            // would prove nothing.
            Assert.DoesNotContain(" 0 flagged", last[0]);
            Assert.DoesNotContain("(0.00, 0.00, 0.00)", last[1]);
            Assert.NotEqual("Time 00000", last[2]);
            string second = Game.RunExample(data, "quit\n");
            Assert.Equal(last, Lines(second.Substring(0, second.IndexOf("> quit"))));
        }

        [Fact]
        public void PremiumOnlyWhenTheStoreReportsThePurchase()
        {
            GameScene s = Game.New();
            // Without a purchase reported by the store, buying changes nothing.
            Click("UI", "BuyPremium");
            Assert.False(s.Control.IsPremium());
            Assert.True(s.AdsButton.activeInHierarchy);

            // Three forfeits use the three lives; the fourth offers the advert.
            Forfeit();
            Forfeit();
            Forfeit();
            Forfeit();
            Assert.True(s.Adverts.activeSelf);
            StoreStandIn.Own("premium");
            Click("UI", "BuyPremium");
            Assert.True(s.Control.IsPremium());
            Assert.Equal(3u, s.Control.Lives);
            Assert.False(s.AdsButton.activeInHierarchy);
            Assert.False(s.Adverts.activeSelf);
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            // Ends the grace from the purchase, so this forfeit shows that a premium player loses
            // no life.
            GameScene.Set(s.Control, "m_GracePeriod", DateTime.MinValue);
            Forfeit();
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            Assert.Equal(3u, s.Control.Lives);

            string data = Game.NewDataFolder();
            Prefrences premium = new Prefrences(3, false, false, true, true, true, DateTime.Now.ToString(), false, true, false);
            File.WriteAllText(Path.Combine(data, "GamePref.dat"), JsonUtility.ToJson(premium));
            // These preferences on file still start with the ads button shown.
            Assert.Contains("lives 3, ads button shown", Game.RunExample(data, ""));
        }

        [Fact]
        public void BackButtonAsksBeforeQuittingAndQuitButtonQuitsAtOnce()
        {
            string data = Game.NewDataFolder();
            // The first Escape is answered no and the game goes on; the second is answered yes and
            // the game quits, so the tap never runs.
            string output = Game.RunExample(data, "key Escape\nclick Popup Result false\nkey Escape\nclick Popup Result true\ntap 540 960\n");
            Assert.Contains("texts: Time 00000 | Mines 0068 | Life Time - | Question Are you sure you want to quit the game?", output);
            Assert.Equal(2, Regex.Matches(output, "> key Escape").Count);
            Assert.DoesNotContain("> tap", output);
            Assert.EndsWith(", quit", output.TrimEnd());
            // Quitting writes both the preferences and the game.
            Assert.True(File.Exists(Path.Combine(data, "GamePref.dat")) && File.Exists(Path.Combine(data, "GameInfo.dat")));

            // QuitApplication quits with no question.
            output = Game.RunExample(Game.NewDataFolder(), "click UI QuitApplication\ntap 540 960\n");
            Assert.DoesNotContain("> tap", output);
            Assert.EndsWith(", quit", output.TrimEnd());
        }

        [Fact]
        public void HexWorldPlacesTheTilesOnTheSphere()
        {
            string output = Game.RunExample(null, "", "hexworld");
            Assert.Contains("Polyheadron: 32 tiles", output);
            MatchCollection tiles = Regex.Matches(output, @"Tile \d+: (\d) vertices, \d triangles, at \((\S+), (\S+), (\S+)\)");
            // 32 tiles: 12 with five vertices and 20 with six.
            Assert.Equal(12, tiles.Count(m => m.Groups[1].Value == "5"));
            Assert.Equal(20, tiles.Count(m => m.Groups[1].Value == "6"));
            foreach (Match m in tiles)
            {
                // Parsed with the invariant culture so the printed decimal point reads the same
                // anywhere.
                double[] p = Enumerable.Range(2, 3).Select(g => double.Parse(m.Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                // Every tile centre lies at radius 100, to one decimal place.
                Assert.Equal(100, Math.Sqrt(p.Sum(x => x * x)), 1);
            }
        }

        [Fact]
        public void GridtestingBuildsOneTriangleMesh()
        {
            // 5120 triangles × 3 = 15360 vertices, so no vertex is shared.
            Assert.Contains("Gridtesting: 15360 vertices, 5120 triangles", Game.RunExample(null, "", "gridtest"));
        }
    }
}
