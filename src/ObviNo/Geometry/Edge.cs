using UnityEngine;

namespace ObviNo.Geometry
{
    /// <summary>
    /// An Edge is just a holder for the two tiles and two corners related to it. Mostly used for tileGrid generation 
    /// </summary>
    public class Edge
    {
        /// <summary>
        /// Set only in the constructor; the id property makes it read-only.
        /// </summary>
        private int m_Id;

        //Data Fields
        public Tile[] tiles = new Tile[2];
        public Corner[] corners = new Corner[2];

        public Edge(int id)
        {
            m_Id = id;
        }
        /// <summary>
        /// Gets edge's id
        /// </summary>
        public int id
        {
            get { return m_Id; }
        }
    }
}
