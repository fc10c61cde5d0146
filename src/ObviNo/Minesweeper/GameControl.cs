/*
 * Central game singleton that tracks lives, timing, settings and per-board statistics, saving them
 * to three files under Application.persistentDataPath: statistics and the current game via
 * BinaryFormatter, and preferences as JSON. Start loads preferences, then the saved game, then
 * statistics, with blockStats raised so the loading itself records and writes nothing. Lives
 * refill over time in Update up to three and are spent by RequestLife. Once the store reports
 * premium through EnablePremium, lives are refilled and no longer spent. Game time accumulates
 * only while the globe is active and feeds RecordGame's best-time check.
 */
using System;
using System.Globalization;
using ObviNo.Geometry;
using ObviNo.Monetization;
using ObviNo.Generation;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

namespace ObviNo.Minesweeper {
/*******************************************************************************
 * Player Progress Data Structures
*******************************************************************************/

	[Serializable]
	public struct Snapshot {
		public int[] mines;
		public MineGlobe.GlobeState state;
		public MineTile.State[] tileStates;
		public TileGrid.Shape shape;
		public MineGlobe.GlobeSize size;
		public MineGlobe.MineDensity density;
		public float time;
		public Quaternion rotation;
		/// <summary>
		/// Everything SaveGameState captures from the globe and this object; LoadGameState hands it
		/// back through globe.LoadSnapshot and restores the time from it.
		/// </summary>
		public Snapshot(
			MineGlobe.GlobeState state,
         	int[] mines,
         	MineTile.State[] tileStates,
         	TileGrid.Shape shape,
         	MineGlobe.GlobeSize size,
         	MineGlobe.MineDensity density,
         	float time,
         	Quaternion rotation) {
             	this.state = state;
        		this.mines = mines;
        		this.tileStates = tileStates;
        		this.shape = shape;
        		this.size = size;
        		this.density = density;
        		this.time = time;
        		this.rotation = rotation;
		}
	}

	[Serializable]
	public struct Prefrences {
		public uint lives;
		public bool doubleTapMode;
		public bool twoFingerMode;
		public bool showHints;
		public bool gameLossWarning;
		public bool premiumMode;
		/// <summary>
		/// Next refill moment as invariant-culture text, which LoadGamePrefrences parses back with
		/// the same culture.
		/// </summary>
		public string nextLife;
		public bool batterySaver;
		public bool hapticFeedback;
		public bool spherizedCube;
		public Prefrences(
			uint lives,
			bool doubleTapMode,
			bool twoFingerMode,
			bool showHints,
			bool gameLossWarning,
			bool premiumMode,
			string nextLife,
			bool batterySaver,
			bool hapticFeedback,
			bool spherizedCube) {
				this.lives = lives;
				this.doubleTapMode = doubleTapMode;
				this.twoFingerMode = twoFingerMode;
				this.showHints = showHints;
				this.gameLossWarning = gameLossWarning;
				this.premiumMode = premiumMode;
				this.nextLife = nextLife;
				this.batterySaver = batterySaver;
				this.hapticFeedback = hapticFeedback;
				this.spherizedCube = spherizedCube;
			}
	}

	[Serializable]
	public struct Statistics {
		//shape, size, density
		public int[,,] games;
		/// <summary>
		/// Best winning time in whole seconds; null means no win has been recorded since creation
		/// or the last ResetStats.
		/// </summary>
		public int?[,,] times;
		//shape, size, density
		public int[,,] wins;
		/// <summary>
		/// Current win streak, cleared on a loss; alltimeConsecutive keeps the longest streak.
		/// </summary>
		public int[,,] consecutive;
		public int[,,] alltimeConsecutive;
		public Statistics(int shapes, int sizes, int densities) {
			games = new int[shapes,sizes,densities];
			times = new int?[shapes,sizes,densities];
			wins = new int[shapes,sizes,densities];
			consecutive = new int[shapes,sizes,densities];
			alltimeConsecutive = new int[shapes,sizes,densities];
		}
		public Statistics(int[,,] games, int?[,,] times, int[,,] wins, int[,,] consecutive, int[,,] alltimeConsecutive) {
			this.games = games;
			this.times = times;
			this.wins = wins;
			this.consecutive = consecutive;
			this.alltimeConsecutive = alltimeConsecutive;
		}
	}


/*******************************************************************************
 * Game Control Class
*******************************************************************************/

