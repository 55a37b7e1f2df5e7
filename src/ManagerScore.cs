/*
 * Tracks set and match scoring for two teams. AddScore adds a point and flags court changes. It
 * closes a set when a team reaches the target with a two-point lead, then reports whether play
 * continues, the set ended or the match ended. Finished sets are copied into matches, while
 * currentMatch is reused for the set in progress. Reset sets the first court-change threshold, so
 * call it before scoring.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]public class ManagerScore
{
    /// <summary>
    /// Score at which the next court change happens. Both teams share it, and it advances by a
    /// third of the set target each time it is hit, e.g. 3, 6, 9 with a target of 11.
    /// </summary>
    protected int switchCourtScore; 

    protected int setScoreTeamA;
    protected int setScoreTeamB;

    public enum ScoredResult
    {
        UNKNOWN,
        CONTINUE,
        END_SET,
        END_MATCH
    }

    [System.Serializable]public class Match
    {    
        public PlayerTeam winner;
        public int scoreTeamA;
        public int scoreTeamB;

        public Match(Match _copy)
        {
            winner = _copy.winner;
            scoreTeamA = _copy.scoreTeamA;
            scoreTeamB = _copy.scoreTeamB;
        }

        public Match()
        {
            Reset();
        }

        public void Reset()
        {
            winner = PlayerTeam.TEAM_NONE;
            scoreTeamA = 0;
            scoreTeamB = 0;
        }
        
        public override string ToString()
        {
            return "Score : " + scoreTeamA + " " + scoreTeamB;
        }
    }

    public List<ManagerScore.Match> matches = new List<Match>();
    public ManagerScore.Match       currentMatch = new Match();

    public int countSet = 3;
    public int scoreToWinSet = 11;
    public int scoreToWinLastSet = 7;

    public ScoredResult AddScore(PlayerTeam _teamId, string _reason, ref bool _changeCourt)
    {
		int teamId = 0;
		// The crowd objects receive 1 for TEAM_B and 0 for any other team value.
		if (_teamId == PlayerTeam.TEAM_B) {
			teamId = 1;

		}
		// send point to public
		GameObject[] objPub = GameObject.FindGameObjectsWithTag ("Pubblico"); 
		foreach (GameObject obj in objPub) {
			obj.SendMessage ("Point", teamId);
		}
		// end send point to public

        ManagerGame.instance.RefereeAudio(0);
		ManagerGame.instance.PublicAudio(0); // applause

        _changeCourt = false;

        int setScoreMax = scoreToWinSet;

        // Check se e' l'ultimo set
        if (matches.Count >= countSet - 1)
        {
            setScoreMax = scoreToWinLastSet;           
        }

        // Update match score
        if (_teamId == PlayerTeam.TEAM_A)
        {
            currentMatch.scoreTeamA += 1;

            // The equality test comes after the increment, so each threshold fires once. With a
            // target of 11, the first change comes at 3 points and the next threshold becomes 6.
            if (currentMatch.scoreTeamA == switchCourtScore)
            {
                switchCourtScore += setScoreMax / 3;

                _changeCourt = true;
            }
        }

        if (_teamId == PlayerTeam.TEAM_B)
        {
            currentMatch.scoreTeamB += 1;

            if (currentMatch.scoreTeamB == switchCourtScore)
            {
                switchCourtScore += setScoreMax / 3;

                _changeCourt = true;
            }
        }

        if (ManagerGame.instance.verbose)
        {
            Debug.Log("AddScore to team " + _teamId + " " + _reason + " scoremax " + setScoreMax );

            if(_changeCourt)
            {
                Debug.LogWarning("Change court!");
            }
        }

        // if win match restart
        if (currentMatch.scoreTeamA >= setScoreMax || currentMatch.scoreTeamB >= setScoreMax)
        {
            // A set needs the target and a two-point lead: at 11-10 play continues, and at 12-10
            // team A takes the set.
            int difference = currentMatch.scoreTeamA - currentMatch.scoreTeamB;
            
            if(difference<0)
            {
                difference = -difference;
            }

            if (difference >= 2)
            {
                if (currentMatch.scoreTeamA > currentMatch.scoreTeamB)
                {
                    currentMatch.winner = PlayerTeam.TEAM_A;
                    setScoreTeamA++;
                }
                else
                {
                    currentMatch.winner = PlayerTeam.TEAM_B;
                    setScoreTeamB++;
                }

                // The copy lets currentMatch be reset for the next set without altering the
                // archived entry.
                Match newMatch = new Match(currentMatch);

                matches.Add(newMatch);
                currentMatch.Reset();

                // The match also ends once all countSet sets are played, even without a majority.
                if (matches.Count == countSet)
                {
                    return ScoredResult.END_MATCH;
                }

                // Check se qualcuno ha raggiunto il punteggio necessario per vincere
                if (setScoreTeamA >= (countSet / 2) + 1)
                {
                    return ScoredResult.END_MATCH;
                }

                if (setScoreTeamB >= (countSet / 2) + 1)
                {
                    return ScoredResult.END_MATCH;
                }

                // Calcola quando cambiare campo
                if (matches.Count >= countSet - 1)
                {
                    // Restarts the threshold for the next set; for a last set to 7, the first
                    // change is at 7/3 = 2 points.
                    switchCourtScore = scoreToWinLastSet / 3;
                }
                else
                {
                    switchCourtScore = scoreToWinSet / 3;
                }
                  
                return ScoredResult.END_SET;
            }
        }

        return ScoredResult.CONTINUE;
    }

    /// <summary>
    /// Draws each finished set as a 200-pixel column, with team A on the top row and team B below,
    /// then the winner. A tie in sets is labelled team B.
    /// </summary>
    public void OnDrawGuiEndMatch(GUIStyle _guiStyle)
    {
        float x = 0.0f;

        foreach (ManagerScore.Match match in matches)
        {
            GUI.Label(new Rect(x, 0, 200, 50), match.scoreTeamA.ToString(), _guiStyle);
            GUI.Label(new Rect(x, 50, 200, 50), match.scoreTeamB.ToString(), _guiStyle);

            x += 200;
        }

        GUI.Label(new Rect(0, 100, Screen.width, 50), "Winner is team " + (setScoreTeamA > setScoreTeamB ? "A" : "B" ), _guiStyle);
    }

	/// <summary>
	/// Unlike the end-match label, a tie in sets yields TEAM_NONE.
	/// </summary>
	public PlayerTeam GetWinner()
	{
		if (setScoreTeamA > setScoreTeamB) 
		{
			return PlayerTeam.TEAM_A;
		}

		if (setScoreTeamB > setScoreTeamA) 
		{
			return PlayerTeam.TEAM_B;
		}

		return PlayerTeam.TEAM_NONE;
	}


    /// <summary>
    /// Forces a 1-0 set tally so GetWinner reports the given team; other team values change
    /// nothing.
    /// </summary>
    public void DebugSetWinner(PlayerTeam _team)
    {
        if (_team == PlayerTeam.TEAM_A)
        {
            setScoreTeamA = 1;
            setScoreTeamB = 0;
        }

        if (_team == PlayerTeam.TEAM_B)
        {
            setScoreTeamA = 0;
            setScoreTeamB = 1;
        }
    }

    public void Reset()
    {  
        matches.Clear();

        setScoreTeamA   = 0;
        setScoreTeamB   = 0;

        currentMatch.Reset();

        switchCourtScore = (scoreToWinSet / 3);
    }
}
