/*
 * Test helper that builds a level-4 subdivided icosahedron grid and draws each tile as its own
 * triangle, scaled by 100, on this object's MeshFilter.
 */
using UnityEngine;
using ObviNo.Geometry;
using ObviNo.Generation;

namespace ObviNo.Testing
{
    public class Gridtesting : MonoBehaviour
    {
        public TextMesh number;
        // Use this for initialization
        void Start()
        {
            TileGrid t = CreateSubdevidedIcosTileGrid.NewGrid(4);
            Vector3[] verts = new Vector3[t.tiles.Count * 3];
            int[] tris = new int[t.tiles.Count * 3];
            for (int i = 0; i < t.tiles.Count; i++)
            {
                // Tiles with a zero vector are skipped, so their three vertices and indices stay
                // at zero and make a triangle of no area.
                if (t.tiles[i].vector != Vector3.zero)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        verts[i * 3 + j] = t.tiles[i].corners[j].vector * 100;
                    }
                    // The second and third corners are swapped, which flips the triangle's
                    // winding.
                    tris[i * 3] = i * 3;
                    tris[i * 3 + 1] = i * 3 + 2;
                    tris[i * 3 + 2] = i * 3 + 1;
                }
            }

            Mesh m = new Mesh();
            m.vertices = verts;
            m.triangles = tris;
            m.RecalculateNormals();

            gameObject.GetComponent<MeshFilter>().mesh = m;
            for (int i = 0; i < t.corners.Count; i++)
            {
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
