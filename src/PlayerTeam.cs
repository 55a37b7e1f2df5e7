/*
 * Names two teams, A as 0 and B as 1, plus TEAM_NONE as 2.
 */
using UnityEngine;
public enum PlayerTeam
{
		TEAM_A=0,
		TEAM_B=1,
		TEAM_NONE=2
}
