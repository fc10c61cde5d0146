/*
 * Builds a cube of four-cornered tiles. Every surface point of a lattice with size+2 points per
 * edge becomes a corner, and every unit square between those points becomes a tile. Corners are
 * created in z, y, x order, and the three face loops then address them by index arithmetic tied to
 * that order. A last pass links tiles that share corners, and spherized grids move the corners
 * onto the unit sphere.
 */
using UnityEngine;
using ObviNo.Geometry;

namespace ObviNo.Generation {
	public static class CreateCubicTileGrid {

/*******************************************************************************
 * Cube Grid Generation
*******************************************************************************/

		public static TileGrid CubicGrid(uint size, bool spherized) {
			// With G = size+2 the grid fills G^3-(G-2)^3 corners and 6(G-1)^2 tiles, so size 1
			// gives 26 corners and 24 tiles.
			TileGrid grid = new TileGrid(size, TileGrid.Shape.square);
			int gridSize = (int)size+2;
			Debug.Log(grid.tiles.Count);
			// m follows creation order: layer z=0 holds G*G points, each middle layer a ring of
			// 4(G-1) (the y=0 row, then x=0/x=max pairs per inner row, then the y=max row), and
			// the last layer G*G again.
			int m = 0;

			for (int k=0; k<gridSize; k++) {
				for (int j=0; j<gridSize; j++) {
					for (int i=0; i<gridSize; i++) {
						if( k == 0 || j == 0 || i == 0 || k == gridSize-1 || j == gridSize-1 || i == gridSize-1) {
							AddCorner(m, gridSize-1, grid, i, j, k, spherized);
							m++;
						} 
					}
				} 
			}

			// z=0 tiles take the first (G-1)^2 tile slots and z=max tiles the last; the back face
			// lists x in reverse, giving it the opposite corner order to the front.
			for (int j=0; j<gridSize; ++j) {
				for (int i=0; i<gridSize; ++i) {
					//Front
					int A = (i) + (j)*gridSize;
					int B = (i) + (j)*gridSize+gridSize*gridSize+(gridSize-1)*4*(gridSize-2);
					int C = (i) + (j)*(gridSize-1);
					int D = (i) + (j)*(gridSize-1) + (gridSize-1)*(gridSize-1)*5;
					if (j < gridSize - 1 && i < gridSize - 1) {
						AddFace(C,grid, A, A+1, A+gridSize, A+gridSize+1);
						AddFace(D,grid, B+1, B, B+gridSize+1, B+gridSize);
					}
				}
			}

			// Builds the y=0 and y=max strips between layers k and k+1 as rings of 4(G-1) tiles
			// placed after the front tiles; at k=0 and k=G-2 one edge lies in a full G*G layer, so
			// its offsets differ.
			for (int k=0; k<gridSize-1; ++k) {
				for (int i=0; i<gridSize; ++i) {
					//Side
					int A = gridSize*gridSize+i + (k-1)*(gridSize-1)*4;
					int B = gridSize*gridSize+i + (k-1)*(gridSize-1)*4+gridSize*3-4;
					int C = i + k*(gridSize-1)*4 + (gridSize-1)*(gridSize-1);
					int D = i + k*(gridSize-1)*4 + (gridSize-1)*3 + (gridSize-1)*(gridSize-1);
					if (k < gridSize-1 && i < gridSize - 1) {
						if (k == 0) {
							AddFace(C,grid, i+1, i, A + (gridSize-1)*4+1, A + (gridSize-1)*4);
						} else {
							AddFace(C,grid, A+1, A, A + (gridSize-1)*4+1, A + (gridSize-1)*4);
						}
						if (k == gridSize-2) {
							AddFace(D,grid, B, B+1, B+gridSize*gridSize, B+gridSize*gridSize+1);
						} else {
							AddFace(D,grid, B, B+1, B+(gridSize-1)*4, B+(gridSize-1)*4+1);
						}
					}
				}
			}

			// The x=0 and x=max strips fill the alternating middle slots of each ring, C even and
			// D odd, with i standing for the inner row; edges that fall in full G-wide rows or
			// layers use their own offsets.
			for (int k=0; k<gridSize-1; ++k) {
				for (int i=0; i<gridSize-1; ++i) {
					//Top
					int A = gridSize*gridSize+gridSize+(k-1)*(gridSize-1)*4+(i-1)*2;
					int B = gridSize*gridSize+gridSize+(k-1)*(gridSize-1)*4+(i-1)*2+1;
					int C = (gridSize-1)*(gridSize-1)+(gridSize-1) + k*(gridSize-1)*4 + i*2;
					int D = (gridSize-1)*(gridSize-1)+(gridSize-1) + k*(gridSize-1)*4 + i*2+1;
					if (k < gridSize-1 && i < gridSize-1) {
						if (k == 0) {
							if (i == 0) {
								AddFace(C,grid, A-(gridSize-2)*(gridSize-1-i),A-(gridSize-2)*(gridSize-1-i)+gridSize, A+(gridSize-1)*4-gridSize+2, A+(gridSize-1)*4+2);
							} else {
								AddFace(C,grid, A-(gridSize-2)*(gridSize-1-i),A-(gridSize-2)*(gridSize-1-i)+gridSize, A+(gridSize-1)*4, A+(gridSize-1)*4+2);
							}
							if (i == gridSize-2) {
								AddFace(D,grid, B-(gridSize-2)*(gridSize-2-i)+gridSize, B-(gridSize-2)*(gridSize-2-i),B+(gridSize-1)*4+gridSize, B+(gridSize-1)*4);
							} else {
								AddFace(D,grid, B-(gridSize-2)*(gridSize-2-i)+gridSize, B-(gridSize-2)*(gridSize-2-i),B+(gridSize-1)*4+2, B+(gridSize-1)*4);
							}
						} else if (k == gridSize-2) {
							if (i == 0) {
								AddFace(C,grid, A-gridSize+2, A+2, A+(gridSize-1)*4+(gridSize-2)*(i-1), A+(gridSize-1)*4+(gridSize-2)*i+2);
							} else {
								AddFace(C,grid, A, A+2, A+(gridSize-1)*4+(gridSize-2)*(i-1), A+(gridSize-1)*4+(gridSize-2)*i+2);
							}
							if (i == gridSize-2) {
								AddFace(D,grid, B+gridSize, B, B+(gridSize-1)*4+(gridSize-2)*(i+1)+2, B+(gridSize-1)*4+(gridSize-2)*i);
							} else {
								AddFace(D,grid, B+2, B, B+(gridSize-1)*4+(gridSize-2)*(i+1)+2, B+(gridSize-1)*4+(gridSize-2)*i);
							}
						} else {
							if (i == 0) {
								AddFace(C,grid, A-gridSize+2, A+2, A-gridSize+2+(gridSize-1)*4, A+(gridSize-1)*4+2);
							} else {
								AddFace(C,grid, A, A+2, A+(gridSize-1)*4, A+(gridSize-1)*4+2);
							}
							if (i == gridSize-2) {
								AddFace(D,grid, B+gridSize, B, B+(gridSize-1)*4+gridSize, B+(gridSize-1)*4);
							} else {
								AddFace(D,grid, B+2, B, B+(gridSize-1)*4+2, B+(gridSize-1)*4);
							}
						}
					}
				}
			}

			// Must follow every AddFace: it reads each corner's first edgeCount tiles and adds
			// every tile met through a tile's corners to that tile.
			for (int t=0; t<grid.tiles.Count; ++t) {
				for (int e=0; e<grid.tiles[t].edgeCount; ++e) {
					for ( int f=0; f<grid.tiles[t].corners[e].edgeCount; ++f) {
						grid.tiles[t].AddTile( grid.tiles[t].corners[e].tiles[f]);
					}
				}
			}

			return grid;
		}

