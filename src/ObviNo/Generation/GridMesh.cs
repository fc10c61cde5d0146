using UnityEngine;

using ObviNo.Geometry;


namespace ObviNo.Generation {
    /// <summary>
    ///     Contracts a tile grid into one mesh for the whole globe, in the unit-sphere coordinates of
    ///     the grid. Each tile gets its own block of vertices (its corners, in order) and triangles,
    ///     in id order, so a triangle index leads back to its tile (InputControl.IsTile) and a tile id
    ///     to its vertices (MineGlobe.UpdateMeshUV).
    /// </summary>
    public static class GridMesh {

        /// the triangulations of a tile by its corner count, as HexWorldGen.GetTriangles and
        /// Gridtesting wind them, so that every front face points away from the centre.
        private static readonly int[] triangleFan = { 0, 2, 1 };
        private static readonly int[] squareFan = { 0, 2, 1, 1, 2, 3 };
        private static readonly int[] pentagonFan = { 0, 2, 1, 4, 2, 0, 4, 3, 2 };
        private static readonly int[] hexagonFan = { 0, 2, 1, 5, 2, 0, 5, 3, 2, 3, 5, 4 };


        /// <summary>
        ///     The hexagon globe: the 12 pentagons take 5 vertices and 3 triangles each, every later
        ///     tile 6 vertices and 4 triangles.
        /// </summary>
        public static Mesh IcosohedralDevidedMesh(TileGrid grid) {
            return ContractGrid(grid);
        }

        /// <summary>
        ///     The triangle globe: tile i is triangle i over vertices 3i to 3i + 2.
        /// </summary>
        public static Mesh SubdevidedIcosoheadronMesh(TileGrid grid) {
            return ContractGrid(grid);
        }

        /// <summary>
        ///     The square globe: tile i is triangles 2i and 2i + 1 over vertices 4i to 4i + 3. The
        ///     grid's corners already carry the spherizing, so the mesh needs nothing more from it.
        /// </summary>
        public static Mesh SubdevidedCubicMesh(TileGrid grid, bool spherized) {
            return ContractGrid(grid);
        }


        private static Mesh ContractGrid(TileGrid grid) {
            int vertexCount = 0;
            int triangleCount = 0;
            for (int i = 0; i < grid.tiles.Count; i++) {
                vertexCount += grid.tiles[i].corners.Length;
                triangleCount += Fan(grid.tiles[i].corners.Length).Length;
            }

            Vector3[] vertices = new Vector3[vertexCount];
            Vector2[] uv = new Vector2[vertexCount];
            int[] triangles = new int[triangleCount];

            int v = 0;
            int t = 0;
            for (int i = 0; i < grid.tiles.Count; i++) {
                Tile tile = grid.tiles[i];
                // Every vertex of the tile points at the centre of its texel in the 256x256 state
                // texture, so the shader reads that tile's state.
                Vector2 texel = new Vector2((tile.id % 256 + 0.5f) / 256f, (tile.id / 256 + 0.5f) / 256f);
                int[] fan = Fan(tile.corners.Length);
                for (int j = 0; j < fan.Length; j++) {
                    triangles[t + j] = v + fan[j];
                }
                t += fan.Length;
                for (int j = 0; j < tile.corners.Length; j++) {
                    vertices[v] = tile.corners[j].vector;
                    uv[v] = texel;
                    v++;
                }
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uv;
            // one slot a vertex for the neighbour counts that MineGlobe.UpdateMeshUV writes.
            mesh.uv4 = new Vector2[vertexCount];
            mesh.RecalculateNormals();
            return mesh;
        }

        private static int[] Fan(int cornerCount) {
            switch (cornerCount) {
                case 3: return triangleFan;
                case 4: return squareFan;
                case 5: return pentagonFan;
                case 6: return hexagonFan;
                default: throw new System.Exception("A tile of " + cornerCount + " corners has no triangulation.");
            }
        }
    }
}
