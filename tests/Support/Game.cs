using System;
using System.Diagnostics;
using System.IO;
using Example;
using MoreMountains.NiceVibrations;
using ObviNo.Geometry;
using ObviNo.Minesweeper;
using UnityEngine;
using Xunit;

// The scene's objects, the stand-ins and the game's events are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The example's game scene, built once per test run (GameControl is a Singleton: its first
    /// instance is cached for the process), and put back to a new default game for each test.
    /// </summary>
    public static class Game
    {
        static GameScene s_Scene;

        public static string NewDataFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "mineglobe-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A new hexagon / medium / medium globe with default options, full lives, no stats, in a new data folder.</summary>
        public static GameScene New()
        {
            Host.SetScreen(1080, 1920);
            Host.SetPersistentDataPath(NewDataFolder());
            if (s_Scene == null)
            {
                s_Scene = GameScene.Build();
                GameScene.Frame();
            }
            GameScene s = s_Scene;
            GameControl c = s.Control;
            GameScene.Set(c, "lifeRefreshDelay", 60.0);
            GameScene.Set(c, "gracePeriod", 120.0);
            GameScene.Set(c, "m_GracePeriod", DateTime.MinValue);
            GameScene.Set(c, "m_Stats", new Statistics(3, 5, 3));
            c.DoubleTapMode = false;
            c.TwoFingerMode = false;
            c.ShowLossWarning = true;
            c.HapticFeedback = true;
            c.BatterySaverMode(false);
            c.SetSpherizedCube(false);
            if (c.IsPremium())
                c.DisablePremium();
            while (c.Lives < 3)
                c.AddLife(1);
            foreach (GameObject panel in new[] { s.Settings, s.Options, s.Victory, s.Adverts, s.Popup })
                panel.SetActive(false);
            s.MineGlobe.TileShape = TileGrid.Shape.hexagon;
            s.MineGlobe.Size = MineGlobe.GlobeSize.medium;
            s.MineGlobe.Density = MineGlobe.MineDensity.medium;
            s.MineGlobe.transform.rotation = Quaternion.identity;
            s.CameraObject.transform.position = new Vector3(0f, 0f, -300f);
            c.ResetTime();
            s.MineGlobe.CreateNewMineGlobe();
            MMVibrationManager.LastHaptic = null;
            UnityEngine.Random.InitState(1);
            GameScene.Wait(0.5f);
            return s;
        }

        /// <summary>The pixel where a world point shows on the screen.</summary>
        public static Vector2 ToScreen(GameScene s, Vector3 world)
        {
            Transform cam = s.CameraObject.transform;
            Vector3 local = Quaternion.Inverse(cam.rotation) * (world - cam.position);
            float tan = Mathf.Tan(s.Camera.fieldOfView * Mathf.Deg2Rad / 2f);
            float x = local.x / (local.z * tan * s.Camera.aspect);
            float y = local.y / (local.z * tan);
            return new Vector2((x + 1f) / 2f * Screen.width, (y + 1f) / 2f * Screen.height);
        }

        /// <summary>The pixel of tile i's centre on the globe (the grid the globe was built from, tile ids in order).</summary>
        public static Vector2 TilePixel(GameScene s, TileGrid grid, int tile)
        {
            return ToScreen(s, s.MineGlobe.transform.TransformPoint(grid.tiles[tile].vector * 0.98f));
        }

        /// <summary>Whether tile i faces the camera well enough to be tapped.</summary>
        public static bool Facing(GameScene s, TileGrid grid, int tile)
        {
            return (s.MineGlobe.transform.rotation * grid.tiles[tile].vector).z < -0.6f;
        }

        /// <summary>Runs the example as its user does, with the input lines; returns what it printed.</summary>
        public static string RunExample(string dataFolder, string input, params string[] args)
        {
            string dll = typeof(GameScene).Assembly.Location;
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(dll);
            if (dataFolder != null)
            {
                start.ArgumentList.Add("--data");
                start.ArgumentList.Add(dataFolder);
            }
            foreach (string a in args)
                start.ArgumentList.Add(a);
            using (Process p = Process.Start(start))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the example did not end");
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }
    }
}
