using UnityEngine;

using ObviNo.Geometry;


namespace ObviNo.Generation {
    /// <summary>
    ///     Creates a rank 2 icosahedeal grid, the initial grid for creation methods.
    /// </summary>
    public static class CreateIcosTileGrid {


        /// <summary>
        /// The recursion is size levels deep. Size 0 is the base grid of 12 pentagon tiles, and
        /// each higher size subdivides the grid one size below it.
        /// </summary>
        public static TileGrid NewGrid(uint size) {
            if (size == 0) {
                return SizeZeroGrid();
            } else {
                return SubdevideGrid(NewGrid(size - 1));
            }
        }



        /// <summary>
        ///     Creates the rank 2 icosahedral grid.
        /// </summary>
        /// <returns></returns>
        public static TileGrid SizeZeroGrid() {
            // The loops below index tiles 0–11, corners 0–19 and edges 0–29 directly, so a size 0
            // grid must already hold that many entries.
            TileGrid grid = new TileGrid(0, TileGrid.Shape.hexagon);

            /// the vertices of the shape
            float x = 0.5257311f; float z = 0.8506508f;
            // Each vertex has components ±x, ±z and 0, and x² + z² ≈ 0.2764 + 0.7236 = 1, so all
            // twelve lie on the unit sphere.
            Vector3[] pos = {
                new Vector3(-x, 0, z), new Vector3(x, 0, z),
                new Vector3(-x, 0, -z), new Vector3(x, 0, -z),
                new Vector3(0, z, x), new Vector3(0, z, -x),
                new Vector3(0, -z, x), new Vector3(0, -z, -x),
                new Vector3(z, x, 0), new Vector3(-z, x, 0),
                new Vector3(z, -x, 0), new Vector3(-z, -x, 0)
            };


            /// the combinations that turn vertices into faces
            int[,] combos = {
                {9 , 4 , 1 , 6 , 11},
                {4 , 8 , 10, 6 , 0 },
                {11, 7 , 3 , 5 , 9 },
                {2 , 7 , 10, 8 , 5 },
                {9 , 5 , 8 , 1 , 0 },
                {2 , 3 , 8 , 4 , 9 },
                {0 , 1 , 10, 7 , 11},
                {11, 6 , 10, 3 , 2 },
                {5 , 3 , 10, 1 , 4 },
                {2 , 5 , 4 , 0 , 11},
                {3 , 7 , 6 , 1 , 8 },
                {7 , 2 , 9 , 0 , 6 },
            };


            // Neighbour links are set for every tile first. AddCorner, the corner-neighbour pass
            // and AddEdge all find slots through them, so this order must stay.
            for (int i = 0; i < pos.Length; i++) {

                /// we now have all the tiles and their positions.
                /// we still need to determine corners & tile neighbours
                grid.tiles[i].vector = pos[i];


                // Row i of combos lists the five tiles around tile i in cyclic order. A tile's
                // corner and edge slots are all keyed to this order.
                for (int j = 0; j < 5; j++) {
                    grid.tiles[i].tiles[j] = grid.tiles[combos[i, j]];
                }
            }


            /// determining corners
            for (int i = 0; i < 5; i++) {
                // (i + 4) % 5 is i - 1 wrapped, so i = 0 gives 4. Each corner therefore sits
                // between two consecutive neighbours, and corners 0–4 ring tile 0.
                AddCorner(0 + i, grid, 0, combos[0, (i + 4) % 5], combos[0, i]);
            }

            for (int i = 0; i < 5; i++) {
                // Corners 5–9 ring tile 3 the same way. The ten listed by hand below bring the
                // total to 20.
                AddCorner(5 + i, grid, 3, combos[3, (i + 4) % 5], combos[3, i]);
            }


            // In each triple the second tile must come just before the third around the first
            // tile, as in the loops above, or the slot rule in AddCorner no longer holds.
            AddCorner(10, grid, 10, 1, 8); AddCorner(11, grid, 1, 10, 6);
            AddCorner(12, grid, 6, 10, 7); AddCorner(13, grid, 6, 7, 11);
            AddCorner(14, grid, 11, 7, 2); AddCorner(15, grid, 11, 2, 9);
            AddCorner(16, grid, 9, 2, 5);  AddCorner(17, grid, 9, 5, 4);
            AddCorner(18, grid, 4, 5, 8);  AddCorner(19, grid, 4, 8, 1);


            /// determining corner neighbours
            for (int i = 0; i < grid.corners.Count; i++) {
                for (int j = 0; j < 3; j++) {

                    // The next corner round each of the three tiles is one of this corner's three
                    // neighbours. The % 5 holds because every tile is a pentagon at size 0.
                    grid.corners[i].corners[j] = grid.corners[i].tiles[j].corners[(grid.corners[i].tiles[j].Position(grid.corners[i]) + 1) % 5];
                }
            }

            // now for edges. :/
            int idCounter = 0;
            // Each shared side is met from both of its tiles. The null check lets only the first
            // visit create the edge, giving 30 ids.
            for (int tile = 0; tile < grid.tiles.Count; tile++) {
                for (int edge = 0; edge < 5; edge++) {
                    
                    if (grid.tiles[tile].edges[edge] == null) {
                        AddEdge(idCounter, grid, tile, combos[tile, edge]);
                        idCounter++;
                    }
                }
            }




            return grid;
        }



