/*
 * Tests for the minesweeper globe, its touch gestures, its UI widgets and its event hub. Grid
 * builds the same tile grids the game uses and sorts them so a tile's list index equals its id;
 * the grid and mesh tests index arrays by id on that basis. Record and Move drive the gesture
 * scripts through GameScene frames: Record wires a script's event to a list, and Move places,
 * shifts and lifts fingers one frame per step. The widget and event tests set up private state on
 * inactive objects, and they switch objects off or restore static fields in finally blocks, so a
 * failing test leaves nothing active for the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using Lean.Touch;
using ObviNo.Events;
using ObviNo.Generation;
using ObviNo.Geometry;
using ObviNo.Minesweeper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Hexagons come from the icosahedron builder and squares from the cube builder, which
        /// alone takes the spherized flag; any other shape gets the subdivided icosahedron. Sorting
        /// by id makes tiles[i].id == i, which the index checks, the seen array and the mesh's
        /// triangle-to-tile mapping all rely on.
        /// </summary>
        static TileGrid Grid(TileGrid.Shape shape, uint size, bool spherized = false)
        {
            TileGrid g;
            if (shape == TileGrid.Shape.hexagon)
                g = CreateIcosTileGrid.NewGrid(size);
            else if (shape == TileGrid.Shape.square)
                g = CreateCubicTileGrid.CubicGrid(size, spherized);
            else
            {
                g = CreateSubdevidedIcosTileGrid.NewGrid(size);
                // Only the triangle branch makes this extra neighbour call, and the neighbour
                // assertions for that shape depend on it.
                g.CaculateTriNeighbours();
            }
            g.tiles.Sort((a, b) => a.id.CompareTo(b.id));
            return g;
        }

        /// <summary>
        /// Equality within a distance of 1e-5, to absorb float rounding in computed positions and
        /// uvs.
        /// </summary>
        static bool Near(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }

        /// <summary>
        /// The counts fit simple rules: squares have 6·(size+1)² tiles (size 6 gives 6·49 = 294),
        /// triangles 20·4^size (size 3 gives 1280), and hexagons 10·(2·size+1)²+2 (size 4 gives
        /// 812).
        /// </summary>
        [Theory]
        [InlineData(TileGrid.Shape.hexagon, 0, false, 12)]
        [InlineData(TileGrid.Shape.hexagon, 4, false, 812)]
        [InlineData(TileGrid.Shape.triangle, 0, false, 20)]
        [InlineData(TileGrid.Shape.triangle, 3, false, 1280)]
        [InlineData(TileGrid.Shape.square, 1, false, 24)]
        [InlineData(TileGrid.Shape.square, 6, false, 294)]
        [InlineData(TileGrid.Shape.square, 4, true, 150)]
        public void GridsHaveTheirCountsMutualNeighboursAndAreConnected(TileGrid.Shape shape, uint size, bool spherized, int tiles)
        {
            TileGrid g = Grid(shape, size, spherized);
            Assert.Equal(tiles, g.tiles.Count);
            // a closed surface: corners - edges + faces = 2
            Assert.Equal(2, g.corners.Count - g.edges.Count + tiles);
            // A set for quick membership checks of each tile's corners against the grid's own
            // corner list.
            HashSet<Corner> corners = new HashSet<Corner>(g.corners);
            for (int i = 0; i < tiles; i++)
            {
                Tile t = g.tiles[i];
                // Together with the sort, this proves the ids run 0..n-1 with no gaps, so
                // seen[n.id] below cannot go out of range.
                Assert.Equal(i, t.id);
                Assert.All(t.corners, c => Assert.Contains(c, corners));
                Assert.True(t.neighbours > 0);
                Tile[] links = t.tiles.Take(t.neighbours).ToArray();
                // The first `neighbours` slots must hold distinct tiles, none null and none the
                // tile itself.
                Assert.Equal(t.neighbours, links.Where(n => n != null && n != t).Distinct().Count());
                // Links must be mutual: each neighbour lists this tile among its own neighbours.
                Assert.All(links, n => Assert.Contains(t, n.tiles.Take(n.neighbours)));
            }
            // Breadth-first walk from tile 0 over neighbour links; every tile must be reached, so
            // the grid is one piece.
            bool[] seen = new bool[tiles];
            Queue<Tile> open = new Queue<Tile>(new[] { g.tiles[0] });
            seen[0] = true;
            while (open.Count > 0)
            {
                Tile t = open.Dequeue();
                foreach (Tile n in t.tiles.Take(t.neighbours).Where(n => !seen[n.id]))
                {
                    seen[n.id] = true;
                    open.Enqueue(n);
                }
            }
            Assert.All(seen, Assert.True);
        }

        /// <summary>The globe's mesh: InputControl.IsTile's triangle-to-tile rule, faces outward, state texel (uv) and neighbour glyph (uv4).</summary>
        [Theory]
        [InlineData(TileGrid.Shape.hexagon, 3u, false)]
        [InlineData(TileGrid.Shape.triangle, 2u, false)]
        [InlineData(TileGrid.Shape.square, 6u, false)]
        [InlineData(TileGrid.Shape.square, 6u, true)]
        public void GlobeMeshMapsTrianglesToTilesWithTexelAndGlyph(TileGrid.Shape shape, uint gridSize, bool spherized)
        {
            GameScene scene = Game.New();
            scene.Control.SetSpherizedCube(spherized);
            scene.MineGlobe.TileShape = shape;
            scene.MineGlobe.CreateNewMineGlobe();
            scene.MineGlobe.Reveal(5);
            // An independent grid with the size given in the data; the mesh is compared against it
            // tile by tile, so gridSize must be what the default globe size builds for that shape.
            TileGrid g = Grid(shape, gridSize, spherized);
            Mesh mesh = scene.Globe.GetComponent<MeshFilter>().mesh;
            Vector3[] v = mesh.vertices;
            Vector2[] uv = mesh.uv, uv4 = mesh.uv4;
            int[] tri = mesh.triangles;
            int[] mines = scene.MineGlobe.GetMines();
            int[] perTile = new int[g.tiles.Count];
            for (int k = 0; k < tri.Length / 3; k++)
            {
                // Triangle k maps to a tile by fan size: squares use 2 triangles per tile and
                // triangles 1. Hexagon grids start with 12 pentagons of 3 triangles (k 0..35),
                // followed by hexagons of 4 triangles each; for example, k = 40 gives (40−36)/4+12
                // = 13.
                int i = shape == TileGrid.Shape.square ? k / 2 : shape == TileGrid.Shape.triangle ? k : k < 36 ? k / 3 : (k - 36) / 4 + 12;
                Tile t = g.tiles[i];
                perTile[i]++;
                int[] corners = tri.Skip(3 * k).Take(3).ToArray();
                // Each vertex of the triangle must sit on a corner of the tile it was mapped to.
                Assert.All(corners, c => Assert.Contains(t.corners, x => (x.vector - v[c]).magnitude < 1e-5f));
                // The edge cross product must point the same way as the tile's centre, so the
                // triangle faces away from the globe.
                Vector3 face = Vector3.Cross(v[corners[1]] - v[corners[0]], v[corners[2]] - v[corners[0]]);
                Assert.True(Vector3.Dot(face, t.vector) > 0, "triangle " + k + " faces inward");
                // The tile's mined-neighbour count picks its glyph.
                int n = t.tiles.Take(t.neighbours).Count(x => mines.Contains(x.id));
                // Centre of cell n in a 4×4 glyph atlas; for example, n = 5 gives (1,1)/4 + 0.125
                // = (0.375, 0.375).
                Vector2 glyph = new Vector2(n % 4, n / 4) / 4 + new Vector2(0.125f, 0.125f);
                foreach (int c in corners)
                {
                    // Each tile reads the centre of its own texel in a 256-wide state texture; for
                    // example, tile 300 reads (44.5/256, 1.5/256).
                    Assert.True(Near(new Vector2((i % 256 + 0.5f) / 256f, (i / 256 + 0.5f) / 256f), uv[c]), "uv of tile " + i);
                    // Mined tiles are exempt from the glyph check.
                    Assert.True(mines.Contains(i) || Near(glyph, uv4[c]), "uv4 of tile " + i);
                }
            }
            // A tile with c corners is a fan of c−2 triangles: 3 for a pentagon, 4 for a hexagon,
            // 2 for a square, 1 for a triangle. This matches the mapping above.
            Assert.All(g.tiles, t => Assert.Equal(t.corners.Length - 2, perTile[t.id]));
        }

        [Fact]
        public void MineTileStateIsRevealedOverFlaggedOverCovered()
        {
            // State precedence: revealed wins over flagged, and flagged wins over covered.
            MineTile m = new MineTile(null);
            Assert.Equal(MineTile.State.covered, m.TileState);
            m.Flagged = true;
            Assert.Equal(MineTile.State.flagged, m.TileState);
            m.RevealTile();
            Assert.Equal(MineTile.State.revealed, m.TileState);
        }

        // Gestures
        //*********************************************************************

        /// <summary>Puts the script on its own object, records what its event reports during input, then unhooks it.</summary>
        static List<T> Record<C, E, T>(Action<C, E> hook, Action input) where C : MonoBehaviour where E : UnityEvent<T>, new()
        {
            // The object stays inactive while the component is added, so the hook can set its
            // event before Unity runs Awake/OnEnable on activation.
            List<T> got = new List<T>();
            GameObject g = new GameObject(typeof(C).Name);
            g.SetActive(false);
            E e = new E();
            e.AddListener(got.Add);
            hook(g.AddComponent<C>(), e);
            g.SetActive(true);
            try
            {
                input();
            }
            finally
            {
                // Deactivated even when input throws, so the script does not react to input in
                // later tests.
                g.SetActive(false);
            }
            return got;
        }

        /// <summary>Fingers put down, moved each to its target in one frame, lifted.</summary>
        static void Move(Vector2[] from, Vector2[] to)
        {
            // Each finger goes down, moves to its target in a single frame and is lifted, so a
            // gesture sees one whole step per finger.
            LeanFinger[] f = from.Select(p => LeanTouch.Down(p)).ToArray();
            GameScene.Frame();
            for (int i = 0; i < f.Length; i++)
                LeanTouch.Move(f[i], to[i]);
            GameScene.Frame();
            foreach (LeanFinger x in f)
                LeanTouch.Up(x);
            GameScene.Frame();
        }

        static Vector2[] Shift(Vector2[] p, Vector2 d) { return p.Select(x => x + d).ToArray(); }

        /// <summary>
        /// D is the drag offset (30, −20) added to the finger positions.
        /// </summary>
        static readonly Vector2 A = new Vector2(400, 900), B = new Vector2(700, 1000), C = new Vector2(500, 1300), D = new Vector2(30, -20);

        static void GuiTap()
        {
            // A tap flagged as over the GUI, which the gesture scripts are expected to ignore.
            LeanTouch.Up(LeanTouch.Down(C, overGui: true));
            GameScene.Frame();
        }

        [Fact]
        public void SingleTapReportsEveryTapNotOverTheGui()
        {
            List<Vector2> got = Record<SingleTap, SingleTap.TapEvent, Vector2>((s, e) => s.OnTap = e, () =>
            {
                GameScene.Tap(A);
                GameScene.Tap(A);
                GuiTap();
            });
            Assert.Equal(new[] { A, A }, got);
        }

        [Fact]
        public void DoubleTapReportsOnlyTheSecondOfTwoQuickTaps()
        {
            List<Vector2> got = Record<DoubleTap, DoubleTap.TapEvent, Vector2>((s, e) => s.OnTap = e, () =>
            {
                // The waits keep the lone tap at A from pairing with the taps at B. The quick pair
                // at B reports only its second tap, and the GUI pair reports nothing.
                GameScene.Wait(0.5f);
                GameScene.Tap(A);
                GameScene.Wait(0.5f);
                GameScene.Tap(B);
                GameScene.Tap(B);
                GameScene.Wait(0.5f);
                GuiTap();
                GuiTap();
            });
            Assert.Equal(new[] { B }, got);
        }

        [Fact]
        public void DragsReportTheMoveOfTheFingersCentre()
        {
            Vector2[] one = { A }, two = { A, B }, three = { A, B, C };
            // Sums every delta the event reported during the move.
            Vector2 Sum(List<Vector2> l) => l.Aggregate(Vector2.zero, (s, x) => s + x);
            // Only finger A moves, by 2·D, so the centre of the two fingers moves by D: (550, 950)
            // goes to (580, 930).
            List<Vector2> drag = Record<FingerDrag, FingerDrag.DragEvent, Vector2>((s, e) => s.OnFingerDrag = e, () => Move(two, new[] { A + D * 2, B }));
            Assert.True(Near(D, Sum(drag)), "finger drag " + Sum(drag).x + "," + Sum(drag).y);
            // The two-finger drag must report nothing for one finger or for three.
            List<Vector2> other = Record<TwoFingerDrag, TwoFingerDrag.DragEvent, Vector2>((s, e) => s.OnFingerDrag = e, () =>
            {
                Move(one, Shift(one, D));
                Move(three, Shift(three, D));
            });
            Assert.Empty(other);
            List<Vector2> pair = Record<TwoFingerDrag, TwoFingerDrag.DragEvent, Vector2>((s, e) => s.OnFingerDrag = e, () => Move(two, Shift(two, D)));
            Assert.True(Near(D, Sum(pair)), "two finger drag");
        }

        [Fact]
        public void RotateGestureReportsTheTwistCounterClockwisePositive()
        {
            // The reported angles, summed over frames, must equal the twist to two decimal places.
            List<float> got = Record<RotateGesture, RotateGesture.RotateEvent, float>((s, e) => s.OnRotate = e, () => GameScene.Twist(30f));
            Assert.Equal(30f, got.Sum(), 2);
            got = Record<RotateGesture, RotateGesture.RotateEvent, float>((s, e) => s.OnRotate = e, () => GameScene.Twist(-45f));
            Assert.Equal(-45f, got.Sum(), 2);
        }

        [Fact]
        public void ZoomPinchReportsTheRatio()
        {
            Vector2[] two = { A, B };
            Vector2 mid = (A + B) / 2f;
            foreach (float ratio in new[] { 2f, 0.5f })
            {
                // Both fingers are scaled about their midpoint. With ratio 2, A (400, 900) moves
                // to (250, 850), and the product of the reported ratios must equal 2.
                List<float> got = Record<ZoomPinch, ZoomPinch.PinchEvent, float>((s, e) => s.OnPinch = e, () => Move(two, two.Select(p => mid + (p - mid) * ratio).ToArray()));
                Assert.Equal(ratio, got.Aggregate(1f, (a, b) => a * b), 4);
                Assert.Contains(got, r => ratio > 1 ? r > 1 : r < 1);
            }
            // A frame with no fingers down reports a single ratio of 1.
            Assert.Equal(new[] { 1f }, Record<ZoomPinch, ZoomPinch.PinchEvent, float>((s, e) => s.OnPinch = e, GameScene.Frame));
        }

        // Popup, option list, events
        //*********************************************************************

        static T Child<T>(GameObject parent) where T : Component
        {
            // An empty child object under the parent carrying only component T.
            GameObject g = new GameObject(typeof(T).Name);
            g.transform.SetParent(parent.transform);
            return g.AddComponent<T>();
        }

        [Fact]
        public void OptionListPaintsTheChoiceAndReportsIt()
        {
            GameObject g = new GameObject("Rule Options");
            g.SetActive(false);
            OptionList list = g.AddComponent<OptionList>();
            List<Graphic> options = new List<Graphic> { Child<Graphic>(g), Child<Graphic>(g), Child<Graphic>(g) };
            // The options are supplied while the list is still inactive, before it is switched on.
            GameScene.Set(list, "options", options);
            List<int> got = new List<int>();
            list.onChange = new OptionList.MyIntEvent();
            list.onChange.AddListener(got.Add);
            g.SetActive(true);
            try
            {
                Color normal = (Color)GameScene.Get(list, "normal"), selected = (Color)GameScene.Get(list, "selected");
                list.SetSelected(1);
                // Selecting repaints the chosen option and restores the one chosen before;
                // onChange reports each index in order.
                Assert.True(options[1].color == selected);
                list.SetSelected(2);
                Assert.True(options[1].color == normal && options[2].color == selected);
                Assert.Equal(new[] { 1, 2 }, got);
                // Index 3 is past the three options.
                Assert.Throws<IndexOutOfRangeException>(() => list.SetSelected(3));
            }
            finally
            {
                g.SetActive(false);
            }
        }

        [Fact]
        public void ConformationPopupAnswersThenClosesAFrameLater()
        {
            GameObject g = new GameObject("Rule Popup");
            g.SetActive(false);
            ConformationPopup popup = g.AddComponent<ConformationPopup>();
            Text question = Child<Text>(g);
            Toggle toggle = Child<Toggle>(g);
            GameScene.Set(popup, "questionText", question);
            GameScene.Set(popup, "hideUI", toggle.gameObject);
            GameScene.Set(popup, "hideToggle", toggle);
            try
            {
                List<string> got = new List<string>();
                // A plain request shows the popup with its question but keeps the hide toggle's
                // object off.
                popup.Request(yes => got.Add("" + yes), "Sure?");
                Assert.True(g.activeSelf && !toggle.gameObject.activeSelf);
                Assert.Equal("Sure?", question.text);
                // Answering leaves the popup open until the next frame.
                popup.Result(true);
                Assert.True(g.activeSelf);
                GameScene.Frame();
                Assert.False(g.activeSelf);
                // A hideable request shows the toggle, and its callback receives the toggle state
                // with the answer, here "False True".
                popup.HideableRequest((yes, hide) => got.Add(yes + " " + hide), "Quit?");
                Assert.True(g.activeSelf && toggle.gameObject.activeSelf);
                popup.ToggleState(true);
                popup.Result(false);
                Assert.True(g.activeSelf);
                GameScene.Frame();
                Assert.False(g.activeSelf);
                Assert.Equal(new[] { "True", "False True" }, got);
            }
            finally
            {
                g.SetActive(false);
            }
        }

        [Fact]
        public void EventManagerCallsSubscribersAndIsSafeWithoutThem()
        {
            // The private static event fields are saved and nulled so that raising each event with
            // no subscribers can be shown not to throw. The finally block puts the saved
            // subscribers back for later tests.
            FieldInfo[] fields = new[] { "OnReset", "OnVictory", "OnDefeat" }.Select(n => typeof(EventManager).GetField(n, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
            try
            {
                foreach (FieldInfo f in fields)
                    f.SetValue(null, null);
                EventManager.ResetGame();
                EventManager.Victory();
                EventManager.Defeat();
                string calls = "";
                EventManager.OnReset += () => calls += "reset ";
                EventManager.OnVictory += () => calls += "victory ";
                EventManager.OnDefeat += () => calls += "defeat";
                EventManager.ResetGame();
                EventManager.Victory();
                EventManager.Defeat();
                Assert.Equal("reset victory defeat", calls);
            }
            finally
            {
                for (int i = 0; i < fields.Length; i++)
                    fields[i].SetValue(null, saved[i]);
            }
        }
    }
}
