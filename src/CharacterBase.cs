/*
 * Holds a networked character's stats and health and reacts to hits, death, crowd-control effects
 * and pickup buffs. Damage arrives as the TakeDamage RPC on every client. When health reaches zero
 * the victim credits the killer through AddCrystal and ExperienceSystem, then Die records the
 * death, plays a death trigger everywhere and schedules the respawn on the owning client. Stun and
 * slow run as named coroutines that a new RPC restarts and that FinishStun or FinishSlow can end
 * early. Only the owner handles buff pickups, changing stats or speed for a fixed time and telling
 * other clients through RPCs.
 */
using UnityEngine;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterBase : Photon.MonoBehaviour 
{
	public enum CharacterType{Warrior,Hunter,Mage}
	public CharacterType charType;
	public bool isDead;
	
	[SerializeField]private Animator anim;
	public int thisTeam;
	
	[Header("Player UI")]
	[SerializeField]private UILabel lbl_PlayerName;
	[SerializeField]private HUDText hudText;

	[Header("Stats")]
	public float health;
	public int strength;
	public int agility;
	public int intellect;
	
	[Header("Skin Extras")]
	public float extraHealth;
	public float extraStrength;
	public float extraAgility;
	public float extraIntellect;
	
	[SerializeField]private ParticleSystem[] stunFXS;
	[SerializeField]private AudioSource stunSource;
	[SerializeField]private AudioClip stunClip;
	
	[SerializeField]private ParticleSystem[] slowFXS;
	[SerializeField]private AudioSource slowSource;
	[SerializeField]private AudioClip slowClip;
	
	public Transform healthBar;

	public float maxHealth;
	public Vector3 healthScale;
	
	public bool slowed,stunned;
	
	/// <summary>
	/// These flags stop a second Enrage or Speed buff from stacking while one is running.
	/// OnTriggerEnter checks them and the end coroutines clear them.
	/// </summary>
	bool enraged;
	bool swifted;
	/// <summary>
	/// Set once in Awake from the room's GameMode property and used throughout to switch between
	/// arena rules and team-match rules.
	/// </summary>
	bool isArena;

	private void Awake()
	{
		// Awake runs before Start, so isArena is already known when Start picks colours. In Arena,
		// disabling ExperienceSystem turns off experience gain, and every character not owned
		// locally is tagged Enemy.
		if(((string)PhotonNetwork.room.customProperties["GameMode"])=="Arena")
		{
			isArena=true;
			GetComponent<ExperienceSystem>().enabled=false;
			if(!photonView.isMine)
				gameObject.tag="Enemy";
		}
	}
	
	private void Start() 
	{
		lbl_PlayerName.text=GetComponent<PhotonView>().owner.name;
		lbl_PlayerName.fontSize=120;
		// Only the owner takes its starting health as the maximum. Other clients get maxHealth
		// from CharacterNetwork's stream.
		if(photonView.isMine)
			maxHealth=health;
		
		Color blueColor=new Color(0,0.4745098f,1f);
		Color redColor=new Color (0.5137255f,0,0);
		
		if(!isArena)
		{
			// The owner's team custom property decides the bar colour: team 1 gets blue and any
			// other value gets red. The cast expects the property to be set as an int.
			int team=(int)photonView.owner.customProperties["team"];
			
			if(team==1)
				healthBar.gameObject.GetComponent<UISprite>().color=blueColor;
			else
				healthBar.gameObject.GetComponent<UISprite>().color=redColor;	
		}
		else
		{
			// Arena has no teams, so the local character's bar is green and every other bar is
			// red.
			if(photonView.isMine)
			{
				healthBar.gameObject.GetComponent<UISprite>().color=Color.green;
				lbl_PlayerName.color=Color.black;
			}
			else
			{
				healthBar.gameObject.GetComponent<UISprite>().color=Color.red;
				lbl_PlayerName.color=Color.black;
			}
		}
	}

	private void Update() 
	{
		// Pressing J on the locally owned character sends a 10-point TakeDamage to all clients and
		// names this character as the source.
		if(Input.GetKeyDown(KeyCode.J) && GetComponent<PhotonView>().isMine)
			GetComponent<PhotonView>().RPC("TakeDamage",PhotonTargets.All,10,GetComponent<PhotonView>().viewID);
	}
	
	/// <summary>
	/// This runs on every client, so each copy lowers health and shows the floating number locally.
	/// Zero damage and hits on an already dead character are ignored, which keeps the kill reward
	/// from being paid twice.
	/// </summary>
	[PunRPC]public void TakeDamage(int damage,int viewID) 
	{
		if(damage==0 || isDead)return;
		
		health-=damage;
		AddHudText("-"+damage,Color.red,1f);
 
		if(health <=0) 
		{
			// viewID identifies the attacker. Only an attacker that carries a CharacterBase gets a
			// reward.
			GameObject killer = PhotonView.Find(viewID).gameObject;

			
			if( killer.GetComponent<CharacterBase>() != null) 
			{
				if(!isArena)
				{
					// Outside Arena the killer also gains experience scaled by the victim's level:
					// a level 3 victim gives 200 + 3*75 = 425 XP. AddExperience acts only on the
					// killer's own client.
					int thisLevel=GetComponent<ExperienceSystem>().currentLevel;

					killer.GetComponent<CharacterBase>().AddCrystal(1);
					killer.GetComponent<ExperienceSystem>().AddExperience(200+(thisLevel*75));
				}
				else
				{
					killer.GetComponent<CharacterBase>().AddCrystal(1);
				}
			}
			
			// isDead is set before Die so that later TakeDamage calls return early. Health is then
			// set to zero so the health bar width does not go negative.
			isDead=true;

			Die();
			health=0;
		}
	}

	private void AddHudText(string text,Color color, float time)
	{
		hudText.Add(text,color,time);
	}
	
	private void Die() 
	{	
		// Clearing the tag removes the Friend or Enemy tag from the dead character.
		tag="Default";

		if(PhotonNetwork.isMasterClient)
		{
			// Only the master client writes the Deaths property, so the count rises once per
			// death. A missing value counts as zero, which makes the first death 1.
			int playerDeath=(photonView.owner.customProperties["Deaths"] == null ) ? 1 :((int)photonView.owner.customProperties["Deaths"]+1);

			Hashtable playerDeathHash=new Hashtable();playerDeathHash.Add("Deaths",playerDeath);
			photonView.owner.SetCustomProperties(playerDeathHash);
		}

		// The owner closes the level-up screen (team mode only), adds one to its locally stored
		// death total, stops its movement and starts the one-second respawn timer.
		if(GetComponent<PhotonView>().isMine )
		{	
			if(!isArena)
				GameObject.Find("_WorldManager").GetComponent<WorldManager>().lvlUpScreen.SetActive(false);
			
			int storedDeath= EncryptedPlayerPrefs.GetInt("Deaths");
			EncryptedPlayerPrefs.SetInt("Deaths",storedDeath+=1);

			StartCoroutine(WaitForRespawn(1f));

			GetComponent<AxisPlayerMove>().isDead=true;
		}

		// Arena uses its own death animation and hides the on-screen joystick and skill buttons.
		if(isArena)
		{
			GetComponent<PhotonView>().RPC("SetTrigger",PhotonTargets.All,"ArenaDie");
			GetComponent<CharacterNetwork>().joystick.SetActive(false);
			GetComponent<CharacterNetwork>().skillContainer.SetActive(false);
		}
		else
		{
			GetComponent<PhotonView>().RPC("SetTrigger",PhotonTargets.All,"Die");
		}
	}

	/// <summary>
	/// Stopping by name before starting restarts the timer, so a new stun replaces the time left on
	/// the old one rather than adding to it. StopCoroutine by name can only find a coroutine that
	/// was started with the string form.
	/// </summary>
	[PunRPC]public void Stunned(float time)
	{
		StopCoroutine("StartStun");
		StartCoroutine("StartStun",time);
	}
	
	/// <summary>
	/// The movement lock and the animator flag are applied only on the owner, and CharacterNetwork
	/// streams the Stunned bool to other clients. Particles and sound play on every client.
	/// </summary>
	private IEnumerator StartStun(float time)
	{
		stunned=true;
		
		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isStunned=true;
			anim.SetBool("Stunned",true);
		}

		foreach(ParticleSystem ps in stunFXS)
		{
			ps.time=0;
			ps.Play();
		}

		stunSource.PlayOneShot(stunClip);
		yield return new WaitForSeconds(time);
		FinishStun();
	}
	
	/// <summary>
	/// This is public so a stun can end before its timer runs out. Stopping the coroutine here
	/// keeps the pending timer from ending a later stun.
	/// </summary>
	public void FinishStun()
	{
		StopCoroutine("StartStun");

		stunned=false;
		
		if(photonView.isMine)
		{
			anim.SetBool("Stunned",false);
			GetComponent<AxisPlayerMove>().isStunned=false;
		}

		foreach(ParticleSystem ps in stunFXS)
		{
			ps.time=0;
			ps.Stop();
		}
	}

	/// <summary>
	/// Works like Stunned: a new slow restarts the duration instead of stacking it.
	/// </summary>
	[PunRPC]public void Slowed(float time)
	{
		StopCoroutine("StartSlow");
		StartCoroutine("StartSlow",time);
	}
	
	/// <summary>
	/// Only the owner's movement component is flagged. Every client shows the particles and plays
	/// the sound.
	/// </summary>
	private IEnumerator StartSlow(float time)
	{
		slowed=true;
		
		if(photonView.isMine)
			GetComponent<AxisPlayerMove>().isSlowed=true;
		
		foreach(ParticleSystem ps in slowFXS)
		{
			ps.time=0;
			ps.Play();
		}

		slowSource.PlayOneShot(slowClip);
		yield return new WaitForSeconds(time);
		FinishSlow();
	}
	
	public void FinishSlow()
	{
		StopCoroutine("StartSlow");

		slowed=false;
		
		if(photonView.isMine)
			GetComponent<AxisPlayerMove>().isSlowed=false;

		foreach(ParticleSystem ps in slowFXS)
		{
			ps.time=0;
			ps.Stop();
		}
	}

	IEnumerator WaitForRespawn(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		DestroyThis();
	}
	
	/// <summary>
	/// Respawning and removing the object happen only outside Arena, so in Arena the dead character
	/// stays in the scene. WorldManager is asked to respawn after two seconds and to switch camera
	/// before the networked object is destroyed.
	/// </summary>
	private void DestroyThis() 
	{
		if(!isArena)
		{
			GameObject.Find("_WorldManager").GetComponent<WorldManager>().StartSpawnProcess(2f);
			GameObject.Find("_WorldManager").GetComponent<WorldManager>().ChangeCamera(true);
			PhotonNetwork.Destroy(gameObject);
		}
	}
	
	[PunRPC]private void SetTrigger(string animName)
	{
		anim.SetTrigger(animName);
	}
	
	/// <summary>
	/// Each client that receives this records the team and registers the owner's player ID with
	/// TeamManager. EnemyOrFriend compares against thisTeam, so this RPC must arrive before
	/// ISpawned.
	/// </summary>
	[PunRPC]private void AddMeToTeam(int teamID)
	{
		thisTeam=teamID;
		GameObject.Find("_WorldManager").GetComponent<TeamManager>().AddPlayer(teamID,GetComponent<PhotonView>().owner.ID);
	}
	
	[PunRPC]private void ISpawned()
	{
		EnemyOrFriend();
	}
	
	/// <summary>
	/// Classifies remote characters by comparing thisTeam with the local player's team from
	/// WorldManager. A match becomes Friend with a green name, and anything else becomes Enemy with
	/// a red name. The local character only gets a green name.
	/// </summary>
	public void EnemyOrFriend()
	{
		if(!photonView.isMine)
		{
			int myTeam=GameObject.Find("_WorldManager").GetComponent<WorldManager>().myTeamID;
			
			if(myTeam==thisTeam)
				BeFriend();
			else
				BeEnemy();
		}
		else
			lbl_PlayerName.color=Color.green;
	}
	
	private void BeFriend()
	{
		if(!photonView.isMine)
		{
			gameObject.tag="Friend";
			lbl_PlayerName.color=Color.green;
		}
	}
	
	private void BeEnemy()
	{
		if(!photonView.isMine)
		{
			gameObject.tag="Enemy";
			lbl_PlayerName.color=Color.red;
		}
	}
	
	/// <summary>
	/// Called on the killer's CharacterBase on each client. Outside Arena only the master client
	/// raises the killer's Kills property and team score, so each kill counts once. The owner adds
	/// the crystal and its stored kill total.
	/// </summary>
	public void AddCrystal(int amount)
	{
		if(PhotonNetwork.isMasterClient && !isArena)
		{
			int playerKills=(photonView.owner.customProperties["Kills"] == null ) ? 1 :((int)photonView.owner.customProperties["Kills"]+1);
			
			Hashtable playerKillsHash=new Hashtable();playerKillsHash.Add("Kills",playerKills);
			photonView.owner.SetCustomProperties(playerKillsHash);
			
			AddTeamScore(photonView.owner);
		}
		
		if(photonView.isMine)
		{
			Debug.LogError("I Got Crystal");
			CrystalManager.AddCrystal(amount);
			
			int storedKills= EncryptedPlayerPrefs.GetInt("Kills");
			EncryptedPlayerPrefs.SetInt("Kills",storedKills+=1);
		}
		
		// In Arena a kill ends the match: WinGame is sent with the killer's player ID.
		if(isArena)
			GameObject.Find("_ArenaManager").GetComponent<PhotonView>().RPC("WinGame",PhotonTargets.All,GetComponent<PhotonView>().owner.ID,false);
	}
	
	/// <summary>
	/// A kill by team 2 raises WestScore and a kill by team 1 raises EastScore, starting at 1 when
	/// the score is unset. Any other team value leaves scoreTable empty.
	/// </summary>
	private void AddTeamScore(PhotonPlayer killerPlayer)
	{
		Hashtable scoreTable=new Hashtable();
		int score=0;
		
		print((int)killerPlayer.customProperties["team"]);
		if((int)killerPlayer.customProperties["team"]==2)
		{
			score=(PhotonNetwork.room.customProperties["WestScore"] != null ) ? ((int)PhotonNetwork.room.customProperties["WestScore"] +1 ):1;
			scoreTable.Add("WestScore",score);
		}
		
		if((int)killerPlayer.customProperties["team"]==1)
		{
			score=(PhotonNetwork.room.customProperties["EastScore"] != null ) ? ((int)PhotonNetwork.room.customProperties["EastScore"] +1 ):1;
			scoreTable.Add("EastScore",score);
		}
		
		PhotonNetwork.room.SetCustomProperties(scoreTable);
	}
	
	/// <summary>
	/// Raises all three stats by enrageStats for 10 seconds, and EngrageEnd subtracts the same
	/// amount. The enraged flag blocks a second enrage in the meantime.
	/// </summary>
	void Enrage(int enrageStats)
	{
		enraged=true;
		float timer=10f;
		
		photonView.RPC("GetEnrage",PhotonTargets.All);
		ChangeStats(enrageStats);
		
		StartCoroutine(EngrageEnd(timer,enrageStats));
	}
	
	IEnumerator EngrageEnd(float time,int enrageStats)
	{
		yield return new WaitForSeconds(time);
		photonView.RPC("StopEnrage",PhotonTargets.All);
		ChangeStats(-enrageStats);
		enraged=false;
	}
	
	void ChangeStats(int amount)
	{
		strength += amount;
		agility +=amount;
		intellect += amount;
	}
	
	/// <summary>
	/// Heals by amount but never above maxHealth. With health 80, maxHealth 100 and amount 30, the
	/// total of 110 is over the cap, so health becomes 100.
	/// </summary>
	void Renew(float amount)
	{
		float max=health+amount;
		
		if(max>maxHealth)
			health=maxHealth;
		else
			health+=amount;

		photonView.RPC("rpc_Renew",PhotonTargets.All);
	}
	
	/// <summary>
	/// Adds amount to movement speed for 10 seconds, and EndSwift removes exactly that amount.
	/// </summary>
	void StartSwift(float amount)
	{	
		swifted=true;
		float timer= 10f;
	
		GetComponent<AxisPlayerMove>().moveSpeed+=amount;
		photonView.RPC("rpc_SwiftStart",PhotonTargets.All);
		StartCoroutine(EndSwift(timer,amount));
	}
	
	IEnumerator EndSwift(float timer,float amount)
	{
		yield return new WaitForSeconds(timer);
		GetComponent<AxisPlayerMove>().moveSpeed-=amount;	
		photonView.RPC("rpc_SwiftEnd",PhotonTargets.All);
		swifted=false;
	}
	
	/// <summary>
	/// Only the owner handles pickups. The buff is disabled with a buffered RPC so clients that
	/// join later also see it gone. A Renew buff touched at full health is left in place. An Enrage
	/// or Speed buff touched while that effect is already active falls through to the warning
	/// branch.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if(other.tag=="BuffContainer" && photonView.isMine)
		{
			BuffContainer buff=other.GetComponent<BuffContainer>();
			
			if(buff.currentBuffType==BuffBase.BuffType.Renew)
			{
				if(health < maxHealth)
				{
					Renew(buff.renew);
					buff.GetComponent<PhotonView>().RPC("DisableBuff",PhotonTargets.AllBuffered);
				}
			}
			else if(buff.currentBuffType==BuffBase.BuffType.Enrage && !enraged)
			{
				Enrage(buff.enrageStats);
				buff.GetComponent<PhotonView>().RPC("DisableBuff",PhotonTargets.AllBuffered);
			}
			else if(buff.currentBuffType==BuffBase.BuffType.Speed && !swifted)
			{
				StartSwift(buff.speedAmount);
				buff.GetComponent<PhotonView>().RPC("DisableBuff",PhotonTargets.AllBuffered);
			}
			else
				Debug.LogWarning("BUFF ERROR");
		}
	}

}
