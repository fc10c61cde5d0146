using ObviNo.Geometry;

namespace ObviNo.Minesweeper
{
    /// <summary>
    /// One tile of the grid in play: whether it holds a mine, how many of its neighbours do, and
    /// whether it has been revealed or flagged.
    /// </summary>
    public class MineTile
    {
        public enum State { covered, revealed, flagged }

        private Tile m_Tile;
        private bool m_IsMine;
        private int m_Neighbours;
        private bool m_Revealed;
        private bool m_Flagged;

        public MineTile(Tile tile)
        {
            m_Tile = tile;
        }

        public Tile tile { get { return m_Tile; } }

        public bool IsMine { get { return m_IsMine; } }

        public void SetMine(bool mine)
        {
            m_IsMine = mine;
        }

        /// <summary>
        /// The number of neighbouring mines.
        /// </summary>
        public int Neighbours { get { return m_Neighbours; } set { m_Neighbours = value; } }

        public bool Revealed { get { return m_Revealed; } }

        public void RevealTile()
        {
            m_Revealed = true;
        }

        public bool Flagged { get { return m_Flagged; } set { m_Flagged = value; } }

        /// <summary>
        /// A revealed tile counts as revealed even when it was flagged before.
        /// </summary>
        public State TileState
        {
            get
            {
                if (m_Revealed)
                    return State.revealed;
                if (m_Flagged)
                    return State.flagged;
                return State.covered;
            }
        }
    }
}
