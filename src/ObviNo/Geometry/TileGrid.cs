/*
 * Builds the element lists of a tiled closed surface for a tile shape and size level. The
 * constructor computes tile, corner and edge counts from per-shape formulas and fills each list
 * with new objects numbered from 0. No links between elements are made here. CaculateTriNeighbours
 * has every tile derive its neighbours from its corners, so each tile's corners and each corner's
 * tiles must be set first.
 */
namespace ObviNo.Geometry {
    using System.Collections.Generic;
    using ObviNo.Mathematics;

    public class TileGrid {

        /// <summary>
        /// Selects the count formulas and how many edges each created tile and corner gets.
        /// </summary>
        public enum Shape {
            triangle, square, hexagon
        }

        uint m_Size;
        public List<Tile> tiles;
        public List<Corner> corners;
        public List<Edge> edges;

        public TileGrid (uint s, Shape shape) {
            m_Size = s;
            tiles = new List<Tile>();
            corners = new List<Corner>();
            edges = new List<Edge>();

            switch (shape) {
                case Shape.triangle:
                    for (int i = 0; i < TileCount(m_Size, shape); i++) {
                        tiles.Add(new Tile(i, 3, shape));
                    }

                    for (int i = 0; i < CornerCount(m_Size, shape); i++) {
                        // Triangle grids give the first 12 corners five edges and every later
                        // corner six.
                        corners.Add(new Corner(i, i < 12 ? 5 : 6));
                    }

                    for (int i = 0; i < EdgeCount(m_Size, shape); i++) {
                        edges.Add(new Edge(i));
                    }
                    break;
                case Shape.square:
                    for (int i = 0; i < TileCount(m_Size, shape); i++) {
                        tiles.Add(new Tile(i, 4, shape));
                    }

                    for (int i = 0; i < CornerCount(m_Size, shape); i++) {
                        corners.Add(new Corner(i, 4));
                    }

                    for (int i = 0; i < EdgeCount(m_Size, shape); i++) {
                        edges.Add(new Edge(i));
                    }
                    break;
                case Shape.hexagon:
                    for (int i = 0; i < TileCount(m_Size, shape); i++) {
                        // Hexagon grids give the first 12 tiles five edges and every later tile
                        // six, and each corner joins three.
                        tiles.Add(new Tile(i, i < 12 ? 5 : 6, shape));
                    }

                    for (int i = 0; i < CornerCount(m_Size, shape); i++) {
                        corners.Add(new Corner(i, 3));
                    }

                    for (int i = 0; i < EdgeCount(m_Size, shape); i++) {
                        edges.Add(new Edge(i));
                    }
                    break;
                default: throw new System.Exception("Shape: " + shape + " not reconigned.");
            }
        }

        public uint size => m_Size;
        private int TileCount (uint size, Shape shape) {
            switch (shape) {
                case Shape.triangle: return 20 * Maths.Pow(4, size);
                // Six faces of (size+1)² tiles: size 1 gives 24 tiles, 26 corners (1·3·6+8) and 48
                // edges (26·2−4), and 24 − 48 + 26 = 2.
                case Shape.square: return 6 * ((int)size + 1) * ((int)size + 1);
                case Shape.hexagon: return 10 * Maths.Pow(3, size) + 2;
                default: throw new System.Exception("Shape: " + shape + " not reconigned.");
            }
        }

        private int CornerCount (uint size, Shape shape) {
            switch (shape) {
                // Corners and edges follow from the tile count: 20 tiles give 12 corners (20/2+2)
                // and 30 edges (20·3/2).
                case Shape.triangle: return TileCount(size, shape) / 2 + 2;
                case Shape.square: return (int)size * ((int)size + 2) * 6 + 8;
                case Shape.hexagon: return 20 * Maths.Pow(3, size);
                default: throw new System.Exception("Shape: " + shape + " not reconigned.");
            }
        }

        private int EdgeCount (uint size, Shape shape) {
            switch (shape) {
                case Shape.triangle: return TileCount(size, shape) * 3 / 2;
                case Shape.square: return CornerCount(size, shape) * 2 - 4;
                // With p = Maths.Pow(3, size), tiles − edges + corners is (10p + 2) − 30p + 20p =
                // 2 for any p.
                case Shape.hexagon: return 30 * Maths.Pow(3, size);
                default: throw new System.Exception("Shape: " + shape + " not reconigned.");
            }
        }

        public void CaculateTriNeighbours () {
            for (int i = 0; i < tiles.Count; i++) {
                tiles[i].CalculateTriNeighbours();
            }
        }
    }
}