        /// <summary>
        /// Old tiles keep indices 0 to prevTileCount - 1, and each old corner becomes the tile at
        /// prevTileCount + its id. From size 0 this gives 12 + 20 = 32 tiles, 60 corners and 90
        /// edges.
        /// </summary>
        public static TileGrid SubdevideGrid(TileGrid prev) {

            /// rank 2 icosahedron = 12 tiles, 30 edges, 20 corners
            /// 
            /// For every increase in size:
            /// # tiles = tiles + corners ( or 2 * (tiles + corners) )
            /// # corners = 3 * corners
            /// # edges = 3 * edges
            /// 


            TileGrid grid = new TileGrid(prev.size + 1, TileGrid.Shape.hexagon);

            /// # number of tiles in prev grid. 
            /// #    This number is also the start index of the corners of prev in grid.
            var prevTileCount = prev.tiles.Count;
            /// # number of corners in prev grid. 
            var prevCornerCount = prev.corners.Count;


            for (int i = 0; i < prevTileCount; i++) {
                grid.tiles[i].vector = prev.tiles[i].vector;
                /// transfers the tile of the prev grid to the inner tiles of each new edge.
                /// the prev grid ordering is [0 - prevTileCount), so direct transfferal of neighbours
                /// to the offset indecies of grid, [prevTileCount - 2*prevTileCount)
                for (int j = 0; j < grid.tiles[i].edgeCount; j++) {
                    // This relies on new tile i having as many sides as old tile i had corners.
                    // Its neighbour slot j is the tile made from its old corner j.
                    grid.tiles[i].tiles[j] = grid.tiles[prev.tiles[i].corners[j].id + prevTileCount];
                }

            }


            for (int i = 0; i < prevCornerCount; i++) {
                grid.tiles[i + prevTileCount].vector = prev.corners[i].vector;
                for (int j = 0; j < 3; j++) {
                    // Even slots take the tiles of the three neighbouring old corners and odd
                    // slots take the three old tiles, so the six neighbours alternate between the
                    // two kinds.
                    grid.tiles[i + prevTileCount].tiles[2 * j + 0] = grid.tiles[prev.corners[i].corners[j].id + prevTileCount];
                    grid.tiles[i + prevTileCount].tiles[2 * j + 1] = grid.tiles[prev.corners[i].tiles[j].id];
                }
            }


            /// now for the corners.
            var idCounter = 0;
            // No two old tiles are neighbours, and a corner-tile's neighbours alternate kinds. So
            // every new corner touches exactly one old tile, and walking the old tiles creates
            // each corner once: 12 × 5 = 60 from size 0.
            for (int i = 0; i < prev.tiles.Count; i++) {

                Tile tile = grid.tiles[prev.tiles[i].id];

                for (int j = 0; j < tile.edgeCount; j++) {

                    // (j + edgeCount - 1) % edgeCount is j - 1 without a negative result, e.g. j =
                    // 0 on a hexagon gives 5.
                    AddCorner(idCounter, grid, tile.id, tile.tiles[(j + (tile.edgeCount - 1)) % tile.edgeCount].id, tile.tiles[j].id);

                    idCounter++;
                }
            }


            /// updating corner neighbours:
            for (int i = 0; i < grid.corners.Count; i++) {
                for (int j = 0; j < 3; j++) {
                    // This is the same walk as in the base grid, but it is taken modulo each
                    // tile's own side count, since pentagons and hexagons are mixed.
                    grid.corners[i].corners[j] = grid.corners[i].tiles[j].corners[(grid.corners[i].tiles[j].Position(grid.corners[i]) + 1) % grid.corners[i].tiles[j].edgeCount];
                }
            }


            /// updating edges
            int edgeCounter = 0;
            // The same once-per-pair rule as the base grid applies, and corner neighbours must
            // already be set.
            for (int i = 0; i < grid.tiles.Count; i++) {
                for (int j = 0; j < grid.tiles[i].edgeCount; j++) {
                    if (grid.tiles[i].edges[j] == null) {
                        AddEdge(edgeCounter, grid, grid.tiles[i].id, grid.tiles[i].tiles[j].id);
                        edgeCounter++;
                    }
                }
            }

            return grid;
        }





