/*
 * Wraps a name in a rich-text color tag by team, using LevelManager.instance's color strings; any
 * other team gets the plain name.
 */
using UnityEngine;

public class TeamManager : MonoBehaviour
{
	public static string GetPlayerNameWithColor(string name, Team team)
	{
		switch (team)
		{
		case Team.Red:
			return "<color=" + LevelManager.instance.redColorString + ">" + name + "</color>";
		case Team.Blue:
			return "<color=" + LevelManager.instance.blueColorString + ">" + name + "</color>";
		}
		return name;
	}

	public static string GetTeamNameWithColor(Team team)
	{
		return GetPlayerNameWithColor(team.ToString().ToUpper(), team);
	}
}