	[RequireComponent(typeof(MineGlobe))]
	public class GameControl : Singleton<GameControl> {

		/// <summary>
		/// Minutes between life refills (used with AddMinutes); gracePeriod below is in seconds
		/// (used with AddSeconds).
		/// </summary>
		[SerializeField] private double lifeRefreshDelay = 60;
		[SerializeField] private double gracePeriod = 120;

		[SerializeField] private UIControl userInterface;
		[SerializeField] private GameObject addsButton;

		private MineGlobe globe;
		/// <summary>
		/// Dimensions are shapes, sizes and densities, so the enum values cast to int for indexing
		/// must stay within 3, 5 and 3.
		/// </summary>
		private Statistics m_Stats = new Statistics(3,5,3);
		private Purchaser m_Store;
		/// <summary>
		/// Lives never exceed 3: AddLife, Update and LoadGamePrefrences all cap at that value, and
		/// EnablePremium sets it.
		/// </summary>
		private uint m_Lives = 3;
		private float m_Time;
		/// <summary>
		/// While true, SaveGameStats, SaveGameState and RecordGame return at once, so reloading a
		/// game neither writes files nor counts a result.
		/// </summary>
		private bool blockStats = false;
		private bool m_ShowHints = true;
		private bool m_DoubleTapMode = false;
		private bool m_TwoFingerMode = false;
		private bool m_GameLossWarning = true;
		private bool m_BatterySaver = false;
		private bool m_HapticFeedback = true;
		private bool m_PremiumMode = false;
		private bool m_PremiumModeStore = false;
		private bool m_SpherizedCube = false;
		private DateTime m_NextLife;
		private DateTime m_GracePeriod;
		/// <summary>
		/// Captured in Awake, before Start can halve the resolution, so BatterySaverMode has the
		/// full size to restore.
		/// </summary>
		private Resolution m_ScreenSize;

		protected GameControl() {}

		public UIControl UserInterface {get {return userInterface;}}
		public Purchaser Store {get {return m_Store;}}
		public float GameTime {get {return m_Time;}}
		public uint Lives {get {return m_Lives;}}
		public bool DoubleTapMode {
			get {return m_DoubleTapMode;}
			set {m_DoubleTapMode = value;}
		}
		public bool TwoFingerMode {
			get {return m_TwoFingerMode;}
			set {m_TwoFingerMode = value;}
		}
		public bool ShowLossWarning {
			get {return m_GameLossWarning;}
			set {m_GameLossWarning = value;}
		}
		public bool BatterySaver {get {return m_BatterySaver;}}
		public bool HapticFeedback {
			get {return m_HapticFeedback;} 
			set {m_HapticFeedback = value;}
		}
		public bool SpherizedCube {get {return m_SpherizedCube;}}
		public void ResetTime() {m_Time = 0f;}

		private void Awake() {
			Application.targetFrameRate = 30;
			m_ScreenSize = Screen.currentResolution;
		}

		/// <summary>
		/// m_GracePeriod starts as DateTime.MinValue, so this is false until SetGracePeriod opens a
		/// window of gracePeriod seconds.
		/// </summary>
		public bool IsInGrace() {return DateTime.Compare(DateTime.Now, m_GracePeriod)< 0;}
		public void SetGracePeriod() {m_GracePeriod = DateTime.Now.AddSeconds(gracePeriod);}
		/// <summary>
		/// For a square globe the current game is saved and loaded straight back with stats
		/// blocked, so the saved board is loaded again after the setting has changed without
		/// counting a game.
		/// </summary>
		public void SetSpherizedCube(bool spherized){
			if(m_SpherizedCube != spherized){
				m_SpherizedCube = spherized;
				if (globe.TileShape == TileGrid.Shape.square){
					SaveGameState();
					blockStats = true;
					LoadGameState();
					blockStats = false;
				}
			}
		}
		
