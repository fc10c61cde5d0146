/*
 * Builds a tile grid from CreateIcosTileGrid.NewGrid once at Start and turns each tile into its
 * own GameObject with a generated mesh, all parented under one "Polyheadron" holder. Vertices and
 * tile positions are both multiplied by scale, so each tile's shape and placement grow together.
 */
using UnityEngine;
using ObviNo.Geometry;

namespace ObviNo.Generation
{
    public class HexWorldGen : MonoBehaviour
    {
        public Material icoMaterial;
        /// <summary>
        /// Passed unchanged to CreateIcosTileGrid.NewGrid.
        /// </summary>
        public uint iterations = 1;
        public float scale = 100f;
        // Start is called before the first frame update
        void Start()
        {
            CreateIcosoheadron();
        }

        public void CreateIcosoheadron()
        {
            TileGrid tileGrid = CreateIcosTileGrid.NewGrid(iterations);
            Debug.Log(tileGrid.tiles.Count);
            GameObject holder = new GameObject("Polyheadron");
            for (int i = 0; i < tileGrid.tiles.Count; i++)
            {
                Vector3[] vertices = tileGrid.tiles[i].LocalVertices();
                for (int j = 0; j < vertices.Length; j++)
                {
                    // Scaled in place before being handed to the mesh, matching the scaled
                    // position set on the transform below.
                    vertices[j] *= scale;
                }
                Mesh mesh = new Mesh();
                mesh.vertices = vertices;
                mesh.triangles = GetTriangles(tileGrid.tiles[i].edgeCount);
                // Normals are derived from the triangles, so this must follow setting them.
                mesh.RecalculateNormals();
                GameObject g = new GameObject("Tile " + i);
                g.AddComponent<MeshFilter>().mesh = mesh;
                g.AddComponent<MeshRenderer>().material = icoMaterial;
                g.transform.rotation = tileGrid.tiles[i].Rotation();
                g.transform.position = tileGrid.tiles[i].vector * scale;
                g.transform.SetParent(holder.transform);
            }
        }
        /// <summary>
        /// gets the proper set of triangle vertex array for a tile's set of corners
        /// </summary>
        /// <param name="edgeCount">edge count of the tile</param>
        /// <returns>triangle vertex array</returns>
        private int[] GetTriangles(int edgeCount)
        {
            //5-gon: [0, 2, 1, 4, 2, 0, 4, 3, 2];
            if (edgeCount == 6) 
            {
                // Four triangles fanning over six vertices, indices 0 to 5.
                return new int[] { 0, 2, 1, 5, 2, 0, 5, 3, 2, 3, 5, 4 };
            }
            // Three triangles over five vertices; any edge count other than 6 falls through to
            // this.
            return new int[] { 0, 2, 1, 4, 2, 0, 4, 3, 2 };
        }
    }
}
