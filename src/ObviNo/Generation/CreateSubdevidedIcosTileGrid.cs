using UnityEngine;

using ObviNo.Geometry;


namespace ObviNo.Generation {
    /// <summary>
    ///     Creates a rank <see cref="uint"/> icosahedeal grid, the initial grid for creation methods.
    /// </summary>
    public static class CreateSubdevidedIcosTileGrid {


        /// <summary>
        /// This uses the same recursion as CreateIcosTileGrid, but here size 0 is 20 triangle tiles
        /// over 12 corners.
        /// </summary>
        public static TileGrid NewGrid(uint size) {
            if (size == 0) {
                return SizeZeroGrid();
            } else {
                return SubdevideGrid(NewGrid(size - 1));
            }
        }



        /// <summary>
        ///     Creates the inital rank icosahedral grid, a grid with no subdevisions.
        /// </summary>
        /// <returns>The inital grid with no subdevisions</returns>
        public static TileGrid SizeZeroGrid() {
            // The loops below index corners 0–11, tiles 0–19 and edges 0–29 directly, so a size 0
            // grid must already hold that many.
            TileGrid grid = new TileGrid(0, TileGrid.Shape.triangle);

            /// the vertices of the shape
            float x = 0.5257311f; float z = 0.8506508f;
            // Each vertex has components ±x, ±z and 0 with x² + z² ≈ 1, so all twelve lie on the
            // unit sphere.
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


            // Corner neighbour links come first, because AddFace, the tile-neighbour pass and
            // AddEdge all find slots through them.
            for (int i = 0; i < pos.Length; i++) {

                /// we now have all the corners and their positions.
                /// we still need to determine tiles & corner neighbours
                grid.corners[i].vector = pos[i];


                // Row i lists the five corners around corner i in cyclic order, and the tile and
                // edge slots of each corner follow it.
                for (int j = 0; j < 5; j++) {
                    grid.corners[i].corners[j] = grid.corners[combos[i, j]];
                }
            }


            /// determining tiles
            for (int i = 0; i < 5; i++) {
                // (i + 4) % 5 is i - 1 wrapped, so faces 0–4 fan round corner 0 between
                // consecutive neighbours, and faces 5–9 fan round corner 3.
                AddFace(0 + i, grid, 0, combos[0, (i + 4) % 5], combos[0, i]);
            }

            for (int i = 0; i < 5; i++) {
                AddFace(5 + i, grid, 3, combos[3, (i + 4) % 5], combos[3, i]);
            }


            // In each hand-listed triple the second corner must come just before the third around
            // the first corner, as in the loops above.
            AddFace(10, grid, 10, 1, 8); AddFace(11, grid, 1, 10, 6);
            AddFace(12, grid, 6, 10, 7); AddFace(13, grid, 6, 7, 11);
            AddFace(14, grid, 11, 7, 2); AddFace(15, grid, 11, 2, 9);
            AddFace(16, grid, 9, 2, 5);  AddFace(17, grid, 9, 5, 4);
            AddFace(18, grid, 4, 5, 8);  AddFace(19, grid, 4, 8, 1);


            /// determining tile neighbours
            for (int i = 0; i < grid.tiles.Count; i++) {
                for (int j = 0; j < 3; j++) {

                    // The tile after this one around each of its corners is a neighbour. The % 5
                    // holds because every corner has five tiles at size 0.
                    grid.tiles[i].tiles[j] = grid.tiles[i].corners[j].tiles[(grid.tiles[i].corners[j].Position(grid.tiles[i]) + 1) % 5];
                }
            }

            // now for edges. :/
            int idCounter = 0;
            for (int corner = 0; corner < grid.corners.Count; corner++) {
                // combos.GetLength(1) is 5, each corner's neighbour count at size 0. The null
                // check keeps an edge met from both ends to one id, giving 30.
                for (int edge = 0; edge < combos.GetLength(1); edge++) {

                    if (grid.corners[corner].edges[edge] == null) {
                        AddEdge(idCounter, grid, corner, combos[corner, edge]);
                        idCounter++;
                    }
                }
            }


            return grid;
        }

        public static TileGrid CreateSubdevidedIcosaheadron(uint subdevitions) {

            TileGrid grid = new TileGrid(subdevitions, TileGrid.Shape.triangle);

  

            return null;
        }


        public static void SubdevidedTriangle(uint subdevitions) {


            for (int i = 0; i < (subdevitions + 1); i++) {
                for (int j = 0; j < ((2 * subdevitions + 1) - (i*2)); j++) {

                }
            }
        }