		/// <summary>
		/// Preferences load first, so saved settings and lives are in place before the globe is
		/// loaded; statistics load last.
		/// </summary>
		private void Start() {
			blockStats = true;
			globe = GetComponent<MineGlobe>();
			m_Store = GetComponent<Purchaser>();
			
			LoadGamePrefrences();
			LoadGameState();
			LoadGameStats();
			
			blockStats = false;  
			  
			userInterface.UpdateLives();
			m_Store.RegisterPremiumCallBack(EnablePremium);
			m_Store.InitializePurchasing(IsConnected);
		}

		/// <summary>
		/// If the store is reachable and m_PremiumModeStore is false, a premium flag loaded from
		/// preferences is cleared; otherwise RestorePurchases is requested.
		/// </summary>
		private void IsConnected(bool connected) {
			if(connected) {
				if (!m_PremiumModeStore) {DisablePremium();}
			} else {
				m_Store.RestorePurchases();
			}
		}

		/// <summary>
		/// Fills lives back to three, hides the ads button and saves at once, so premium survives a
		/// restart.
		/// </summary>
		public void EnablePremium() {
			m_Lives = 3;
			userInterface.UpdateLives();
			m_PremiumMode = true;
			addsButton.SetActive(false);
			SaveGamePrefrences();
		}
		public void DisablePremium() {
			m_PremiumMode = false;
			addsButton.SetActive(true);
		}

		public void BatterySaverMode(bool enabled) {
			if (m_BatterySaver != enabled) {
				m_BatterySaver = enabled;
				if (enabled) {
					// Halves both dimensions of the resolution captured in Awake, for example
					// 1080x1920 becomes 540x960.
					Screen.SetResolution(m_ScreenSize.width/2, m_ScreenSize.height/2, true);
				} else {
					Screen.SetResolution(m_ScreenSize.width, m_ScreenSize.height, true);
				}
			}
		}

		private void Update() {
			// m_NextLife advances from its own previous value, not from now, so time passed while
			// closed still counts: 150 minutes past the due time with a 60-minute delay grants one
			// life per frame until 3 lives or a future due time.
			if (!m_PremiumMode && m_Lives < 3) {
				if (DateTime.Compare(DateTime.Now, m_NextLife) >= 0) {
					m_NextLife = m_NextLife.AddMinutes(lifeRefreshDelay);
					++m_Lives;
					userInterface.UpdateLives();
				}
				TimeSpan timeTilNextLife = m_NextLife.Subtract(DateTime.Now);

				// Shows the Minutes component plus one, so 12 min 30 s shows 13; Max keeps an
				// overdue value from dropping below 0.
				userInterface.UpdateLifeTime(Mathf.Max(0, timeTilNextLife.Minutes+1));
				
			}

			if (globe.State == MineGlobe.GlobeState.active) {
				// Only an active globe advances the clock that RecordGame compares and
				// SaveGameState stores.
				m_Time += Time.deltaTime;
			}	
		}

		public void AddLife(int live) {
			if (m_Lives < 3) {
				m_Lives++;
				userInterface.UpdateLives();
			}
		}

		private void SaveGameStats() {
			// Rewrites GameStat.dat with the whole statistics struct.
			if (blockStats) {return;}
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create (Application.persistentDataPath + Path.DirectorySeparatorChar + "GameStat.dat");
			bf.Serialize (file, m_Stats);
			file.Close ();
		}

