using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class WorldManager : MonoBehaviour
{
	public bool isRoundFinished;
	public int myTeamID;
	public int scoreToWin;
	
	[SerializeField]private Transform[] spawnPoints;
	public GameObject worldCam;
	
	[Header("Ngui Screens")]
	public GameObject loadingScreen;
	public GameObject resultScreen;
	public GameObject lvlUpScreen;
	public GameObject lvlExpBar;
	public GameObject btn_quit;
	public UILabel lbl_Lvl;
	public UILabel lbl_Result;
	
	private string selectedCharacter;
	private int skinIndex;
	
	private void Awake()
	{
		int eastCount=0;
		int westCount=0;
		
		foreach(PhotonPlayer player in PhotonNetwork.playerList)
		{
			if(player.isLocal || player.customProperties["team"]==null)
				continue;
			
			if((int)player.customProperties["team"]==1)
				eastCount++;
			else
				westCount++;
		}
		
		myTeamID=(eastCount<=westCount) ? 1 : 2;
		PhotonNetwork.player.SetCustomProperties(new Hashtable{{"team",myTeamID}});
		
		Detect_SelectedCharacter();
		PhotonNetwork.isMessageQueueRunning=true;
	}
	
	private void Start()
	{
		StartSpawnProcess(1f);
	}
	
	private void Detect_SelectedCharacter()
	{
		selectedCharacter=MenuManager.selectedCharacter;
		
		if(selectedCharacter=="Warrior")
			skinIndex=EncryptedPlayerPrefs.GetInt("warriorSkin");
		else if(selectedCharacter=="Mage")
			skinIndex=EncryptedPlayerPrefs.GetInt("mageSkin");
		else if(selectedCharacter=="Hunter")
			skinIndex=EncryptedPlayerPrefs.GetInt("hunterSkin");
		else
			Debug.LogWarning("Next SKIN Error");
	}
	
	public void ChangeCamera(bool openWorldCam)
	{
		worldCam.SetActive(openWorldCam);
	}
	
	public void StartSpawnProcess(float spawnTime)
	{
		if(!isRoundFinished)
			StartCoroutine(spawnProcess(spawnTime));
	}
	
	private IEnumerator spawnProcess(float spawnTime)
	{
		yield return new WaitForSeconds(spawnTime);
		ChangeCamera(false);
		
		Transform spawnPoint=spawnPoints[myTeamID-1];
		GameObject c=PhotonNetwork.Instantiate(selectedCharacter+skinIndex.ToString(),spawnPoint.position,Quaternion.identity,0);
		c.GetComponent<AxisPlayerMove>().myRotationObject.rotation=spawnPoint.rotation;
		
		c.GetComponent<PhotonView>().RPC("AddMeToTeam",PhotonTargets.AllBuffered,myTeamID);
		c.GetComponent<PhotonView>().RPC("ISpawned",PhotonTargets.AllBuffered);
	}
	
	private void OnPhotonCustomRoomPropertiesChanged(Hashtable changedProperties)
	{
		int eastScore=GetInt(PhotonNetwork.room.customProperties,"EastScore");
		int westScore=GetInt(PhotonNetwork.room.customProperties,"WestScore");
		
		if(isRoundFinished || (eastScore<scoreToWin && westScore<scoreToWin))
			return;
		
		isRoundFinished=true;
		
		if(myTeamID==((eastScore>=scoreToWin) ? 1 : 2))
		{
			AddPlayerPref("BattlegroundWins");
			AddPlayerPref("BattlegroundStrike");
			lbl_Result.text="YOU WIN!";
			lbl_Result.color=Color.green;
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("BattlegroundStrike",0);
			lbl_Result.text="YOU HAVE LOST!";
			lbl_Result.color=Color.red;
		}
		
		PhotonPlayer mvp=PhotonNetwork.playerList[0];
		
		foreach(PhotonPlayer player in PhotonNetwork.playerList)
		{
			if(GetInt(player.customProperties,"Kills")>GetInt(mvp.customProperties,"Kills"))
				mvp=player;
		}
		
		if(mvp.isLocal)
			AddPlayerPref("SelectedMVP");
		
		resultScreen.SetActive(true);
		btn_quit.SetActive(true);
	}
	
	private int GetInt(Hashtable table,string key)
	{
		return (table[key]==null) ? 0 : (int)table[key];
	}
	
	private void AddPlayerPref(string key)
	{
		EncryptedPlayerPrefs.SetInt(key,EncryptedPlayerPrefs.GetInt(key)+1);
	}
	
	public void act_Quit()
	{
		PhotonNetwork.LeaveRoom();
	}
	
	private void OnLeftRoom()
	{
		loadingScreen.SetActive(true);
		SceneManager.LoadScene("Menu");
	}
}
