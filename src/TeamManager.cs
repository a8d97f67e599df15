using UnityEngine;
using System.Collections.Generic;

public class TeamManager : MonoBehaviour
{
	public List<int> eastTeam=new List<int>();
	public List<int> westTeam=new List<int>();
	
	public void AddPlayer(int teamID,int playerID)
	{
		List<int> team=(teamID==1) ? eastTeam : westTeam;
		
		if(!team.Contains(playerID))
			team.Add(playerID);
	}
}