		private void LoadGameStats() {
			if(File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + "GameStat.dat")) {
				BinaryFormatter bf = new BinaryFormatter ();
				FileStream file = File.Open (Application.persistentDataPath + Path.DirectorySeparatorChar + "GameStat.dat", FileMode.Open);
				// An unreadable stats file is ignored, leaving the zeroed statistics from the
				// field initialiser.
				try {
					m_Stats = (Statistics)bf.Deserialize(file);
				} catch(Exception){}
				file.Close ();
			}
		}

		public void SaveGameState() {
			if (blockStats) {return;}
			Snapshot snapshot = new Snapshot(globe.State, globe.GetMines(), globe.GetStates(), globe.TileShape, globe.Size, globe.Density, m_Time, transform.rotation);
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create (Application.persistentDataPath + Path.DirectorySeparatorChar +"GameInfo.dat");
			// Quaternion needs this surrogate for BinaryFormatter to write the rotation, and
			// LoadGameState registers the same one to read it back.
			SurrogateSelector surrogate = new SurrogateSelector();
			surrogate.AddSurrogate(typeof(Quaternion),new StreamingContext(StreamingContextStates.All),new QuaternionSurrogate());
			bf.SurrogateSelector = surrogate;
			bf.Serialize (file, snapshot);
			file.Close ();
		}