        /// <summary>
        /// From size 0 this gives 20 × 4 = 80 tiles, 12 + 30 = 42 corners and 30 × 2 + 20 × 3 = 120
        /// edges. Old corners keep their indices, and old edge i becomes the corner at
        /// prevCornerCount + i.
        /// </summary>
        public static TileGrid SubdevideGrid(TileGrid prev) {

            /// rank 2 icosahedron = 20 tiles, 30 edges, 12 corners
            /// 
            /// For every increase in size:
            /// # tiles   = tiles * 4
            /// # edges   = edges * 2 + tiles * 3
            /// # corners = corners                + edges
            TileGrid grid = new TileGrid(prev.size + 1, TileGrid.Shape.triangle);

            /// # number of edges in prev grid. 
            int prevEdgeCount   = prev.edges.Count;
            /// # number of corners in prev grid. 
            /// #    This number is also the start index of the new corners in grid.
            int prevCornerCount = prev.corners.Count;
            /// # number of tiles in prev grid.
            int prevTileCount   = prev.tiles.Count;


            /// FIRST // Corners
            /// transfering the relative positions -- each corner will still neighbour all of the 
            /// edges they did in the prev grid. points stay the same.
            for (int i = 0; i < prevCornerCount; i++) {
                grid.corners[i].vector = prev.corners[i].vector;
                /// transfers the corners of the prev grid to the inital 3 corners of each new tile.
                /// the prev grid ordering is [0 - prevCornerCount), so direct transfferal of neighbours
                /// to the offset indecies of grid, [prevCornerCount - 2*prevCornerCount)
                for (int j = 0; j < grid.corners[i].edgeCount; j++) {
                    // This relies on new corner i having as many neighbours as old corner i had
                    // edges. Its neighbour slot j becomes the midpoint corner of old edge j.
                    grid.corners[i].corners[j] = grid.corners[prev.corners[i].edges[j].id + prevCornerCount];
                }
            }
            
            /// SECOND // New corners (edges of the old grid + new corners)
            /// Now we can transfer edges to corners -- each new corner which corrisponds to an
            /// edge on the prev grid has to hit the effecting corners of the tile it belonged to prev,
            /// in addition to its new corners.
            /// in addiiton, it has to determine its new position, which would be in-between the correct
            /// corners, and then normalized. since we must assure the grid is on the unit sphere. 
            for (int i = 0; i < prevEdgeCount; i++) {

                /// determining the new position
                Vector3 pos = prev.edges[i].corners[0].vector + prev.edges[i].corners[1].vector;
                // Normalizing the sum of the two endpoints puts the midpoint back on the unit
                // sphere. From size 0, for example, old edge 7 becomes corner 19.
                grid.corners[i + prevCornerCount].vector = pos.normalized;

                
                // Each midpoint corner gets six neighbours: slot 3j is old endpoint j, and slots
                // 3j + 1 and 3j + 2 are the midpoints of the other two sides of old tile j.
                for (int j = 0; j < 2; j++) {

                    // This is the edge's slot in old tile j. The triangle's other two sides are at
                    // (tileIndex + 1) % 3 and (tileIndex + 2) % 3.
                    int tileIndex = prev.edges[i].tiles[j].Position(prev.edges[i]);

                    /// adding the two old corners that this new corner is between.
                    grid.corners[i + prevCornerCount].corners[0 + (3 * j)] = grid.corners[prev.edges[i].corners[j].id];

                    /// another way to accomplish the exact same thing. more confusing.
                    /// the plus one check (3 * j) + 1 (the second in a triangle), then add on the
                    /// individual index of the edges by the corner index of the edges of the prev grid 
                    /// to make sure were in the correct order.
                    grid.corners[i + prevCornerCount].corners[1 + (3 * j)] = grid.corners[prev.edges[i].tiles[j].edges[(tileIndex + 1) % 3].id + prevCornerCount];
                    /// the plus 2 (the third in a triangle)
                    grid.corners[i + prevCornerCount].corners[2 + (3 * j)] = grid.corners[prev.edges[i].tiles[j].edges[(tileIndex + 2) % 3].id + prevCornerCount];
                }
            }

            
            /// THIRD // new tiles
            /// now we have to push the prev grid into new subtiles. 
            for (int i = 0; i < prevTileCount; i++) {

                // This relies on old tile ids matching their index. Tile i stays as the central
                // face over the three midpoints, and its outer faces take prevTileCount + 3i + j;
                // from size 0, tile 19 gets 77–79, the last of 80. Outer face j joins old corner j
                // with the midpoints of edges j and (j + 1) % 3, so those two edges must meet at
                // corner j.
                Tile tile  = grid.tiles[prev.tiles[i].id];
                /// transfering the vector of the current tile, the center or pivot of all potential neighbours and corners.
                tile.vector = prev.tiles[i].vector;

                /// the inter-face tile (tile shaped like a flipped triangle in the center)
                AddFace(i, grid, 
                    prev.tiles[i].edges[0].id + prevCornerCount,
                    prev.tiles[i].edges[1].id + prevCornerCount,
                    prev.tiles[i].edges[2].id + prevCornerCount);

                /// the outer tiles, each share one of their tiles with the prev grid tile.
                /// the first one having the first corner of the prev grid inside, and a new corner, 
                /// which is one of the [prevTileCount - prevTileCount + 3*prevTileCount)
                /// the second having the second corner of the prev grid, and the new corners
                /// the last following suit. theres 12 tiles for the original 12 tiles, and the original 
                /// 12 tiles will be at the start of the array: from 0 to 12, hence why we need the prevTileCount
                /// offset.
                /// adding each new subtile
                for (int j = 0; j < 3; j++) {
                    /// filling up the tile.
                    tile.corners[j] = grid.corners[prev.tiles[i].edges[j].id + prevCornerCount];
                    

                    /// creating the tile, clockwise, starting at the prev corner and using
                    /// the new flipped-triangle in the interior.
                    AddFace(prevTileCount + (i * 3) + j, grid, 
                        prev.tiles[i].corners[j].id, 
                        prev.tiles[i].edges[(j+1) % 3].id + prevCornerCount, 
                        prev.tiles[i].edges[j].id + prevCornerCount);
                    
                }
            }


            /// FOURTH // tile neighbours
            /// now time to establish neighbours between tiles. 
            for (int i = 0; i < grid.tiles.Count; i++) {
                for (int j = 0; j < 3; j++) {

                    // Position gives -1 when the corner does not list this tile. That case is only
                    // logged, and the lookup below then reads the corner's slot 0.
                    if (grid.tiles[i].corners[j].Position(grid.tiles[i]) == -1) {
                        
                        Debug.Log("bad neighbour: " + i);
                    }

                    // Neighbour j is the tile after this one around corner j, taken modulo that
                    // corner's own neighbour count.
                    grid.tiles[i].tiles[j] = grid.tiles[i].corners[j].tiles[(grid.tiles[i].corners[j].Position(grid.tiles[i]) + 1) % grid.tiles[i].corners[j].edgeCount];
                }
            }
            
            /// FIFTH // edges. 
            int idCounter = 0;
            // Each pair of neighbouring corners is visited from both ends, and the null check lets
            // only the first visit create the edge.
            for (int i = 0; i < grid.corners.Count; i++) {
                for (int j = 0; j < grid.corners[i].edgeCount; j++) {
                    if (grid.corners[i].edges[j] == null) {
                        AddEdge(idCounter, grid, grid.corners[i].id, grid.corners[i].corners[j].id);
                        idCounter++;
                    }
                }
            }

            return grid;
        }





