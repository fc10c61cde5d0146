using UnityEngine;

namespace ObviNo.Geometry
{
    /// <summary>
    /// A "corner" connects to 3 or sometimes five edges
    /// </summary>
    public class Corner
    {
        private int m_Id;
        private Vector3 m_Vector;
        private int m_Edges;
        private int m_TileIndex;

        //Data fields
        public Tile[] tiles = new Tile[3];
        public Corner[] corners = new Corner[3];
        public Edge[] edges = new Edge[3];

        /// <summary>
        /// Replaces the default three-slot arrays so that every array has exactly edgeCount slots,
        /// which is the bound the Position loops use.
        /// </summary>
        public Corner(int id, int edgeCount)
        {
            m_Id = id;
            m_Edges = edgeCount;
            this.corners = new Corner[edgeCount];
            this.edges = new Edge[edgeCount];
            this.tiles = new Tile[edgeCount];
        }

        /// <summary>
        /// identifier for the corner
        /// </summary>
        public int id
        {
            get { return m_Id; }
        }
        /// <summary>
        /// unity 3D vector point of the corner. Each one has one.
        /// </summary>
        public Vector3 vector
        {
            get { return m_Vector; }
            set { m_Vector = value; }
        }
        /// <summary>
        /// Amount of edges belonging to this corner
        /// </summary>
        public int edgeCount
        {
            get
            {
                return m_Edges;
            }
            // Reassigning edgeCount drops all existing tile, corner and edge links and restarts
            // AddTile at slot 0.
            set
            {
                m_Edges = value;
                this.tiles = new Tile[value];
                this.corners = new Corner[value];
                this.edges = new Edge[value];
                m_TileIndex = 0;
            }
        }

        /// <summary>
        /// finds the position of a tile in this corner
        /// </summary>
        /// <param name="n">Tile to find</param>
        /// <returns>index of the position of Tile n in this corner, -1 if not</returns>
        public int Position(Tile n)
        {
            for (var i = 0; i < edgeCount; i++)
            {
                if (tiles[i] == n)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// gets the ids of two of the given corners, skipping the first one not attached to this corner
        /// </summary>
        /// <param name="corners">array of corners to check agaisnt</param>
        /// <returns>array of two corner ids from "corners"</returns>
        public int[] TriContains(Corner[] corners)
        {
            // corners[0] is a Corner, so this calls the Corner overload and searches the linked
            // corners, not the tiles.
            if (Position(corners[0]) == -1)
            {
                return new int[] { corners[1].id, corners[2].id };
            }
            else if (Position(corners[1]) == -1)
            {
                return new int[] { corners[0].id, corners[2].id };
            }
            else
            {
                return new int[] { corners[0].id, corners[1].id };
            }
        }
        /// <summary>
        /// Gets the position of a corner n, if it is attached to this one.
        /// </summary>
        /// <param name="n">the corner to search for</param>
        /// <returns>position of corner n, or -1 if not in this one</returns>
        public int Position(Corner n)
        {
            for (var i = 0; i < edgeCount; i++)
            {
                if (corners[i] == n)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Finds the index of edge n in this corner
        /// </summary>
        /// <param name="n">Edge to find</param>
        /// <returns>Index of Edge n, -1 if not present</returns>
        public int Position(Edge n)
        {
            for (var i = 0; i < edgeCount; i++)
            {
                if (edges[i] == n)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Adds a Tile connection to this corner. 
        /// THIS MUST BE CALLED FOR EVERY TILE IN THE TILE GRID
        /// </summary>
        /// <param name="tile">tile to add</param>
        public void AddTile(Tile tile)
        {
            tiles[m_TileIndex] = tile;
            m_TileIndex++;
        }
    }
}
