/*
 * Runs a 16-squad knockout tournament for one player squad. Squad data is parsed at Awake from a
 * 29-line text asset. ResetTournament picks the player plus 15 random squads and pairs them into
 * eight stage-8 plays, where a stage number equals the number of plays in that round (8, 4, 2, 1).
 * GenerateTournament then settles every match without the player and builds each later round from
 * winners of consecutive plays, leaving -1 where the player's result is open. PrepareNextMatches
 * advances one stage per call instead. All plays live in m_Plays and are shared by reference with
 * lists built from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerTournament : MonoBehaviour
{
    /// <summary>
    /// One selectable team: display name, flag textures for normal, selected and disabled states,
    /// two mesh type names and four configuration strings built from its description line.
    /// </summary>
    [System.Serializable]
    public class TournamentSquad
    {
        public string m_Code;
        public string m_Name;
        public Texture2D m_Flag;
        public Texture2D m_FlagSelected;
        public Texture2D m_FlagDisabled;

        public string m_MeshType0;
        public string m_MeshType1;

        public string m_ConfString0;
        public string m_ConfString1;
        public string m_ConfString2;
        public string m_ConfString3;

        /// <summary>
        /// Marks the player's squad; ResetTournament sets it on exactly one squad.
        /// </summary>
        public bool m_PlayerTeam;
    };

    /// <summary>
    /// One match: two squad indices into m_Squads (-1 for a slot waiting on the player's result),
    /// its stage, its winner side, and whether the player's squad is in it.
    /// </summary>
    [System.Serializable]
    public class TournamentPlays
    {
        public int m_SquadIdA;
        public int m_SquadIdB;
        public int m_Stage;
        public PlayerTeam m_Winner;
        public bool m_PlayerTeam;

        public void Dispute( )
        {
            // The int overload excludes the upper bound, so teamWinner is 0 or 1 with even odds.
            int teamWinner = Random.Range( 0, 2 );
            if( teamWinner == 0 )
            {
                m_Winner = PlayerTeam.TEAM_A;
            }
            else
            {
                m_Winner = PlayerTeam.TEAM_B;
            }
        }
    };

    /// <summary>
    /// Working container while GenerateTournament builds the bracket; tournId is drawn at random
    /// and only logged.
    /// </summary>
    [System.Serializable]
    public class Tournament
    {
        public int tournId;
        public List<TournamentPlays> plays = new List<TournamentPlays>();
    };

    public GUIStyle debugText;

    public TextAsset m_SquadDesc;
    public string m_FlagsPath;
    public List<TournamentSquad> m_Squads = new List<TournamentSquad>();

    public List<TournamentPlays> m_Plays = new List<TournamentPlays>();

    /// <summary>
    /// Index of the player's squad in m_Squads, -1 before any tournament; IsTournamentFinished
    /// treats a negative value as finished.
    /// </summary>
    public int m_PlayerTeam = -1;

    /// <summary>
    /// Stage that PrepareNextMatches resolves next, halved after each call.
    /// </summary>
    public int m_Stage;

    public bool m_Debug;
    public bool m_DebugDraw;

    public float m_DebugX;
    public float m_DebugDX;

    ///////////////////////////////////////////////////////////////////
    private static ManagerTournament _singleton = null;
    public static ManagerTournament singleton
    {
        get
        {
            if( _singleton == null )
            {
                // An existing object named ManagerTournament is reused; otherwise the prefab is
                // instantiated from Resources, and its component is cached for later calls.
                GameObject go = GameObject.Find( "ManagerTournament" );
                if( go == null )
                {
                    go = Instantiate( Resources.Load( "Prefabs/ManagerTournament" ) ) as GameObject;
                }
                _singleton = go.GetComponent( typeof( ManagerTournament ) ) as ManagerTournament;
            }
            return _singleton;
        }
    }
    ///////////////////////////////////////////////////////////////////
    private bool CreateSquads( )
    {
        Debug.Log( "ManagerTournament::CreateSquads()" );
        // The asset must split into exactly 29 lines, so a trailing newline makes 30 and the
        // method returns false, leaving m_Squads as it was.
        string[] data_all = m_SquadDesc.text.Split( '\n' );

        if( data_all.Length != 29 )
        {
            return false;
        }
        m_Squads.Clear( );

        for( int i = 0; i < 29; i++ )
        {
            // Squad names come from consecutive localized string ids starting at
            // L_TEAM_UNITED_STATES, so squad i uses that id plus i.
            ManagerLanguages.eLocalizedStrings localized = (ManagerLanguages.eLocalizedStrings)( (int)ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES + i );

            // Trim strips a carriage return left by Windows line endings before splitting on
            // semicolons.
            data_all[i] = data_all[i].Trim( );
            // Each line needs at least 42 fields, since indices up to 41 are read.
            string[] data = data_all[i].Split( ';' );

            // Field 5 is the flag base name; suffixes _1, _2 and _3 pick the normal, selected and
            // disabled textures.
            string flagName = m_FlagsPath + data[5];

            TournamentSquad squad = new TournamentSquad( );
            squad.m_Code = data[2];
            squad.m_Name = ManagerLanguages.instance.L( localized );
            squad.m_Flag = Resources.Load( flagName + "_1" ) as Texture2D;
            squad.m_FlagSelected = Resources.Load( flagName + "_2" ) as Texture2D;
            squad.m_FlagDisabled = Resources.Load( flagName + "_3" ) as Texture2D;

            squad.m_MeshType0 = data[3];
            squad.m_MeshType1 = data[4];

            // Fields are joined back with semicolons, skipping some: this string takes 6, 8, 9,
            // 10, 12, 13, 14 and 15, leaving out 7 and 11.
            squad.m_ConfString0 = data[6] + ";" + data[8] + ";" + data[9] + ";" + data[10] + ";" + data[12] + ";" + data[13] + ";" + data[14] + ";" + data[15];

            squad.m_ConfString1 = data[16] + ";" + data[18] + ";" + data[19] + ";" + data[20] + ";" + data[22] + ";" + data[23] + ";" + data[24] + ";" + data[25];

            // The last two strings have six fields each, dropping 27 and 31, and 35 and 39.
            squad.m_ConfString2 = data[26] + ";" + data[28] + ";" + data[29] + ";" + data[30] + ";" + data[32] + ";" + data[33];

            squad.m_ConfString3 = data[34] + ";" + data[36] + ";" + data[37] + ";" + data[38] + ";" + data[40] + ";" + data[41];

            m_Squads.Add( squad );
        }

        return true;
    }
    ///////////////////////////////////////////////////////////////////
    private void Awake( )
    {
        Debug.Log( "ManagerTournament::Awake()" );
        // Parsing in Awake fills m_Squads before any Start runs.
        CreateSquads( );
    }
    ///////////////////////////////////////////////////////////////////
    private void Start( )
    {
        Debug.Log( "ManagerTournament::Start()" );
        // The manager survives scene loads, so plays and stage persist between scenes.
        DontDestroyOnLoad( gameObject );

        m_Stage = 8;
    }
    ///////////////////////////////////////////////////////////////////
    public void Localize( )
    {
        Debug.Log( "ManagerTournament::Localize()" );
        // Rebuilds names in the current language from the same consecutive ids as CreateSquads; it
        // expects 29 squads in m_Squads.
        for( int i = 0; i < 29; i++ )
        {
            ManagerLanguages.eLocalizedStrings localized = (ManagerLanguages.eLocalizedStrings)( (int)ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES + i );
            string name = ManagerLanguages.instance.L( localized );
            m_Squads[i].m_Name = name;
        }
    }
    
    public bool IsTournamentFinished()
    {
        Debug.Log( "ManagerTournament::IsTournamentFinished()" );
        // Finished once the player has no open match left, or is out: ManagerGame.ExitGame leaves
        // a tournament that is over for the player with no team.
        return ( m_PlayerTeam < 0 || GetCurrentStage() == 0 );
    }

    ///////////////////////////////////////////////////////////////////
    public void ResetTournament( int _iPlayerTeam )
    {
        Debug.Log( "ManagerTournament::ResetTournament()" );
        // _iPlayerTeam must be a valid index into m_Squads; it becomes the player's squad and the
        // first of the 16 entrants.
        m_PlayerTeam = _iPlayerTeam;

        m_Plays.Clear( );

        m_Stage = 8;

        List<int> squadsId = new List<int>( );

        // Only the new player's squad is marked: the team of an earlier tournament plays as any other.
        foreach( TournamentSquad squad in m_Squads )
        {
            squad.m_PlayerTeam = false;
        }
        m_Squads[_iPlayerTeam].m_PlayerTeam = true;
        squadsId.Add( _iPlayerTeam );
        // Fills 15 more entrant slots by redrawing until an id not yet in squadsId comes up, so
        // the 16 entrants are distinct; this needs at least 16 squads.
        for( int i = 1; i < 16; i++ )
        {
            bool gen = true;
            while( gen )
            {
                gen = false;
                // The upper bound is exclusive, so with 29 squads the ids drawn run from 0 to 28.
                int idNew = Random.Range( 0, m_Squads.Count );
                foreach( int id in squadsId )
                {
                    if( idNew == id )
                    {
                        gen = true;
                    }
                }
                if( !gen )
                {
                    squadsId.Add( idNew );
                }
            }
        }
        Debug.Log( "PlaySquads" );
        foreach( int id in squadsId )
        {
            Debug.Log( id );
        }

        // Eight plays are formed by picking two different random positions in the remaining list
        // and removing both.
        int plays = squadsId.Count / 2;
        for( int i = 0; i < plays; i++ )
        {
            int squadIndexA = Random.Range( 0, squadsId.Count );
            int squadIndexB = Random.Range( 0, squadsId.Count );
            while( squadIndexA == squadIndexB )
            {
                squadIndexA = Random.Range( 0, squadsId.Count );
                squadIndexB = Random.Range( 0, squadsId.Count );
            }

            TournamentPlays play = new TournamentPlays( );
            play.m_SquadIdA = squadsId[squadIndexA];
            play.m_SquadIdB = squadsId[squadIndexB];
            play.m_Winner = PlayerTeam.TEAM_NONE;
            play.m_Stage = 8;
            // Bitwise OR on bools: the play is the player's if either squad is.
            play.m_PlayerTeam = m_Squads[play.m_SquadIdA].m_PlayerTeam|m_Squads[play.m_SquadIdB].m_PlayerTeam;
            m_Plays.Add( play );
            // The higher position is removed first so the lower one still points at the same
            // squad; with positions 3 and 7, removing 3 first would shift the entry at 7 to 6.
            if( squadIndexA > squadIndexB )
            {
                squadsId.RemoveAt( squadIndexA );
                squadsId.RemoveAt( squadIndexB );
            }
            else
            {
                squadsId.RemoveAt( squadIndexB );
                squadsId.RemoveAt( squadIndexA );
            }
        }
    }

    ///////////////////////////////////////////////////////////////////
    public void GenerateTournament( int _iPlayerTeam, int _locationID, string _locationName )
    {
        Debug.Log( "ManagerTournament::GenerateTournament(int _iPlayerTeam = " + _iPlayerTeam.ToString( ) + ")" );

        Tournament tournament = new Tournament( );
        // tournId is only logged; the location id and name are written to PlayerPrefs and saved at
        // once.
        tournament.tournId = Random.Range( 0, 1000 );
        PlayerPrefs.SetInt("Tournament_LocationID", _locationID);
        PlayerPrefs.SetString("Tournament_LocationName", _locationName);
        PlayerPrefs.Save();

        Debug.Log( "tournament.tournId = " + tournament.tournId.ToString() );

        ResetTournament( _iPlayerTeam );

        // GetLastPlays copies the stage-8 plays into a new list of the same objects, so results
        // set through tournament.plays also show in them.
        tournament.plays = GetLastPlays( m_Plays, 8 );
        // Each PlayRound settles the open non-player plays, then ProgressStage pairs winners into
        // the next stage: stage 8 yields stage 4, 4 yields 2, and 2 yields the stage-1 final.
        PlayRound( tournament );

        tournament = ProgressStage( tournament, 8 );
        PlayRound( tournament );

        tournament = ProgressStage( tournament, 4 );
        PlayRound( tournament );

        tournament = ProgressStage( tournament, 2 );
        PlayRound( tournament );

        // m_Plays ends up holding all rounds in order of creation, with the player's plays and
        // every later slot fed by them still undecided.
        m_Plays = tournament.plays;
    }

    ///////////////////////////////////////////////////////////////////
    public int GetCurrentStage( )
    {
        Debug.Log( "ManagerTournament::GetCurrentStage()" );
        // Returns the stage of the first player play still without a winner in list order, or 0
        // when none is open.
        int stage = 0;
        for( int i = 0; i < m_Plays.Count; i++ )
        {
            if( m_Plays[i].m_PlayerTeam == true )
            {
                if( m_Plays[i].m_Winner == PlayerTeam.TEAM_NONE )
                {
                    stage = m_Plays[i].m_Stage;
                    break;
                }
            }
        }

        return stage;
    }  

    ///////////////////////////////////////////////////////////////////
    public Tournament PlayRound( Tournament tournament )
    {
        Debug.Log( "ManagerTournament::PlayRound()" );
        // Plays of every stage are scanned, but earlier ones already have winners, so only the
        // newest round's open non-player plays are disputed; the tournament is changed in place
        // and returned.
        for( int i = 0; i < tournament.plays.Count; i++ )
        {
            if( tournament.plays[i].m_Winner == PlayerTeam.TEAM_NONE )
            {                
                if( tournament.plays[i].m_PlayerTeam == false )
                {
                    tournament.plays[i].Dispute( );
                }
            }
        }

        return tournament;
    }

    ///////////////////////////////////////////////////////////////////
    public List<TournamentPlays> GetLastPlays( List<TournamentPlays> allPlays, int stage )
    {
        Debug.Log( "ManagerTournament::GetLastPlays()" );
        // The result is a new list, but it holds the same play objects, not copies.
        List<TournamentPlays> plays = new List<TournamentPlays>( );

        for( int i = 0; i < allPlays.Count; i++ )
        {
            if( allPlays[i].m_Stage == stage )
            {
                plays.Add( allPlays[i] );
            }
        }

        return plays;
    }

    ///////////////////////////////////////////////////////////////////
    Tournament ProgressStage( Tournament tournament, int stage )
    {
        Debug.Log( "ManagerTournament::ProgressStage()" );
        List<TournamentPlays> gamePlays = GetLastPlays( tournament.plays, stage );

        // Plays are taken in consecutive pairs, and the winners of plays i and i+1 meet in the
        // next stage, so the count must be even. Example: 3 v 5 won by B and 1 v 9 won by A give a
        // stage-4 play 5 v 1.
        for( int i = 0; i < gamePlays.Count; i += 2 )
        {
            if( ( gamePlays[i].m_PlayerTeam == false )
              && ( gamePlays[i + 1].m_PlayerTeam == false ) )
            {
                TournamentPlays play = new TournamentPlays( );
                if( gamePlays[i].m_Winner == PlayerTeam.TEAM_A )
                {
                    play.m_SquadIdA = gamePlays[i].m_SquadIdA;
                }
                else
                {
                    play.m_SquadIdA = gamePlays[i].m_SquadIdB;
                }
                if( gamePlays[i + 1].m_Winner == PlayerTeam.TEAM_A )
                {
                    play.m_SquadIdB = gamePlays[i + 1].m_SquadIdA;
                }
                else
                {
                    play.m_SquadIdB = gamePlays[i + 1].m_SquadIdB;
                }
                play.m_Stage = stage / 2;
                play.m_PlayerTeam = false;
                play.m_Winner = PlayerTeam.TEAM_NONE;
                tournament.plays.Add( play );
                Debug.Log( "Old Game 0 : A" + gamePlays[i].m_SquadIdA + " B:" + gamePlays[i].m_SquadIdB + " Win - " + gamePlays[i].m_Winner );
                Debug.Log( "Old Game 1 : A" + gamePlays[i + 1].m_SquadIdA + " B:" + gamePlays[i + 1].m_SquadIdB + " Win - " + gamePlays[i + 1].m_Winner );
                Debug.Log( "This Game : A" + play.m_SquadIdA + " B:" + play.m_SquadIdB + " Stage" + play.m_Stage );
            }
            else if( gamePlays[i].m_PlayerTeam == true )
            {
                TournamentPlays play = new TournamentPlays( );
                play.m_SquadIdA = -1;
                if( gamePlays[i + 1].m_Winner == PlayerTeam.TEAM_A )
                {
                    play.m_SquadIdB = gamePlays[i + 1].m_SquadIdA;
                }
                else
                {
                    play.m_SquadIdB = gamePlays[i + 1].m_SquadIdB;
                }
                play.m_Stage = stage / 2;
                play.m_PlayerTeam = true;
                play.m_Winner = PlayerTeam.TEAM_NONE;
                tournament.plays.Add( play );
            }
            else if( gamePlays[i + 1].m_PlayerTeam == true )
            {
                TournamentPlays play = new TournamentPlays( );
                if( gamePlays[i].m_Winner == PlayerTeam.TEAM_A )
                {
                    play.m_SquadIdA = gamePlays[i].m_SquadIdA;
                }
                else
                {
                    play.m_SquadIdA = gamePlays[i].m_SquadIdB;
                }
                play.m_SquadIdB = -1;
                play.m_Stage = stage / 2;
                play.m_PlayerTeam = true;
                play.m_Winner = PlayerTeam.TEAM_NONE;
                tournament.plays.Add( play );
            }
        }

        return tournament;
    }

    ///////////////////////////////////////////////////////////////////
    public bool GetNextMatchToBePlayed( ref int _TeamA, ref int _TeamB )
    {
        // Returns the first undecided player play in list order; when the player's squad sits in
        // slot B, the ids are swapped so the player's id comes back in _TeamA. With no such play
        // it returns false and leaves both refs unchanged.
        Debug.Log( "ManagerTournament::GetNextMatchToBePlayed()" );
        foreach( TournamentPlays play in m_Plays )
        {
            if( play.m_PlayerTeam == true )
            {
                if( play.m_Winner == PlayerTeam.TEAM_NONE )
                {
                    _TeamA = play.m_SquadIdA;
                    _TeamB = play.m_SquadIdB;

                    if( _TeamB == m_PlayerTeam )
                    {
                        _TeamB = _TeamA;
                        _TeamA = m_PlayerTeam;
                    }
                    return true;
                }
            }
        }

        return false;
    }

    ///////////////////////////////////////////////////////////////////
    public void PrepareNextMatches( )
    {
        // Resolves the open plays of stage m_Stage in list order: the player's play is awarded to
        // the player's side, others go by Dispute. Each two resolved winners, taken in turn, form
        // a play at half the stage, and m_Stage is halved at the end.
        Debug.Log( "ManagerTournament::PrepareNextMatches()" );
        if( m_Plays.Count == 0 )
        {
            return;
        }

        int teamA = -1, teamB = -1;
        for( int i = 0; i < m_Plays.Count; i++ )
        {
            TournamentPlays play = m_Plays[i];
            // Plays added during this loop have stage m_Stage / 2, so for a stage of 2 or more
            // they are skipped here.
            if( play.m_Stage != m_Stage )
            {
                continue;
            }

            if( teamA == -1 )
            {
                // A play that already has a winner is passed over and adds no team to the pairing.
                if( play.m_Winner == PlayerTeam.TEAM_NONE )
                {
                    if( play.m_PlayerTeam == true )
                    {
                        if( m_Squads[play.m_SquadIdA].m_PlayerTeam == true )
                        {
                            play.m_Winner = PlayerTeam.TEAM_A;
                        }
                        else
                        {
                            play.m_Winner = PlayerTeam.TEAM_B;
                        }
                    }
                    else
                    {
                        play.Dispute( );
                    }
                    if( play.m_Winner == PlayerTeam.TEAM_A )
                    {
                        teamA = play.m_SquadIdA;
                    }
                    else if( play.m_Winner == PlayerTeam.TEAM_B )
                    {
                        teamA = play.m_SquadIdB;
                    }
                }
            }
            else
            {
                if( teamB == -1 )
                {
                    if( play.m_Winner == PlayerTeam.TEAM_NONE )
                    {
                        if( play.m_PlayerTeam == true )
                        {
                            if( m_Squads[play.m_SquadIdA].m_PlayerTeam == true )
                            {
                                play.m_Winner = PlayerTeam.TEAM_A;
                            }
                            else
                            {
                                play.m_Winner = PlayerTeam.TEAM_B;
                            }
                        }
                        else
                        {
                            play.Dispute( );
                        }
                        if( play.m_Winner == PlayerTeam.TEAM_A )
                        {
                            teamB = play.m_SquadIdA;
                        }
                        else if( play.m_Winner == PlayerTeam.TEAM_B )
                        {
                            teamB = play.m_SquadIdB;
                        }
                    }
                }
            }

            // Example at stage 8: winners of the first and second open plays form the first
            // stage-4 play, the third and fourth the next, and so on; both ids reset to -1 for the
            // next pair.
            if( ( teamA != -1 ) && ( teamB != -1 ) )
            {
                TournamentPlays newPlay = new TournamentPlays( );
                newPlay.m_SquadIdA = teamA;
                newPlay.m_SquadIdB = teamB;
                newPlay.m_Winner = PlayerTeam.TEAM_NONE;
                newPlay.m_Stage = m_Stage / 2;
                newPlay.m_PlayerTeam = m_Squads[teamA].m_PlayerTeam | m_Squads[teamB].m_PlayerTeam;
                m_Plays.Add( newPlay );
                teamA = -1;
                teamB = -1;
            }
        }

        m_Stage /= 2;
    }

    ///////////////////////////////////////////////////////////////////
    void Update( )
    {
        // Debug keys, active only with m_Debug: R restarts with squad 0 as the player's, A
        // advances one stage, D logs the bracket.
        if( m_Debug == true )
        {
            if( Input.GetKeyDown( KeyCode.R ) )
            {
                ResetTournament( 0 );
            }

            if( Input.GetKeyDown( KeyCode.A ) )
            {
                PrepareNextMatches( );
            }

            if( Input.GetKeyDown( KeyCode.D ) )
            {
                DebugTournament( );
            }
        }
    }

    ///////////////////////////////////////////////////////////////////
    public void DebugTournament( )
    {
        Debug.Log( "ManagerTournament::DebugTournament()" );
        Debug.Log( m_PlayerTeam );
        Debug.Log( m_Stage );
        int stage = 0;

        // Logs each play as names, winner, and a star for the player's plays; names are looked up
        // by index, so both ids must be valid.
        foreach( TournamentPlays play in m_Plays )
        {
            if( play.m_Stage != stage )
            {
                stage = play.m_Stage;
            }
            string text = m_Squads[play.m_SquadIdA].m_Name;
            text += " vs ";
            text += m_Squads[play.m_SquadIdB].m_Name;
            text += "\n" + play.m_Winner;

            if( play.m_PlayerTeam == true )
            {
                text += " *";
            }

            Debug.Log( text );
        }
    }
}