        /// <summary> 
        ///     Adds a face to the corners on the <paramref name="grid"/> between the corners of the ids <paramref name="c0"/>, <paramref name="c1"/>, and <paramref name="c2"/>. 
        /// </summary>
        private static void AddFace(int id, TileGrid grid, int c0, int c1, int c2) {
            // The three corners must already list one another as neighbours, because their slots
            // are found with Position.
            Corner[] cArr = new Corner[3] {grid.corners[c0], grid.corners[c1], grid.corners[c2]};
            Vector3 pos = cArr[0].vector + cArr[1].vector + cArr[2].vector;

            // Normalizing the sum of the corners places the tile centre on the unit sphere.
            grid.tiles[id].vector = pos.normalized;
                       

            /// adding the tile to each corner.
            for (int j = 0; j < 3; j++) {
                // Each corner stores the tile at the slot of the previous corner in the triple, so
                // tile slot k of a corner lies between its neighbours k-1 and k.
                cArr[j].tiles[cArr[j].Position(cArr[(j + 2) % 3])] = grid.tiles[id];
                grid.tiles[id].corners[j] = cArr[j];
            }
        }
        

        private static void AddEdge(int id, TileGrid grid, int c0, int c1) {
            
            Edge edge = grid.edges[id];
            
            Corner[] cornerArray = new Corner[2] {grid.corners[c0], grid.corners[c1]};
            // By that rule, if k is c1's slot, the tiles at slots k and k + 1 of c0 are the two
            // faces on either side of the edge.
            Tile[] tileArray = new Tile[2] {grid.tiles[cornerArray[0].tiles[cornerArray[0].Position(cornerArray[1])].id], grid.tiles[cornerArray[0].tiles[((cornerArray[0].Position(cornerArray[1]) + 1) % cornerArray[0].edgeCount)].id]};
            
            for (int i = 0; i < 2; i++) {

                /// adding this edge to each tile and corner it touches
                cornerArray[i].edges[cornerArray[i].Position(cornerArray[(i + 1) % 2])] = edge;
                edge.corners[i] = cornerArray[i];

                // The tiles must already be linked as neighbours, so the neighbour pass has to run
                // before edges are added.
                tileArray[i].edges[tileArray[i].Position(tileArray[(i + 1) % 2])] = edge;
                edge.tiles[i] = tileArray[i];

            }
        } 



    }
}