		private void LoadGameState() {
			if(File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar +"GameInfo.dat")) {
				BinaryFormatter bf = new BinaryFormatter ();
				FileStream file = File.Open (Application.persistentDataPath + Path.DirectorySeparatorChar +"GameInfo.dat", FileMode.Open);
				SurrogateSelector surrogate = new SurrogateSelector();
				surrogate.AddSurrogate(typeof(Quaternion),new StreamingContext(StreamingContextStates.All),new QuaternionSurrogate());
				bf.SurrogateSelector = surrogate;
				// A snapshot that fails to deserialize or load falls back to a new globe, as does
				// a missing file; m_Time is restored only on success.
				try {
					Snapshot snap = (Snapshot)bf.Deserialize(file);
					globe.LoadSnapshot(snap);
					m_Time = snap.time;
				} catch(Exception){globe.CreateNewMineGlobe();}
				file.Close ();
			} else {
				globe.CreateNewMineGlobe();
			}
		}

		public void SaveGamePrefrences() {
			// m_NextLife is written as invariant-culture text so it parses back the same under any
			// device locale.
			Prefrences prefrences = new Prefrences(m_Lives, m_DoubleTapMode, m_TwoFingerMode, m_ShowHints, m_GameLossWarning, m_PremiumMode, m_NextLife.ToString(CultureInfo.InvariantCulture), m_BatterySaver, m_HapticFeedback, m_SpherizedCube);
			string path = Application.persistentDataPath + Path.DirectorySeparatorChar + "GamePref.dat";
			string jsonString = JsonUtility.ToJson(prefrences);
			var f = File.Create(path);
			f.Close();
			File.WriteAllText(path, jsonString);
		}

		private void LoadGamePrefrences() {
			string path = Application.persistentDataPath + Path.DirectorySeparatorChar + "GamePref.dat";
			if(File.Exists(path)) {
				var res = File.ReadAllText(path);
				Prefrences prefrences = JsonUtility.FromJson<Prefrences>(res);
				// Stored lives above 3 are cut to 3.
				m_Lives = Math.Min(3, prefrences.lives);
				m_DoubleTapMode = prefrences.doubleTapMode;
				m_TwoFingerMode = prefrences.twoFingerMode;
				m_ShowHints = prefrences.showHints;
				m_GameLossWarning = prefrences.gameLossWarning;
				m_PremiumMode = prefrences.premiumMode;
				m_SpherizedCube = prefrences.spherizedCube;
				m_NextLife = Convert.ToDateTime(prefrences.nextLife, CultureInfo.InvariantCulture);
				m_HapticFeedback = prefrences.hapticFeedback;
				// Applied through BatterySaverMode, so a saved true halves the screen at load,
				// while a saved false changes nothing because m_BatterySaver starts false.
				BatterySaverMode(prefrences.batterySaver);
				if (m_PremiumMode) {addsButton.SetActive(false);}
			}
		}

		private void OnApplicationQuit() {
			// Preferences and the current game are saved on quit; statistics are saved after each
			// recorded game or reset.
			SaveGamePrefrences();
			SaveGameState();
		}

		public void RetriveStats(TileGrid.Shape shape, MineGlobe.GlobeSize size, MineGlobe.MineDensity density, out int games, out int wins, out int? time, out int consecutive, out int alltimeconsecutive) {
			// Each value is read from the [shape,size,density] cell, using the enums' int values
			// as indices.
			games = m_Stats.games[(int)shape,(int)size,(int)density];
			wins = m_Stats.wins[(int)shape,(int)size,(int)density];
			time = m_Stats.times[(int)shape,(int)size,(int)density];
			consecutive = m_Stats.consecutive[(int)shape,(int)size,(int)density];
			alltimeconsecutive = m_Stats.alltimeConsecutive[(int)shape,(int)size,(int)density];
		}
		public void ResetStats(TileGrid.Shape shape, MineGlobe.GlobeSize size, MineGlobe.MineDensity density){
			m_Stats.games[(int)shape,(int)size,(int)density] = 0;
			m_Stats.wins[(int)shape,(int)size,(int)density] = 0;
			m_Stats.times[(int)shape,(int)size,(int)density] = null;
			m_Stats.consecutive[(int)shape,(int)size,(int)density] = 0;
			m_Stats.alltimeConsecutive[(int)shape,(int)size,(int)density] = 0;
			SaveGameStats();
		}

		public void RecordGame(bool victory, TileGrid.Shape shape, MineGlobe.GlobeSize size, MineGlobe.MineDensity density) {
			if (blockStats) {return;}
			// Every result counts a game; a win also adds to wins and the streak and raises the
			// all-time streak when it is passed.
			++m_Stats.games[(int)shape,(int)size,(int)density];
			if (victory) {
				bool best = false;
				bool alltimeHigh = false;
				++m_Stats.wins[(int)shape,(int)size,(int)density];
				++m_Stats.consecutive[(int)shape,(int)size,(int)density];
				if (m_Stats.consecutive[(int)shape,(int)size,(int)density] > m_Stats.alltimeConsecutive[(int)shape,(int)size,(int)density]) {
					m_Stats.alltimeConsecutive[(int)shape,(int)size,(int)density] = m_Stats.consecutive[(int)shape,(int)size,(int)density];
					alltimeHigh = true;
				}
				// The unrounded time is compared with the stored floored best: with 42 stored,
				// 42.7 is not a record but 41.9 is, and 41 is stored.
				if(!m_Stats.times[(int)shape,(int)size,(int)density].HasValue || m_Time < m_Stats.times[(int)shape,(int)size,(int)density]) {
					m_Stats.times[(int)shape,(int)size,(int)density] = Mathf.FloorToInt(m_Time);
					best = true;
				}
				userInterface.VictoryUI(Mathf.FloorToInt(m_Time), best, m_Stats.consecutive[(int)shape,(int)size,(int)density], alltimeHigh);
			} else {
				// A loss only resets the current streak; the all-time streak and best time stay.
				m_Stats.consecutive[(int)shape,(int)size,(int)density] = 0;
			}
			SaveGameStats();
		}

		public bool RequestLife() {
			// At full lives Update does not run the refill timer, so spending the first life
			// starts it from now.
			if (m_Lives == 3) {
				m_NextLife = DateTime.Now.AddMinutes(lifeRefreshDelay);
			}
			// Returns true only when a life was taken; in premium mode nothing is taken and false
			// is returned.
			if (m_Lives > 0 && !m_PremiumMode) {
				--m_Lives;
				SaveGamePrefrences();
				userInterface.UpdateLives();
				return true;
			}
			return false;
		}

		public bool IsPremium() {
			return m_PremiumMode;
		}
	}
}
