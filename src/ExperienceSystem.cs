/*
 * Tracks the owner's level and experience, fills the shared level bar and grants two stat points
 * per level. AddExperience carries overflow through as many level-ups as the amount covers, and
 * LevelUp tells all clients the new level. Spending a point through one of the Add methods raises
 * one stat and closes the level-up screen once the points reach zero.
 */
using UnityEngine;

public class ExperienceSystem : MonoBehaviour 
{
	public int currentLevel;
	public int currentXP;

	private int currentSkillPoint;

	[SerializeField]private GameObject levelUpFX;
	[SerializeField]private AudioClip levelSoundFX;
	/// <summary>
	/// Experience needed to leave each level, indexed by level minus one. Levels past the end of
	/// the table keep using its last entry.
	/// </summary>
	public int[] levelExpCap=new int[]{350,500,650,850,1100,1400,1750,2150,2600,3100,3650,
		4250,4900,5600,6450,7250,8100,9000,9950,10950,12000,13050,14150,20000};

	private WorldManager worldManager;
	private CharacterBase characterBase;

	private void Start()
	{	
		worldManager=GameObject.Find("_WorldManager").GetComponent<WorldManager>();
		characterBase=GetComponent<CharacterBase>();
		
		if(GetComponent<PhotonView>().isMine)
		{			
			currentXP=0;
			currentLevel=1;
			currentSkillPoint=0;
			
			worldManager.lbl_Lvl.text="Level 1";
			
			Vector3 expScale=new Vector3(0,1,1);
			worldManager.lvlExpBar.transform.localScale=expScale;
		}
	}

	public void AddExperience(int amount)
	{
		if(GetComponent<PhotonView>().isMine)
		{			
			// Example: at level 1 with 300 XP, gaining 275 gives 575 against a cap of 350. The
			// loop leaves 225 at level 2, and that level's cap of 500 ends the loop. The bar first
			// overshoots to 1.64, then LevelUp resets it to 0.45.
			int maxValue=levelExpCap[Mathf.Min(currentLevel,levelExpCap.Length)-1];
			
			currentXP+=amount;
			
			Vector3 expScale=worldManager.lvlExpBar.transform.localScale;
			expScale.x=(float)currentXP/maxValue;

			worldManager.lvlExpBar.transform.localScale=expScale;
			
			if(currentXP>=maxValue)
			{
				while(currentXP>=maxValue)
				{
					currentXP-=maxValue;
					LevelUp();
					maxValue=levelExpCap[Mathf.Min(currentLevel,levelExpCap.Length)-1];
				}
			}
		}
	}
	
	public void LevelUp()
	{		
		currentLevel++;
		currentSkillPoint+=2;
		
		print("LEVEL UP TO "+ currentLevel);
		
		worldManager.lbl_Lvl.text="Level "+currentLevel.ToString();
		
		if(GetComponent<PhotonView>().isMine)
		{
			NewLevel();
			
			Vector3 expScale=worldManager.lvlExpBar.transform.localScale;
			expScale.x=(float)currentXP/levelExpCap[Mathf.Min(currentLevel,levelExpCap.Length)-1];
			
			worldManager.lvlExpBar.transform.localScale=expScale;
		}
		
		// Buffered so clients that join later still receive the latest level.
		GetComponent<PhotonView>().RPC("rpc_ShowLevel",PhotonTargets.AllBuffered,currentLevel);
		GetComponent<PhotonView>().RPC("rpc_LevelUpFX",PhotonTargets.All);
	}
	
	void NewLevel()
	{
		worldManager.lvlUpScreen.SetActive(true);
	}
	
	public void AddStrength()
	{
		characterBase.strength+=1;
		CheckSkillPoint();
	}
	
	public void AddAgility()
	{
		characterBase.agility+=1;
		// Speed is 5.5 plus 0.2 per effective agility point. Agility 10 with 20 extra gives 5.5 +
		// 12*0.2 = 7.9.
		GetComponent<AxisPlayerMove>().moveSpeed = 5.5f + ( (characterBase.agility + characterBase.agility * characterBase.extraAgility /100 )  * 0.2f);
		CheckSkillPoint();
	}
	
	public void AddIntellect()
	{
		characterBase.intellect+=1;
		CheckSkillPoint();
	}
	
	public void AddHealth()
	{
		characterBase.maxHealth+=10;
		characterBase.health+=10;
		CheckSkillPoint();
	}

	void CheckSkillPoint()
	{
		// The screen closes only when the count reaches exactly zero.
		currentSkillPoint--;
		if(currentSkillPoint==0)
			worldManager.lvlUpScreen.SetActive(false);
	}
}