        /// <summary> 
        ///     Helper method for adding a corner on the <paramref name="grid"/> between the tiles at index <paramref name="t0"/>, <paramref name="t1"/>, and <paramref name="t2"/>. 
        /// </summary>
        private static void AddCorner(int id, TileGrid grid, int t0, int t1, int t2) {
            // The three tiles must already list one another as neighbours, because their slots are
            // found with Position.
            Tile[] tArr = new Tile[3] {grid.tiles[t0], grid.tiles[t1], grid.tiles[t2]};
            Vector3 pos = grid.tiles[t0].vector + grid.tiles[t1].vector + grid.tiles[t2].vector;

            // Normalizing the summed centres puts the corner on the unit sphere, over the middle
            // of the three tiles.
            grid.corners[id].vector = pos.normalized;
                       

            /// adding the corner to each tile.
            for (int j = 0; j < 3; j++) {
                // Each tile stores the corner at the slot of the previous tile in the triple, so
                // corner slot k of a tile lies between its neighbours k-1 and k.
                tArr[j].corners[tArr[j].Position(tArr[(j + 2) % 3])] = grid.corners[id];
                grid.corners[id].tiles[j] = tArr[j];
            }
        }
        
        private static void AddEdge(int id, TileGrid grid, int t0, int t1) {
            
            Edge edge = grid.edges[id];
            
            Tile[] tileArray = new Tile[2] {grid.tiles[t0], grid.tiles[t1]};
            // By that rule, if k is t1's slot, the corners at slots k and k + 1 of t0 are the two
            // that t0 and t1 share.
            Corner[] cornerArray = new Corner[2] {grid.corners[tileArray[0].corners[tileArray[0].Position(tileArray[1])].id], grid.corners[tileArray[0].corners[((tileArray[0].Position(tileArray[1]) + 1) % tileArray[0].edgeCount)].id]};
            
            for (int i = 0; i < 2; i++) {

                /// adding this edge to each tile and corner it touches
                tileArray[i].edges[tileArray[i].Position(tileArray[(i+1)%2])] = edge;
                edge.tiles[i] = tileArray[i];

                // An edge takes the same slot as the matching neighbour in both tiles and corners,
                // so corner neighbours must be linked before this runs.
                cornerArray[i].edges[cornerArray[i].Position(cornerArray[(i + 1) % 2])] = edge;
                edge.corners[i] = cornerArray[i];


            }
        } 



    }
}
