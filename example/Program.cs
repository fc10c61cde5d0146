using System;
using System.Linq;
using ObviNo.Generation;
using ObviNo.Testing;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: builds a scene, runs its frames and reads one input line at a time.
    /// Arguments: [--data FOLDER] [hexworld | gridtest]; without a scene name, the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            if (data >= 0)
            {
                Host.SetPersistentDataPath(args[data + 1]);
                args = args.Where((a, i) => i != data && i != data + 1).ToArray();
            }
            Host.SetScreen(1080, 1920);

            switch (args.Length > 0 ? args[0] : "game")
            {
                case "hexworld": return HexWorld();
                case "gridtest": return GridTest();
                case "game": return Game();
                default:
                    Console.Error.WriteLine("usage: example [--data FOLDER] [hexworld | gridtest]");
                    return 2;
            }
        }

        static int Game()
        {
            GameScene scene = GameScene.Build();
            GameScene.Frame();
            Console.WriteLine("saved games in " + Application.persistentDataPath);
            Console.WriteLine(scene.Describe());
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "")
                    continue;
                Console.WriteLine("> " + line);
                string error = scene.Execute(line);
                if (error != null)
                    Console.WriteLine(error);
                Console.WriteLine(scene.Describe());
            }
            // End of input quits as Application.Quit does, saving the game.
            Application.Quit();
            return 0;
        }

        static int HexWorld()
        {
            GameObject g = new GameObject("HexWorld");
            g.SetActive(false);
            HexWorldGen gen = g.AddComponent<HexWorldGen>();
            gen.iterations = 1;
            gen.scale = 100f;
            g.SetActive(true);
            GameScene.Frame();
            GameObject holder = GameObject.Find("Polyheadron");
            MeshFilter[] tiles = UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Where(f => f.transform.parent == holder.transform).ToArray();
            Console.WriteLine(holder.name + ": " + tiles.Length + " tiles");
            foreach (MeshFilter f in tiles)
                Console.WriteLine(f.name + ": " + f.mesh.vertexCount + " vertices, " + f.mesh.triangles.Length / 3 + " triangles, at " + f.transform.position);
            return 0;
        }

        static int GridTest()
        {
            GameObject g = new GameObject("Gridtesting");
            g.SetActive(false);
            g.AddComponent<Gridtesting>();
            MeshFilter filter = g.AddComponent<MeshFilter>();
            g.SetActive(true);
            GameScene.Frame();
            Console.WriteLine(g.name + ": " + filter.mesh.vertexCount + " vertices, " + filter.mesh.triangles.Length / 3 + " triangles");
            return 0;
        }
    }
}