		private static void AddCorner(int index, int gridSize, TileGrid grid, int x, int y, int z, bool spherized) {
			// Only cube corners, with all three coordinates at 0 or gridSize, join three faces;
			// every other surface point touches four tiles.
			if (x == 0 || x == gridSize) {
				if (y == 0 || y == gridSize) {
					if (z == 0 || z == gridSize) {
						grid.corners[index].edgeCount = 3;
					} else {
						grid.corners[index].edgeCount = 4;
					}
				} else {
					grid.corners[index].edgeCount = 4;
				}
			} else {
				grid.corners[index].edgeCount = 4;
			} 

			if (spherized) {
				// Maps 0..gridSize to -1..1, then applies the cube-to-sphere formula; gridSize 2
				// and point (0,1,2) give v = (-1,0,1) and s = (-0.707,0,0.707).
				Vector3 v = new Vector3(x,y,z) * 2f / gridSize - Vector3.one; 
				float x2 = v.x * v.x;
				float y2 = v.y * v.y;
				float z2 = v.z * v.z;
				Vector3 s;
				s.x = v.x * Mathf.Sqrt(1f - y2 / 2f - z2 / 2f + y2 * z2 / 3f);
				s.y = v.y * Mathf.Sqrt(1f - x2 / 2f - z2 / 2f + x2 * z2 / 3f);
				s.z = v.z * Mathf.Sqrt(1f - x2 / 2f - y2 / 2f + x2 * y2 / 3f); 

				grid.corners[index].vector = s.normalized;
			} else {
				grid.corners[index].vector = new Vector3(x,y,z) * 2f / gridSize - Vector3.one;
			}
		}

		private static void AddFace(int index, TileGrid grid, int a, int b, int c, int d) {
			// The centre is the plain average of four corners and is not renormalised, so on a
			// spherized grid it lies inside the sphere.
			Vector3 centerVector = grid.corners[a].vector + grid.corners[b].vector + grid.corners[c].vector + grid.corners[d].vector;
			grid.tiles[index].vector = centerVector/4;
			grid.tiles[index].corners[0] = grid.corners[a];
			grid.tiles[index].corners[1] = grid.corners[b];
			grid.tiles[index].corners[2] = grid.corners[c];
			grid.tiles[index].corners[3] = grid.corners[d];
			grid.corners[a].AddTile(grid.tiles[index]);
			grid.corners[b].AddTile(grid.tiles[index]);
			grid.corners[c].AddTile(grid.tiles[index]);
			grid.corners[d].AddTile(grid.tiles[index]);
			// A tile on a cube corner shares that corner with two tiles rather than three, so it
			// has 7 neighbours instead of 8.
			if (grid.corners[a].edgeCount == 3 || grid.corners[b].edgeCount == 3 || grid.corners[c].edgeCount == 3 || grid.corners[d].edgeCount == 3) {
				grid.tiles[index].neighbours = 7;
			} else {
				grid.tiles[index].neighbours = 8;
			}
		}
	}
}
