using UnityEngine;
using System;
using System.Collections.Generic;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Player database.
/// This is a singleton for the current player in game, and it has some String based utility methods to populate the Players List.
/// </summary>
public class PlayerData {

	/// <summary>
	/// Maximum player single character name length
	/// </summary>
	public const int MAX_NAME = 20;

	/// <summary>
	/// Maximum unlockables
	/// </summary>
	public const int MAX_UNLOCK = 25;

	/// <summary>
	/// Actual number of unlocks in game.
	/// </summary>
	public const int USED_UNLOCK = 5;
	
	public int score;
	public int difficulty;
	public bool isArcade;
	public int arcadeLevel = -1;
	public string name = string.Empty;
	public bool[] unlocked;
	public TeamCustomizationData.TeamGenderType teamGenderType;
	public bool tutorialDone;
	public int stage;
	public int playerTeam;
	public List<PlayData> plays;
	
	/// <summary>
	/// Prepare a new player
	/// </summary>
	/// <param name="name">Name.</param>
	public PlayerData(string name) {
		ResetData(name);
	}

	/// <summary>
	/// Restores every field to new-player defaults. Only unlock 0 is open, and the plays list is
	/// empty.
	/// </summary>
	public void ResetData (string newName) {
		name = newName;
		score = 0;
		difficulty = 0;
		isArcade = false;
		arcadeLevel = -1;
		unlocked = new bool[MAX_UNLOCK];
		for (int i = 0; i < MAX_UNLOCK; i++) {
			unlocked [i] = false;	
		}
		unlocked[0] = true; //the first one is open
		teamGenderType = TeamCustomizationData.TeamGenderType.Male;
		tutorialDone = false;
		stage = 0;
		playerTeam = -1;
		plays = new List<PlayData>();
	}
	
	/// <summary>
	/// Set's a new highscore only if it's bigger than previous
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="newScore">New score.</param>
	public void setScore(int newScore) {
		// The comparison is strict, so an equal or lower score leaves the best score unchanged.
		if(newScore > this.score) {
			this.score = newScore;
		}
	}

