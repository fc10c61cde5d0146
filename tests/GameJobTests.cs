using System;
using System.IO;
using System.Linq;
using Example;
using MoreMountains.NiceVibrations;
using ObviNo.Events;
using ObviNo.Generation;
using ObviNo.Geometry;
using ObviNo.Minesweeper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Play on the globe (reveal, flag, chord, lose, win, gestures), through the example's game scene.</summary>
    public class GameJobTests
    {
        const MineTile.State Covered = MineTile.State.covered, Revealed = MineTile.State.revealed;
        static readonly TileGrid G = HexGrid();
        static readonly Vector2 Centre = GameScene.ScreenCenter;

        static TileGrid HexGrid()
        {
            TileGrid g = CreateIcosTileGrid.NewGrid(3);
            // Sorted by id so that G.tiles[i] is the tile with id i; Near, Pick and the tests
            // index the list by id.
            g.tiles.Sort((a, b) => a.id.CompareTo(b.id));
            return g;
        }

        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        static int[] Near(int tile) { return G.tiles[tile].tiles.Select(t => t.id).ToArray(); }

        static int MinesNear(GameScene s, int tile) { return Near(tile).Count(n => s.MineGlobe.GetMines().Contains(n)); }

        /// <summary>The first facing tile in the given state that is (or is not) a mine and passes the test.</summary>
        static int Pick(GameScene s, MineTile.State state, bool mine, Func<int, bool> test = null)
        {
            // First throws when no tile qualifies, which fails the test rather than picking a
            // wrong tile.
            return Enumerable.Range(0, G.tiles.Count).First(i => Game.Facing(s, G, i) && s.MineGlobe.GetTileState(i) == state
                && s.MineGlobe.GetMines().Contains(i) == mine && (test == null || test(i)));
        }

        static (int games, int wins, int? time, int streak, int best) Stats(GameScene s)
        {
            s.Control.RetriveStats(TileGrid.Shape.hexagon, MineGlobe.GlobeSize.medium, MineGlobe.MineDensity.medium,
                out int games, out int wins, out int? time, out int streak, out int best);
            return (games, wins, time, streak, best);
        }

        /// <summary>
        /// Absolute dot product of two rotations: 1 for the same rotation, whatever the sign of q,
        /// and 0 for a half turn.
        /// </summary>
        static float Same(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w); }

        [Fact]
        public void StartShowsAFreshMediumHexagonGlobe()
        {
            string first = Game.RunExample(Game.NewDataFolder(), "");
            // 68 mines is a quarter of the 272 tiles.
            Assert.Contains("globe fresh (hexagon medium medium): 0 revealed, 0 flagged of 272 tiles, 68 mines", first);
            Assert.Contains("Time 00000", first);
            Assert.Contains("Mines 0068", first);
            Assert.Contains("Defuser 1 on | Defuser 2 on | Defuser 3 on", first);

            GameScene s = Game.New();
            Mesh mesh = s.Globe.GetComponent<MeshFilter>().mesh;
            Assert.NotNull(mesh);
            Assert.Same(mesh, s.Globe.GetComponent<MeshCollider>().sharedMesh);
        }

        [Fact]
        public void TapRevealsTheTileUnderIt()
        {
            GameScene s = Game.New();
            string saved = Path.Combine(Application.persistentDataPath, "GameInfo.dat");
            // A tap near the corner lands off the globe: nothing opens and no save is written.
            GameScene.Tap(new Vector2(5, 5));
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            Assert.All(s.MineGlobe.GetStates(), t => Assert.Equal(Covered, t));
            Assert.False(File.Exists(saved));

            GameScene.Tap(Centre);
            // With the globe unturned the camera looks from negative z, so the tile with the
            // lowest z lies under the centre.
            int tapped = G.tiles.OrderBy(t => t.vector.z).First().id;
            Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);
            Assert.Equal(Revealed, s.MineGlobe.GetTileState(tapped));
            // The first reveal keeps mines off the tapped tile and its neighbours.
            Assert.All(Near(tapped).Append(tapped), t => Assert.DoesNotContain(t, s.MineGlobe.GetMines()));
            Assert.True(s.MineGlobe.GetStates().Count(t => t == Revealed) > 1);
            Assert.True(File.Exists(saved));
            // Two seconds of game time must show at least one on the clock.
            GameScene.Wait(2f);
            Assert.True(int.Parse(Text("Time")) >= 1);

            // Every facing safe tile still covered opens when its own pixel is tapped.
            for (int c; (c = Enumerable.Range(0, G.tiles.Count).FirstOrDefault(i => Game.Facing(s, G, i)
                && s.MineGlobe.GetTileState(i) == Covered && !s.MineGlobe.GetMines().Contains(i), -1)) >= 0;)
            {
                // FirstOrDefault gives -1 once no facing safe tile is covered, which ends the
                // loop; a tap that failed to open c fails the assert before the next pass.
                GameScene.Tap(Game.TilePixel(s, G, c));
                Assert.Equal(Revealed, s.MineGlobe.GetTileState(c));
            }
            // Only facing tiles were opened, so safe tiles remain and the game is still on.
            Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);
        }

        [Fact]
        public void HoldFlagsAndUnflagsACoveredTile()
        {
            GameScene s = Game.New();
            // Before the first reveal a hold flags nothing and gives no haptic.
            s.Hold(Centre);
            Assert.Equal(0, s.MineGlobe.Flagged);
            Assert.Null(MMVibrationManager.LastHaptic);

            GameScene.Tap(Centre);
            Vector2 p = Game.TilePixel(s, G, Pick(s, Covered, true));
            s.Hold(p);
            Assert.Equal(1, s.MineGlobe.Flagged);
            Assert.Equal("0067", Text("Mines"));
            Assert.Equal(HapticTypes.MediumImpact, MMVibrationManager.LastHaptic);
            s.Hold(p);
            Assert.Equal(0, s.MineGlobe.Flagged);
            Assert.Equal("0068", Text("Mines"));

            // A hold on the revealed centre tile flags nothing.
            s.Hold(Centre);
            Assert.Equal(0, s.MineGlobe.Flagged);

            // With haptics off a hold still flags, but no haptic is recorded.
            s.Control.HapticFeedback = false;
            MMVibrationManager.LastHaptic = null;
            s.Hold(p);
            Assert.Equal(1, s.MineGlobe.Flagged);
            Assert.Null(MMVibrationManager.LastHaptic);
        }

        [Fact]
        public void DoubleTapOnAFullyFlaggedNumberOpensItsNeighbours()
        {
            GameScene s = Game.New();
            GameScene.Tap(Centre);
            int[] mines = s.MineGlobe.GetMines();
            // A revealed number with a covered safe neighbour, so a chord has something to open.
            int r = Pick(s, Revealed, false, i => MinesNear(s, i) > 0
                && Near(i).Any(n => !mines.Contains(n) && s.MineGlobe.GetTileState(n) == Covered));
            int[] bad = Near(r).Where(mines.Contains).ToArray();
            Vector2 p = Game.TilePixel(s, G, r);
            // One flag short of the number: a double tap must change nothing.
            foreach (int m in bad.Skip(1))
                s.MineGlobe.Flag(m);
            MineTile.State[] before = s.MineGlobe.GetStates();
            GameScene.Tap(p);
            GameScene.Tap(p);
            Assert.Equal(before, s.MineGlobe.GetStates());

            // Now the flags match the number and the chord opens the rest.
            s.MineGlobe.Flag(bad[0]);
            GameScene.Tap(p);
            GameScene.Tap(p);
            Assert.All(Near(r).Except(bad), n => Assert.Equal(Revealed, s.MineGlobe.GetTileState(n)));
            Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);

            // Wrong flags (and no right one): a chord that sets off two mines is one defeat.
            Func<int, int[]> safe = i => Near(i).Where(n => !mines.Contains(n) && s.MineGlobe.GetTileState(n) == Covered).ToArray();
            // At least as many covered safe neighbours as mines, so flagging them meets the number
            // while every mine stays unflagged.
            int w = Pick(s, Revealed, false, i => MinesNear(s, i) >= 2 && safe(i).Length >= MinesNear(s, i));
            foreach (int n in safe(w).Concat(Near(w).Where(n => s.MineGlobe.GetTileState(n) == MineTile.State.flagged)).ToArray())
                s.MineGlobe.Flag(n);
            GameScene.Tap(Game.TilePixel(s, G, w));
            GameScene.Tap(Game.TilePixel(s, G, w));
            Assert.Equal(MineGlobe.GlobeState.exploded, s.MineGlobe.State);
            // Two mines go off, yet only one game is counted.
            Assert.Equal(1, Stats(s).games);
        }

        [Fact]
        public void DoubleTapModeOpensOnlyOnTwoQuickTaps()
        {
            GameScene s = Game.New();
            // Click gives null when the handler ran; otherwise it gives the exception text.
            Assert.Null(GameScene.Click("UI", "DoubleTapMode", "true"));
            GameScene.Tap(Centre);
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            // Taps half a second apart count as two single taps, and neither opens anything.
            GameScene.Wait(0.5f);
            GameScene.Tap(Centre);
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
            Assert.All(s.MineGlobe.GetStates(), t => Assert.Equal(Covered, t));

            GameScene.Wait(0.5f);
            GameScene.Tap(Centre);
            GameScene.Tap(Centre);
            Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);
            Assert.True(s.MineGlobe.GetStates().Count(t => t == Revealed) > 1);
        }

        [Fact]
        public void TappingAMineExplodesTheGlobe()
        {
            GameScene s = Game.New();
            // Stats for 3 shapes, 5 sizes and 3 densities; index 1 is medium for both size and
            // density, so the hexagon medium game has a streak of 4 that the loss must clear.
            Statistics stats = new Statistics(3, 5, 3);
            stats.consecutive[(int)TileGrid.Shape.hexagon, 1, 1] = 4;
            GameScene.Set(s.Control, "m_Stats", stats);
            GameScene.Tap(Centre);
            int defeats = 0;
            EventManager.GameEvent count = () => defeats++;
            EventManager.OnDefeat += count;
            // EventManager is static, so the handler comes off in finally even when the tap
            // throws, and other tests see no count.
            try
            {
                GameScene.Tap(Game.TilePixel(s, G, Pick(s, Covered, true)));
            }
            finally
            {
                EventManager.OnDefeat -= count;
            }
            Assert.Equal(MineGlobe.GlobeState.exploded, s.MineGlobe.State);
            Assert.Equal(1, defeats);
            Assert.Equal(HapticTypes.Failure, MMVibrationManager.LastHaptic);
            Assert.Equal(1, Stats(s).games);
            Assert.Equal(0, Stats(s).streak);

            // After the delay each mine shows black in the mask; tile id maps to pixel (id % 256,
            // id / 256), so tile 300 is (44, 1).
            GameScene.Wait(6f);
            Texture2D mask = (Texture2D)s.Globe.GetComponent<MeshRenderer>().material.mainTexture;
            Assert.All(s.MineGlobe.GetMines(), id => Assert.Equal(new Color(0, 0, 0, 1), mask.GetPixel(id % 256, id / 256)));

            MineTile.State[] before = s.MineGlobe.GetStates();
            // An exploded globe ignores further taps.
            GameScene.Tap(Game.TilePixel(s, G, Pick(s, Covered, false)));
            Assert.Equal(before, s.MineGlobe.GetStates());
            Assert.Equal(MineGlobe.GlobeState.exploded, s.MineGlobe.State);
        }

        [Fact]
        public void RevealingTheLastSafeTileWins()
        {
            GameScene s = Game.New();
            GameScene.Tap(Centre);
            int[] mines = s.MineGlobe.GetMines();
            Func<int, bool> safe = i => !mines.Contains(i) && s.MineGlobe.GetTileState(i) == Covered;
            // The last tile: no safe neighbour without mines around it, so no flood opens it.
            int last = Enumerable.Range(0, G.tiles.Count).First(i => safe(i) && Near(i).All(n => mines.Contains(n) || MinesNear(s, n) > 0));
            // The list is fixed before any reveal changes the states read by safe.
            foreach (int i in Enumerable.Range(0, G.tiles.Count).Where(i => i != last && safe(i)).ToList())
                s.MineGlobe.Reveal(i);
            Assert.Equal(MineGlobe.GlobeState.active, s.MineGlobe.State);

            // Turns the last tile toward the camera, which looks along +z from negative z, so that
            // it faces and can be tapped.
            s.MineGlobe.transform.rotation = Quaternion.FromToRotation(G.tiles[last].vector, -Vector3.forward);
            int wins = 0;
            EventManager.GameEvent count = () => wins++;
            EventManager.OnVictory += count;
            try
            {
                GameScene.Tap(Game.TilePixel(s, G, last));
            }
            finally
            {
                EventManager.OnVictory -= count;
            }
            Assert.Equal(MineGlobe.GlobeState.victory, s.MineGlobe.State);
            Assert.Equal(1, wins);
            var st = Stats(s);
            // The only game so far is a win, so the streak and best streak are both 1.
            Assert.Equal((1, 1, 1, 1), (st.games, st.wins, st.streak, st.best));
            Assert.True(st.time.HasValue);
            Assert.True(s.Victory.activeSelf);
            Assert.Equal(st.time.ToString(), Text("Victory Time"));
            Assert.All(s.Fireworks, f => Assert.True(f.isPlaying));

            GameScene.Frame();
            Assert.Null(GameScene.Click("UI", "Reset", null));
            Assert.False(s.Victory.activeSelf);
            Assert.Equal(MineGlobe.GlobeState.fresh, s.MineGlobe.State);
        }

        [Fact]
        public void GesturesTurnSpinAndZoom()
        {
            GameScene s = Game.New();
            Transform globe = s.MineGlobe.transform, cam = s.CameraObject.transform;
            // The globe's side that faces the camera.
            Vector3 front = new Vector3(0f, 0f, -1f);
            GameScene.Drag(new Vector2(200f, 0f));
            Assert.True((globe.rotation * front).x > 0.1f);

            // In two-finger mode a one-finger drag leaves the rotation alone and only Drag2 turns
            // the globe.
            s.Control.TwoFingerMode = true;
            Quaternion r = globe.rotation;
            GameScene.Drag(new Vector2(0f, 200f));
            Assert.True(Same(r, globe.rotation) > 0.9999f);
            GameScene.Drag2(new Vector2(0f, 200f));
            Assert.True(Same(r, globe.rotation) < 0.999f);

            r = globe.rotation;
            // A twist turns about the view axis: forward stays put and up turns 30 degrees, so
            // their dot product is cos 30° ≈ 0.866, checked to two places.
            GameScene.Twist(30f);
            Assert.True(((globe.rotation * Quaternion.Inverse(r)) * Vector3.forward - Vector3.forward).magnitude < 1e-3f);
            Assert.Equal(Math.Cos(Math.PI / 6), Vector3.Dot(globe.rotation * Quaternion.Inverse(r) * Vector3.up, Vector3.up), 2);

            // A factor above 1 moves the camera out and one below 1 brings it in.
            GameScene.Pinch(1.5f);
            Assert.True(cam.position.z < -300f);
            float z = cam.position.z;
            GameScene.Pinch(0.7f);
            Assert.True(cam.position.z > z);
            // Twenty pinches reach the far limit, after which a pinch leaves the camera where it
            // is; the near limit below still keeps the camera beyond the globe's scale.
            for (int i = 0; i < 20; i++)
                GameScene.Pinch(3f);
            z = cam.position.z;
            GameScene.Pinch(3f);
            Assert.Equal(z, cam.position.z);
            for (int i = 0; i < 20; i++)
                GameScene.Pinch(0.3f);
            z = cam.position.z;
            GameScene.Pinch(0.3f);
            Assert.Equal(z, cam.position.z);
            Assert.True(-z > s.MineGlobe.Scale);

            // On a cube, turning an edge or corner toward the camera pushes the camera back out.
            s.Control.TwoFingerMode = false;
            s.MineGlobe.TileShape = TileGrid.Shape.square;
            s.MineGlobe.CreateNewMineGlobe();
            globe.rotation = Quaternion.identity;
            for (int i = 0; i < 20; i++)
                GameScene.Pinch(0.3f);
            float most = 0f;
            // Drags until an edge or corner at least 1.3 times the scale has come toward the
            // camera; the camera must stay outside the cube after every drag.
            for (int i = 0; i < 60 && most < 1.3f * s.MineGlobe.Scale; i++)
            {
                GameScene.Drag(new Vector2(400f, 300f));
                float radius = s.MineGlobe.GetRadius(cam.position);
                most = Math.Max(most, radius);
                Assert.True(-cam.position.z > radius, "camera inside the cube after drag " + i);
            }
            Assert.True(most >= 1.3f * s.MineGlobe.Scale);
        }
    }
}
