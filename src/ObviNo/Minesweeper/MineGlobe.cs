/*
 * Runs a minesweeper game on the surface of a globe. CreateNewMineGlobe builds a grid of square,
 * triangle or hexagon tiles and its mesh, and wraps each tile in a MineTile whose list index
 * equals the tile id. Mines are laid on the first Reveal, away from the clicked tile and its
 * neighbours. Neighbour-mine counts go into the mesh's uv4, and each tile's hidden, revealed,
 * flagged or mine look goes into one pixel of a 256x256 mask texture. Revealing a mine starts
 * Detonate, which orders mines by ring distance while ExplotionAnimation plays pooled particles;
 * revealing every blank tile calls Victory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObviNo.Events;
using ObviNo.Generation;
using ObviNo.Geometry;
using MoreMountains.NiceVibrations;

namespace ObviNo.Minesweeper
{

    public class MineGlobe : MonoBehaviour
    {
        /// <summary>
        /// Cast to uint as a subdivision level: triangle grids use the value plus 1 and hexagon
        /// grids the value plus 2. Square grids map it through CubicSize.
        /// </summary>
        public enum GlobeSize { small, medium, large, huge, collosal }
        public enum MineDensity { low, medium, high }
        /// <summary>
        /// A globe is fresh until the first Reveal lays mines, then active, and it ends as exploded
        /// or victory.
        /// </summary>
        public enum GlobeState { fresh, active, exploded, victory }

        [SerializeField] private ParticleSystem prefab;
        [SerializeField] private ParticleSystem[] fireWorks;

        /// <summary>
        /// Mines detonated per second. Together with explotionDuration it sets the pool size in
        /// Awake.
        /// </summary>
        [SerializeField] private float explotionRate = 20f;
        [SerializeField] private float explotionDuration = 1f;

        private GlobeState m_State;

        private int m_Revealed;
        /// <summary>
        /// Tile count minus mine count, set when mines are laid. Victory comes once m_Revealed
        /// reaches it.
        /// </summary>
        private int m_Blanks;
        private int m_Flagged;
        private int m_MineCount;

        /// <summary>
        /// Tile ids of the mines, in the order they were laid. GetMines returns this array itself.
        /// </summary>
        private int[] m_MineList;

        private float m_Scale = 100f;
        private TileGrid.Shape m_Shape = TileGrid.Shape.hexagon;
        private GlobeSize m_Size = GlobeSize.medium;
        private MineDensity m_Density = MineDensity.medium;

        /// <summary>
        /// Index i holds the tile whose id is i, because the grid's tiles are sorted by id before
        /// they are wrapped. Every lookup by id relies on this.
        /// </summary>
        private List<MineTile> m_Tiles;

        private Mesh m_Mesh;

        /// <summary>
        /// Mask with one pixel per tile id at (id % 256, id / 256), so up to 65536 tiles fit. Each
        /// state colour below sets a different single channel.
        /// </summary>
        private Texture2D m_Color;
        private static readonly Color hidenColor = new Color(1, 0, 0, 0);
        private static readonly Color revealedColor = new Color(0, 1, 0, 0);
        private static readonly Color markedColor = new Color(0, 0, 1, 0);
        private static readonly Color mineColor = new Color(0, 0, 0, 1);

        private ParticleSystem[] m_ExplotionPool;
        private int m_PoolSize;
        private IEnumerator m_Detonation;
        private IEnumerator m_ExplotionAnimation;
        /// <summary>
        /// Filled by Detonate and read by ExplotionAnimation while both coroutines run.
        /// </summary>
        private List<int> m_ExplotionOrder;


        //properties
        //*********************************************************************

        public GlobeState State { get { return m_State; } }

        public int Flagged { get { return m_Flagged; } }

        public int MineCount { get { return m_MineCount; } }

        public int[] GetMines()
        {
            return m_MineList;
        }

        public float Scale { get { return m_Scale; } }

        public TileGrid.Shape TileShape { get { return m_Shape; } set { m_Shape = value; } }

        public GlobeSize Size { get { return m_Size; } set { m_Size = value; } }

        public MineDensity Density { get { return m_Density; } set { m_Density = value; } }

        //Setup
        //*********************************************************************

        private void Awake()
        {
            // With the defaults, 1 s × 20 per second gives 20 particle systems. They are reused in
            // turn, so at most that many explosions show at once.
            m_PoolSize = Mathf.CeilToInt(explotionDuration * explotionRate);
            m_ExplotionPool = new ParticleSystem[m_PoolSize];
            for (int i = 0; i < m_PoolSize; i++)
            {
                // Parented to the globe, so ExplodeMine can place them by the tile's local vector.
                m_ExplotionPool[i] = Instantiate(prefab, transform);
            }
        }


        /// <summary>
        /// Must run before any Reveal or Flag. The detonation and fireworks from a previous game
        /// are stopped first so they cannot paint over the new mask.
        /// </summary>
        public void CreateNewMineGlobe()
        {
            //initialize tilegrid
            StopDetonation();
            StopFireworks();

            m_State = GlobeState.fresh;
            m_Revealed = 0;
            m_Blanks = 0;
            m_Flagged = 0;
            m_Tiles = new List<MineTile>();

            TileGrid tg;
            switch (m_Shape)
            {
                case TileGrid.Shape.square:

                    // For square grids the count is rounded to a whole number of fives. For
                    // example, 600 tiles at medium density gives round(600/30) × 5 = 100 mines.
                    tg = CreateCubicTileGrid.CubicGrid(CubicSize(), GameControl.Instance.SpherizedCube);
                    switch (m_Density)
                    {
                        case MineDensity.low:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 45f)*5;
                            break;
                        case MineDensity.medium:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 30f)*5;
                            break;
                        case MineDensity.high:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 25f)*5;
                            break;
                    }

                    break;

                case TileGrid.Shape.triangle:

                    
                    // Small to collosal gives subdivision levels 1 to 5.
                    tg = CreateSubdevidedIcosTileGrid.NewGrid((uint)m_Size + 1);
                    tg.CaculateTriNeighbours();
                    switch (m_Density)
                    {
                        case MineDensity.low:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 10f);
                            break;
                        case MineDensity.medium:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 6f);
                            break;
                        case MineDensity.high:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 4f);
                            break;
                    }

                    break;

                case TileGrid.Shape.hexagon:

                    // Small to collosal gives levels 2 to 6.
                    tg = CreateIcosTileGrid.NewGrid((uint)m_Size + 2);
                    switch (m_Density)
                    {
                        case MineDensity.low:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 6f);
                            break;
                        case MineDensity.medium:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 4f);
                            break;
                        case MineDensity.high:
                            m_MineCount = Mathf.RoundToInt(tg.tiles.Count / 3.5f);
                            break;
                    }
                    break;

                default:

                    throw new System.Exception("not a valid shape");

            }

            //sort the list
            tg.tiles.Sort((a, b) => a.id.CompareTo(b.id));

            //contract the grid to make a mesh
            switch (m_Shape)
            {
                case TileGrid.Shape.square:

                    m_Mesh = GridMesh.SubdevidedCubicMesh(tg, GameControl.Instance.SpherizedCube);

                    break;

                case TileGrid.Shape.triangle:

                    m_Mesh = GridMesh.SubdevidedIcosoheadronMesh(tg);

                    break;

                case TileGrid.Shape.hexagon:

                    m_Mesh = GridMesh.IcosohedralDevidedMesh(tg);

                    break;

                default:

                    throw new System.Exception("not a valid shape");

            }

            // The same mesh is used for drawing and for collision.
            GetComponent<MeshFilter>().mesh = m_Mesh;
            GetComponent<MeshCollider>().sharedMesh = m_Mesh;
            transform.localScale = Vector3.one * m_Scale;

            // A new mask is built for each game, with every tile drawn as hidden.
            SetMask();

            for (int i = 0; i < tg.tiles.Count; i++)
            {
                MineTile m = new MineTile(tg.tiles[i]);
                m_Tiles.Add(m);
            }
        }

        private void SetMask()
        {
            // No mipmaps, so each tile's pixel stays separate and is not averaged with its
            // neighbours.
            m_Color = new Texture2D(256, 256, TextureFormat.RGBA32, false);
            GetComponent<MeshRenderer>().material.mainTexture = m_Color;

            for (int i = 0; i < 256; i++)
            {
                for (int j = 0; j < 256; j++)
                    m_Color.SetPixel(i, j, hidenColor);
            }

            // SetPixel only changes the CPU copy. Apply uploads it so the renderer sees it.
            m_Color.Apply();
        }

        /// <summary>
        /// Rebuilds the grid from the saved settings, so m_MineCount comes from the density again
        /// and not from the saved list. For a game that had started, saved mines are laid before
        /// states are replayed, so counts and neighbour numbers exist before Reveal runs.
        /// </summary>
        public void LoadSnapshot(Snapshot snap)
        {
            transform.rotation = snap.rotation;
            m_Shape = snap.shape;
            m_Size = snap.size;
            m_Density = snap.density;
            CreateNewMineGlobe();

            if (snap.state != GlobeState.fresh)
            {
                LayMines(snap.mines);
                SetStates(snap.tileStates);
            }
        }

        /// <summary>
        /// The result is indexed by tile id, which is the order SetStates expects.
        /// </summary>
        public MineTile.State[] GetStates()
        {
            MineTile.State[] states = new MineTile.State[m_Tiles.Count];

            for (int i = 0; i < m_Tiles.Count; i++)
            {
                states[i] = m_Tiles[i].TileState;
            }

            return states;
        }

        public void SetStates(MineTile.State[] states)
        {
            // Set before replaying. Reveal on a fresh globe would otherwise lay a new random
            // minefield.
            m_State = GlobeState.active;

            // On a length mismatch the error is logged, the state stays active and all tiles stay
            // covered.
            if (states.Length != m_Tiles.Count)
                Debug.LogError("Tile data does not match saved settings");
            else
            {
                for (int i = 0; i < m_Tiles.Count; i++)
                {
                    switch (states[i])
                    {
                        case MineTile.State.covered:

                            break;

                        case MineTile.State.revealed:

                            // Goes through the normal reveal path, so m_Revealed, the flood fill
                            // and the mask are rebuilt as in play.
                            Reveal(i);

                            break;

                        case MineTile.State.flagged:

                            // Flag toggles, so a tile that is still covered becomes flagged and
                            // m_Flagged is counted up.
                            Flag(i);

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// m_Blanks uses m_MineCount, not the length of the saved list.
        /// </summary>
        private void LayMines(int[] mines)
        {
            m_MineList = mines;
            m_Blanks = m_Tiles.Count - m_MineCount;
            for (int i = 0; i < mines.Length; i++)
            {
                m_Tiles[mines[i]].SetMine(true);
            }
            UpdateMeshUV();
        }

        /// <summary>
        /// Keeps the first click safe: the clicked tile and all its neighbours are placed at the
        /// front of a permutation, and only the shuffled rest can become mines. The grid needs at
        /// least m_MineCount tiles beyond the avoided ones.
        /// </summary>
        private void LayMines(int origen)
        {
            if (m_State != GlobeState.fresh)
                throw new System.Exception("Trying to lay mines on an existing minefield! Please make sure the globe is fresh.");

            List<int> avoid = new List<int>();
            avoid.Add(origen);
            m_Blanks = m_Tiles.Count - m_MineCount;

            for (int n = 0; n < m_Tiles[origen].tile.neighbours; n++)
            {
                avoid.Add(m_Tiles[origen].tile.tiles[n].id);
            }

            // Sorted distinct ids satisfy avoid[i] >= i, so each swap below only touches slot i
            // and a slot not yet filled. For example, avoid [0,2,9] leaves order starting 0,2,9.
            avoid.Sort();

            int[] order = new int[m_Tiles.Count];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            for (int i = 0; i < avoid.Count; i++)
            {
                int temp = order[i];
                order[i] = avoid[i];
                order[avoid[i]] = temp;
            }
            // Partial Fisher–Yates shuffle of everything after the avoided prefix.
            for (int i = avoid.Count; i < order.Length; i++)
            {
                int temp = order[i];
                int rand = Random.Range(i, order.Length);
                order[i] = order[rand];
                order[rand] = temp;
            }

            m_MineList = new int[m_MineCount];

            int start = avoid.Count;

            // The first m_MineCount entries after the prefix become mines.
            for (int i = avoid.Count; i < m_MineCount + start; i++)
            {
                m_Tiles[order[i]].SetMine(true);
                m_MineList[i - avoid.Count] = order[i];
                // Logs the tile id and position if an avoided tile was picked.
                if (avoid.Contains(order[i]))
                {
                    Debug.Log(order[i]);
                    Debug.Log(i);
                }
            }

            UpdateMeshUV();
        }

        /// <summary>
        /// Writes each tile's neighbour-mine count into uv4 on all of that tile's vertices. The
        /// vertex layout assumed is 4 per square tile, 3 per triangle, and for hexagon grids 5 for
        /// each of the first 12 tiles (vertices 0–59) and 6 for each later tile, starting at 60.
        /// </summary>
        private void UpdateMeshUV()
        {
            // Mesh.uv4 returns a copy, so the edited array is assigned back at the end.
            Vector2[] uv = m_Mesh.uv4;
            for (int i = 0; i < m_Tiles.Count; i++)
            {

                int neighbours = m_Tiles[i].IsMine ? 0 : NeighbourMines(m_Tiles[i]);
                m_Tiles[i].Neighbours = neighbours;
                // Picks a cell centre in a 4x4 atlas. For example, a count of 6 gives (2,1)/4 +
                // 0.125 = (0.625, 0.375). Mines always use cell 0.
                Vector2 loc = new Vector2(neighbours % 4, neighbours / 4) / 4+ new Vector2(0.125f,0.125f);
                switch (m_Shape)
                {
                    case TileGrid.Shape.square:
                        for (int j = 0; j < 4; j++)
                        {
                            uv[i * 4 + j] = loc;
                        }
                        break;
                    case TileGrid.Shape.triangle:
                        for (int j = 0; j < 3; j++)
                        {
                            uv[i * 3 + j] = loc;
                        }
                        break;
                    case TileGrid.Shape.hexagon:
                        if (i < 12)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                uv[i * 5 + j] = loc;
                            }
                        }
                        else
                        {
                            for (int j = 0; j < 6; j++)
                            {
                                uv[(i - 12) * 6 + j + 60] = loc;
                            }
                        }
                        break;
                    default:
                        throw new System.Exception("invalid shape");
                }
            }

            m_Mesh.uv4 = uv;
        }

        /// <summary>
        /// Counts neighbours through their ids in m_Tiles, because the grid's own tiles do not
        /// carry mine flags.
        /// </summary>
        private int NeighbourMines(MineTile mine)
        {
            int n = 0;
            for (int i = 0; i < mine.tile.neighbours; i++)
            {
                if (m_Tiles[mine.tile.tiles[i].id].IsMine)
                    n++;
            }
            return n;
        }

        public MineTile.State GetTileState(int tile)
        {
            return m_Tiles[tile].TileState;
        }

        /// <summary>
        /// The first reveal lays mines around the tile and activates the game. Flagged tiles are
        /// ignored. A mine starts detonation only once, and a blank tile flood-fills, then uploads
        /// the mask once.
        /// </summary>
        public void Reveal(int tile)
        {
            if (m_State == GlobeState.fresh)
            {
                LayMines(tile);
                m_State = GlobeState.active;
            }

            if (!m_Tiles[tile].Flagged)
            {
                if (m_Tiles[tile].IsMine)
                {
                    m_Tiles[tile].RevealTile();
                    if (m_State != GlobeState.exploded)
                    {
                        m_Detonation = Detonate(tile);
                        StartCoroutine(m_Detonation);
                    }
                }
                else
                {
                    CheckTile(tile);
                    m_Color.Apply();
                }
            }
            // After a mine the state is exploded, so this check cannot declare victory.
            if (m_Revealed >= m_Blanks && m_State == GlobeState.active)
            {
                Victory();
            }
        }

        /// <summary>
        /// Chording: on a revealed tile with at least as many flagged neighbours as adjacent mines,
        /// for example 2 flags around a "2", the tile and every neighbour are revealed. A misplaced
        /// flag therefore sets off the mine it failed to mark.
        /// </summary>
        public void RevealArea(int tile)
        {
            if (!m_Tiles[tile].Flagged && m_Tiles[tile].Revealed && CountFlags(m_Tiles[tile].tile.tiles) >= NeighbourMines(m_Tiles[tile]))
            {
                Reveal(tile);
                for (int i = 0; i < m_Tiles[tile].tile.neighbours; i++)
                {
                    Reveal(m_Tiles[tile].tile.tiles[i].id);
                }
            }

            if (m_Revealed >= m_Blanks && m_State == GlobeState.active)
            {
                Victory();
            }
        }

        private int CountFlags(Tile[] tiles)
        {
            int n = 0;
            for (int i = 0; i < tiles.Length; i++)
            {
                if (m_Tiles[tiles[i].id].Flagged)
                    n++;
            }
            return n;
        }

        /// <summary>
        /// Recursive flood fill. Tiles already revealed stop it, and tiles with zero neighbour
        /// mines spread it to all their neighbours. The caller uploads the mask.
        /// </summary>
        private void CheckTile(int id)
        {
            if (!m_Tiles[id].Revealed)
            {
                m_Tiles[id].RevealTile();
                m_Revealed++;
                m_Color.SetPixel(id % 256, id / 256, revealedColor);
                if (m_Tiles[id].Neighbours == 0)
                {
                    for (int i = 0; i < m_Tiles[id].tile.neighbours; i++)
                    {
                        CheckTile(m_Tiles[id].tile.tiles[i].id);
                    }
                }
            }
        }

        //**********************************************************
        //game end states
        //**********************************************************

        void Victory()
        {
            // Setting the state first stops later Reveal calls from calling Victory again.
            m_State = GlobeState.victory;
            EventManager.Victory();
            GameControl.Instance.RecordGame(true, m_Shape, m_Size, m_Density);
            StartFirworks();
        }

        void StartFirworks()
        {
            for (int i = 0; i < fireWorks.Length; i++)
            {
                fireWorks[i].Play();
            }
        }

        void StopFireworks()
        {
            for (int i = 0; i < fireWorks.Length; i++)
            {
                fireWorks[i].Stop();
                fireWorks[i].Clear();
            }
        }

        /// <summary>
        /// Records the loss, then does a breadth-first search outward from the mine that was hit
        /// and appends mines to m_ExplotionOrder ring by ring. It yields every few expansions so
        /// large globes spread the work over frames, while ExplotionAnimation, started here, plays
        /// mines as they are queued.
        /// </summary>
        IEnumerator Detonate(int initiated)
        {
            if (GameControl.Instance.HapticFeedback == true)
            {
                MMVibrationManager.Haptic(HapticTypes.Failure);
            }

            m_State = GlobeState.exploded;
            EventManager.Defeat();
            GameControl.Instance.RecordGame(false, m_Shape, m_Size, m_Density);

            //find the order in which to explode mines, rings from initial mine
            int?[] distanceList = new int?[m_Tiles.Count];
            List<int> nextCheck = new List<int>();
            m_ExplotionOrder = new List<int>();
            nextCheck.Add(initiated);
            m_ExplotionOrder.Add(initiated);

            distanceList[initiated] = 0;

            // Effects shrink as the tile count grows. For example, 400 tiles gives a scale of 3/20
            // = 0.15.
            Vector3 scale = Vector3.one / Mathf.Sqrt(m_Tiles.Count) * 3;
            for (int i = 0; i < m_ExplotionPool.Length; i++)
            {
                m_ExplotionPool[i].transform.localScale = scale;
            }

            m_ExplotionAnimation = ExplotionAnimation();
            StartCoroutine(m_ExplotionAnimation);

            int expanded = 0;
            int distance = 1;

            // Runs until every mine is queued, with distanceList marking tiles already reached so
            // each is queued once.
            while (m_ExplotionOrder.Count < m_MineCount)
            {
                List<int> next = new List<int>();

                for (int i = 0; i < nextCheck.Count; i++)
                {
                    expanded++;
                    for (int n = 0; n < m_Tiles[nextCheck[i]].tile.neighbours; n++)
                    {
                        int id = m_Tiles[nextCheck[i]].tile.tiles[n].id;
                        if (distanceList[id] == null)
                        {
                            distanceList[id] = distance;
                            next.Add(id);
                            if (m_Tiles[id].IsMine)
                            {
                                m_ExplotionOrder.Add(id);
                            }
                        }
                    }
                    // Yields after every 11 tiles expanded.
                    if (expanded > 10)
                    {
                        expanded = 0;
                        yield return null;
                    }
                }
                distance++;

                nextCheck = next;

                // Shuffles the new frontier, so the next ring's mines are found, and queued, in
                // random order and not in neighbour order.
                for (int i = 0; i < nextCheck.Count; i++)
                {
                    int temp = nextCheck[i];
                    int rand = Random.Range(i, nextCheck.Count);
                    nextCheck[i] = nextCheck[rand];
                    nextCheck[rand] = temp;
                }
            }
        }

        /// <summary>
        /// Detonates with no ring order: the mine that was hit goes first and the others follow in
        /// random order at explotionRate.
        /// </summary>
        IEnumerator DetonateRandom(int initiated)
        {
            m_State = GlobeState.exploded;
            EventManager.Defeat();
            GameControl.Instance.RecordGame(false, m_Shape, m_Size, m_Density);

            int poolIndex = 0;
            float elapsedTime = 0f;

            int[] randomMineOrder = new int[m_MineCount];
            // Copies the mine list with the mine that was hit swapped into slot 0. For example,
            // mines [4,9,7] hit at 7 give [7,9,4].
            for (int i = 0; i < m_MineCount; i++)
            {
                if (m_MineList[i] == initiated)
                {
                    randomMineOrder[i] = m_MineList[0];
                    randomMineOrder[0] = initiated;
                }
                else
                {
                    randomMineOrder[i] = m_MineList[i];
                }
            }

            // Shuffles from index 1 so the mine that was hit stays first.
            for (int i = 1; i < m_MineCount; i++)
            {
                int temp = randomMineOrder[i];
                int rand = Random.Range(i, m_MineCount);
                randomMineOrder[i] = randomMineOrder[rand];
                randomMineOrder[rand] = temp;
            }

            Vector3 scale = Vector3.one / Mathf.Sqrt(m_Tiles.Count) * 2;
            for (int i = 0; i < m_ExplotionPool.Length; i++)
            {
                m_ExplotionPool[i].transform.localScale = scale;
            }

            int index = 0;
            while (index < m_MineCount)
            {
                // Mine number i fires once elapsed time reaches i / explotionRate. At 20 per
                // second, index 10 fires at 0.5 s. Several may fire in one frame because the else
                // branch does not yield.
                if (index / explotionRate > elapsedTime)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    ExplodeMine(randomMineOrder[index], poolIndex);
                    poolIndex++;
                    if (poolIndex >= m_PoolSize)
                    {
                        poolIndex = 0;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Same pacing as DetonateRandom, but it reads Detonate's growing list and waits a frame
        /// whenever it gets ahead of it.
        /// </summary>
        IEnumerator ExplotionAnimation()
        {
            int poolIndex = 0;
            float elapsedTime = 0f;
            int index = 0;
            while (index < m_MineCount)
            {
                if (index >= m_ExplotionOrder.Count)
                {
                    yield return null;
                }
                else if (index / explotionRate > elapsedTime)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    ExplodeMine(m_ExplotionOrder[index], poolIndex);
                    // Round-robin over the pool, so a new explosion restarts the oldest particle
                    // system.
                    poolIndex++;
                    if (poolIndex >= m_PoolSize)
                    {
                        poolIndex = 0;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Marks the tile as a mine in the mask, then moves a pooled system to the tile's local
        /// position, turns its up axis along the tile's vector and replays it.
        /// </summary>
        void ExplodeMine(int index, int pool)
        {
            m_ExplotionPool[pool].Stop();
            m_Color.SetPixel(index % 256, index / 256, mineColor);
            m_ExplotionPool[pool].transform.localPosition = m_Tiles[index].tile.vector;
            m_ExplotionPool[pool].transform.localRotation = Quaternion.FromToRotation(Vector3.up, m_Tiles[index].tile.vector);
            m_ExplotionPool[pool].Play();
            m_Color.Apply();
        }

        /// <summary>
        /// Null checks cover the first game, when no coroutine has started yet.
        /// </summary>
        void StopDetonation()
        {
            if (m_Detonation != null)
                StopCoroutine(m_Detonation);
            if (m_ExplotionAnimation != null)
                StopCoroutine(m_ExplotionAnimation);
            for (int i = 0; i < m_PoolSize; i++)
            {
                m_ExplotionPool[i].Stop();
                m_ExplotionPool[i].Clear();
            }
        }

        /// <summary>
        /// Only covered tiles can be flagged. Each call toggles the flag and keeps m_Flagged, read
        /// through Flagged, in step.
        /// </summary>
        public void Flag(int tile)
        {
            if (!m_Tiles[tile].Revealed)
            {
                m_Tiles[tile].Flagged = !m_Tiles[tile].Flagged;

                if (m_Tiles[tile].Flagged)
                {
                    m_Flagged++;
                    m_Color.SetPixel(tile % 256, tile / 256, markedColor);
                }
                else
                {
                    m_Flagged--;
                    m_Color.SetPixel(tile % 256, tile / 256, hidenColor);
                }
                m_Color.Apply();
                if (GameControl.Instance.HapticFeedback == true)
                {
                    MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                }
            }
        }
        /// <summary>
        /// Grid size passed to the square grid builder for each GlobeSize.
        /// </summary>
        private uint CubicSize()
        {
            switch (m_Size)
            {
                case GlobeSize.small:
                    return 4;
                case GlobeSize.medium:
                    return 6;
                case GlobeSize.large:
                    return 9;
                case GlobeSize.huge:
                    return 19;
                case GlobeSize.collosal:
                    return 35;
                default:
                    throw new System.Exception("invalid size");
            }
        }

        /// <summary>
        /// For square grids, gives the distance from the centre to the cube's surface in a world
        /// direction. The direction is first turned into the globe's local frame. For example, a
        /// direction (1,1,1)/√3 gives √3 × m_Scale. Other shapes use the constant m_Scale.
        /// </summary>
        public float GetRadius(Vector3 direction)
        {
            if (m_Shape == TileGrid.Shape.square)
            {
                direction.Normalize();
                direction = Quaternion.Inverse(transform.rotation) * direction;
                return (1f / Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y), Mathf.Abs(direction.z))) * m_Scale;
            }
            else
            {
                return m_Scale;
            }
        }
    }
}