	/// <summary>
	/// Sets the achievement.
	/// </summary>
	/// <returns><c>true</c>, if achieve was newly set, <c>false</c> otherwise.</returns>
	/// <param name="i">The index.</param>
	public bool setAchieve(int i) {
		// i must lie in 0..MAX_UNLOCK-1 or the array access throws. This returns true only the
		// first time an index is set.
		if(!unlocked[i]) {
			unlocked[i] = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Updates all the values from ManagerVolleyGame and ManagerTournament
	/// </summary>
	public void updateFromManager() {
		// Each play is copied field by field into a new PlayData, with the PlayerTeam winner
		// stored as its int value.
		teamGenderType = ManagerVolleyGame.instance().teamGenderType;	// Gender type "Male"/"Female"
		playerTeam = ManagerTournament.singleton.m_PlayerTeam;
		stage = ManagerTournament.singleton.m_Stage;
		plays = new List<PlayData>();
		for(int i=0; i < ManagerTournament.singleton.m_Plays.Count; ++i) {
			ManagerTournament.TournamentPlays play = ManagerTournament.singleton.m_Plays[i];
			PlayData pd = new PlayData();
			pd.squadA = play.m_SquadIdA;
			pd.squadB = play.m_SquadIdB;
			pd.stage = play.m_Stage;
			pd.winner = (int)play.m_Winner;
			pd.isPlayer = play.m_PlayerTeam;
			plays.Add(pd);
		}
	}

	/// <summary>
	/// Updates all the values to ManagerVolleyGame and ManagerTournament
	/// </summary>
	public void updateToManager() {
		ManagerTournament man = ManagerTournament.singleton;
		ManagerVolleyGame.instance().teamGenderType = teamGenderType;
		man.m_PlayerTeam = playerTeam;
		man.m_Stage = stage;
		// The manager's play list is replaced, not appended to, so any plays it already held are
		// dropped.
		man.m_Plays = new List<ManagerTournament.TournamentPlays>();
		for(int i=0; i < plays.Count; ++i) {
			PlayData pd = plays[i];
			ManagerTournament.TournamentPlays play = new ManagerTournament.TournamentPlays();
			play.m_SquadIdA = pd.squadA;
			play.m_SquadIdB = pd.squadB;
			play.m_Stage = pd.stage;
			play.m_Winner = (PlayerTeam)pd.winner;
			play.m_PlayerTeam = pd.isPlayer;
			man.m_Plays.Add(play);
		}
	}
	
	/// <summary>
	/// Unlike ResetData, this closes every unlock including the first and empties plays. Other
	/// fields keep their values.
	/// </summary>
	public void prepare() {
		this.unlocked = new bool[MAX_UNLOCK];
		for (int i = 0; i < MAX_UNLOCK; i++) {
			this.unlocked[i] = false;
		}
		this.plays = new List<PlayData>();
	}

	/// <summary>
	/// Save
	/// </summary>
	/// <param name="idx">Index.</param>
	public void Save(int idx) {
		// Keys are the field name plus the slot index, so slots never share a key: slot 2 stores
		// "score2". Bools are stored as their ToString text.
		PlayerPrefs.SetString("name"+idx, name);
		PlayerPrefs.SetInt("score"+idx, score);
		PlayerPrefs.SetInt("difficulty"+idx, difficulty);
		PlayerPrefs.SetInt("arcadeLevel"+idx, arcadeLevel);
		PlayerPrefs.SetString("isArcade"+idx, isArcade.ToString());
		//unlocked is an array, so we need to pack it before saving
		System.Text.StringBuilder pack = new System.Text.StringBuilder();
		// Entries are joined with "|": {true,false,true} becomes "True|False|True". The array must
		// hold at least one entry.
		for(int i = 0; i < unlocked.Length - 1; i++) {
			pack.Append(unlocked[i]).Append("|");
		}
		pack.Append(unlocked[unlocked.Length - 1]);
		PlayerPrefs.SetString ("unlocked" + idx, pack.ToString());
		PlayerPrefs.SetInt ("teamGenderType_" + idx, (int)teamGenderType);
		PlayerPrefs.SetString ("tutorialDone" + idx, tutorialDone.ToString());
		PlayerPrefs.SetInt ("stage" + idx, stage);
		PlayerPrefs.SetInt ("playerTeam" + idx, playerTeam);
		// Load reads exactly play_count play entries, so keys from an earlier, longer list stay in
		// the prefs but are never read.
		PlayerPrefs.SetInt ("play_count" + idx, plays.Count);
		for(int i=0; i < plays.Count; ++i) {
			PlayData pd = plays[i];
			// Play 3 of slot 1 is stored under "p_squadA1_3".
			PlayerPrefs.SetInt ("p_squadA" + idx + "_" + i, pd.squadA);
			PlayerPrefs.SetInt ("p_squadB" + idx + "_" + i, pd.squadB);
			PlayerPrefs.SetInt ("p_stage" + idx + "_" + i, pd.stage);
			PlayerPrefs.SetInt ("p_winner" + idx + "_" + i, pd.winner);
			PlayerPrefs.SetString ("p_isPlayer" + idx + "_" + i, pd.isPlayer.ToString());
		}
	}
	
	/// <summary>
	/// Load the specified idx.
	/// </summary>
	/// <param name="idx">Index.</param>
	public void Load(int idx) {
		this.unlocked = new bool[MAX_UNLOCK];
		this.prepare();
		name = PlayerPrefs.GetString("name"+idx);
		score = PlayerPrefs.GetInt("score"+idx);
		difficulty = PlayerPrefs.GetInt("difficulty"+idx);
		arcadeLevel = PlayerPrefs.GetInt("arcadeLevel"+idx);
		string tmp = PlayerPrefs.GetString("isArcade"+idx);
		// Convert.ToBoolean throws on text other than True/False. PlayersDb.load catches that and
		// resets the whole list.
		isArcade = Convert.ToBoolean(tmp);
		//unlocked is an array, so we need to unpack it after loading it
		string unpack = PlayerPrefs.GetString("unlocked"+idx);
		string[] data = unpack.Split(new Char [] {'|'});
		// When fewer entries are stored than MAX_UNLOCK, the rest stay false from prepare.
		for(int i = 0; i < data.Length; i++) {
			//Check added in case the input data is bigger than expected, in case we extend MAX_UNLOCK in the future before releasing.
			if(i >= MAX_UNLOCK) break;
			unlocked [i] = Convert.ToBoolean (data [i]);
		}
		// The stored int is cast to the enum without a range check.
		teamGenderType = (TeamCustomizationData.TeamGenderType)PlayerPrefs.GetInt ("teamGenderType_" + idx);
		tmp = PlayerPrefs.GetString ("tutorialDone" + idx);
		tutorialDone = Convert.ToBoolean (tmp);
		stage = PlayerPrefs.GetInt ("stage" + idx);
		playerTeam = PlayerPrefs.GetInt ("playerTeam" + idx);
		plays = new List<PlayData>();
		int nplays = PlayerPrefs.GetInt ("play_count" + idx);
		for(int i=0; i < nplays; ++i) {
			PlayData pd = new PlayData();
			pd.squadA = PlayerPrefs.GetInt ("p_squadA" + idx + "_" + i);
			pd.squadB = PlayerPrefs.GetInt ("p_squadB" + idx + "_" + i);
			pd.stage = PlayerPrefs.GetInt ("p_stage" + idx + "_" + i);
			pd.winner = PlayerPrefs.GetInt ("p_winner" + idx + "_" + i);
			pd.isPlayer = Convert.ToBoolean(PlayerPrefs.GetString ("p_isPlayer" + idx + "_" + i));
			plays.Add (pd);
		}
	}

	/// <summary>
	/// One tournament match. winner holds a PlayerTeam value as an int so it can be stored with
	/// SetInt.
	/// </summary>
	public class PlayData {
		public int squadA;
		public int squadB;
		public int stage;
		public int winner;
		public bool isPlayer;
	}
}


/// <summary>
/// Player List.
/// Main class that holds all the players.
/// When reading and writing should read from and write to this.
/// </summary>
public class PlayersList {
	
	public List<PlayerData> list = new List<PlayerData>();
	
	public PlayersList() {
		// A new list always holds one default "player" entry. Load replaces it.
		reset();
	}
	
	/// <summary>
	/// Resets this instance. Used in case of damage or when re-starting a game.
	/// </summary>
	public void reset() {
		this.list = new List<PlayerData>();
		PlayerData p = new PlayerData("player");
		p.isArcade= false;
		this.list.Add(p);
	}
	
	/// <summary>
	/// Prepare the player's list
	/// </summary>
	public void prepare() {
		for(int i = 0; i < this.list.Count; i++) {
			list[i].prepare();
		}
	}
	
	/// <summary>
	/// Save this instance.
	/// </summary>
	public void Save() {
		int total = list.Count;
		// "count" tells Load how many slots to read. Slots beyond it from earlier saves are
		// ignored.
		PlayerPrefs.SetInt("count", total);
		for(int i = 0; i < list.Count; i++) {
			list[i].Save(i);
		}
	}
	
	/// <summary>
	/// Load this instance.
	/// </summary>
	public void Load() {
		// The current list is discarded first. With no "count" key stored, the list ends up empty.
		this.list = new List<PlayerData>();
		int total = PlayerPrefs.GetInt("count", 0);
		for(int i = 0; i < total; i++) {
			PlayerData p = new PlayerData(string.Empty);
			p.Load(i);
			this.list.Add(p);
		}
	}
}

public class PlayersDb : MonoBehaviour {
	
	// Singleton
	private static PlayersDb _instance = null;
	/// <summary>
	/// _instance is assigned before reset() runs, so reset's use of instance does not create a
	/// second object.
	/// </summary>
	public static PlayersDb instance {
		get {
			if(_instance == null) {
					GameObject o = new GameObject("MyPlayersDb");
					DontDestroyOnLoad(o);
					_instance = o.AddComponent<PlayersDb>();
					reset();
			}	
			return _instance;
		}
	}
	
	public int curPlayer;
	public PlayersList data;
	
	public void OnApplicationQuit(){
		// Clearing the static makes the next access build a new object instead of returning the
		// destroyed one.
		_instance = null;
	}
	
	public static void setPlayer(string name) {
		instance._setPlayer(name);
	}
	
	public static PlayerData getCurPlayer() {
		// curPlayer -1 means no player is selected.
		if(instance.curPlayer == -1) return null;
		return instance.data.list[instance.curPlayer];
	}
	
	public static PlayerData getPlayer(int i) {
		if(i < 0 || i >= instance.data.list.Count) return null;
		return instance.data.list[i];
	}
	
	/// <summary>
	/// With no current player, nothing is recorded and the result is false.
	/// </summary>
	public static bool setAchieve(int i) {
		if(getCurPlayer() != null) {
			return getCurPlayer().setAchieve(i);
		}
		return false;
	}
	
	public static void reset() {
		// Leaves one default player in the list but none selected.
		instance.curPlayer = -1;
		instance.data = new PlayersList();
		instance.data.reset();
	}
	
	/// <summary>
	/// error safe save.
	/// If anything wrong should happen a warning is logged.
	/// </summary>
	public static void save() {
		try {
			PlayerPrefs.SetInt("curplayer", instance.curPlayer);
			instance.data.Save();
		    PlayerPrefs.Save();
		} catch (Exception e) {
			// Failures are only logged. The caller cannot tell that the save did not happen.
			Debug.LogWarning("Failed to save " + PlayerPrefs.GetPlayerPrefsPath() + " (Reason: " + e + ")");
		}
	}
	
/// <summary>
/// Loads the players.
/// If no players are loaded, or some error happens, the PlayersList database is reset.
/// </summary>
	public static void load() {
		try {
			// Defaults to -1, meaning no selection, when nothing was ever saved.
			instance.curPlayer = PlayerPrefs.GetInt("curplayer", -1);
			instance.data.Load();
			// After this reset, curPlayer is -1 and the check below leaves it there. The catch
			// block instead selects player 0.
			if(instance.data.list.Count == 0)	reset ();
			// A stale index past the end falls back to the first player.
			if(instance.curPlayer >= instance.data.list.Count) instance.curPlayer = 0;
			
		} catch (Exception e) {
			reset();
			instance.curPlayer = 0;
			Debug.LogWarning("Failed to load " + PlayerPrefs.GetPlayerPrefsPath() + " (Reason: " + e + ")");
		}
	}
	
/// <summary>
/// Reads and loads a player.
/// </summary>
/// <param name="name">Name.</param>
	private void _setPlayer(string name) {
		//we should never have a null here, but even in this case the code should work.
		if(data == null)	reset();
		
		//search between all players..
		for(int i=0; i<data.list.Count; i++) {
			//player exists already
			if(string.Compare(data.list[i].name.ToUpper(),name.ToUpper())==0) {
				// Names match case-insensitively, so "Anna" selects a stored "ANNA".
				this.curPlayer=i;
				return;
			}
		}
		
		//if not create it
		this.data.list.Add(new PlayerData(name));
		// An unknown name is appended and becomes the current player.
		this.curPlayer = this.data.list.Count-1;
	}
}
