namespace ObviNo.Geometry {
    using System;
    using UnityEngine;

    /// <summary>
    /// Holds one face of the tiling. Neighbour, corner and edge arrays are indexed in parallel by
    /// side where set.
    /// </summary>
    public class Tile {

        int m_Id;
        int m_EdgeCount;
        int m_Neighbours;
        int m_TileIndex;
        Vector3 m_Vector;
        public Tile[] tiles;
        public Corner[] corners;
        public Edge[] edges;

        public Tile (int id, int edgeCount, TileGrid.Shape shape) {
            m_Id = id;
            m_EdgeCount = edgeCount;

            switch (shape) {
                case TileGrid.Shape.triangle:
                    tiles = new Tile[3];
                    corners = new Corner[3];
                    edges = new Edge[3];
                    break;
                case TileGrid.Shape.square:
                    tiles = new Tile[4];
                    corners = new Corner[4];
                    edges = new Edge[4];
                    break;
                case TileGrid.Shape.hexagon:
                    // Only hexagon tiles know their neighbour count at construction. For the other
                    // shapes it stays 0 until set.
                    m_Neighbours = edgeCount;
                    tiles = new Tile[edgeCount];
                    corners = new Corner[edgeCount];
                    edges = new Edge[edgeCount];
                    break;
                default: throw new Exception("Shape: " + shape + " not reconigned.");
            }
        }

        public int id => m_Id;
        public int edgeCount => m_EdgeCount;

        /// <summary>
        /// Setting the count replaces the neighbour array and resets the write index, so AddTile
        /// fills from slot 0 again.
        /// </summary>
        public int neighbours { 
            get => m_Neighbours; 
            set { 
                m_Neighbours = value; 
                tiles = new Tile[value]; 
                m_TileIndex = 0;
            }
        }
        public Vector3 vector { get => m_Vector; set => m_Vector = value; }

        /// <summary>
        /// Adds a neighbour tile to the list of tiles that are connected to this one. 
        /// </summary>
        public void AddTile (Tile tile) {
            if (tile == null)
                throw new NullReferenceException();
            // Self-links and repeated neighbours are ignored, so the same tile can be offered more
            // than once.
            if (tile == this)
                return;
            for (int i = 0; i < m_TileIndex; i++) {
                if (tiles[i] == tile)
                    return;
            }
            tiles[m_TileIndex] = tile;
            m_TileIndex++;
        }

        /// <summary>
        /// Finds the index of tile if it exsists else it returns -1. 
        /// If there are more than one of the same reference tile, tile will return the first indexas of it. 
        /// </summary>
        public int Position (Tile n) {
            // Scans only the first edgeCount slots, so neighbours stored beyond that are not
            // found.
            for (int i = 0; i < edgeCount; i++) {
                if (tiles[i] == n)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Finds the index of Corner if it exsists else it returns -1. 
        /// If there are more than one of the same reference Corner, Corner will return the first indexas of it. 
        /// </summary>
        public int Position (Corner n) {
            for (int i = 0; i < edgeCount; i++) {
                if (corners[i] == n)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Finds the index of Edge if it exsists else it returns -1. 
        /// If there are more than one of the same reference Edge, Edge will return the first indexas of it. 
        /// </summary>
        public int Position (Edge n) {
            for (int i = 0; i < edgeCount; i++) {
                if (edges[i] == n)
                    return i;
            }
            return -1;
        }

        public Quaternion Rotation () {
            // Maps world up onto the tile centre direction, so the tile is oriented with its
            // outward vector as local up.
            return Quaternion.FromToRotation(Vector3.up, m_Vector);
        }

        public Vector3[] LocalVertices () {
            Vector3[] vertices = new Vector3[m_EdgeCount];

            Quaternion rotation = Rotation();
            for (int i = 0; i < m_EdgeCount; i++) {
                // The corner offset from the centre is unrotated into the tile's frame. Corners
                // must be assigned before calling.
                vertices[i] = Quaternion.Inverse(rotation) * (corners[i].vector - m_Vector);
            }

            return vertices;
        }

        public void CalculateTriNeighbours () {
            // Each corner's tile list contains this tile once, giving 3. The two tiles sharing a
            // corner pair are counted twice, giving 3 more. For example, with all corners of 6
            // edges this is 18 - 6 = 12 neighbours.
            m_Neighbours = 
                corners[0].edgeCount +
                corners[1].edgeCount + 
                corners[2].edgeCount - 6;

            tiles = new Tile[m_Neighbours];
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < corners[i].edgeCount; j++) {
                    if (corners[i].tiles[j].id != id) {
                        // The array is filled first-free. A matching id stops the scan, so each
                        // neighbour is stored once.
                        for (int k = 0; k < m_Neighbours; k++) {
                            if (tiles[k] == null) {
                                tiles[k] = corners[i].tiles[j];
                                break;
                            } else if (tiles[k].id == corners[i].tiles[j].id) {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
