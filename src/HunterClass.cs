/*
 * Runs the hunter's four skills on the owning client: three arrow attacks that are aimed while
 * held, and a short sprint. A key or button press starts casting, shows the aim sprite and tells
 * movement that a spell is in progress. Release ends the cast and resets that skill's cooldown.
 * Update reads input, advances every cooldown and, while the basic attack is held, fires it each
 * time its cooldown fills. Arrows go to all clients as RPCs, with damage scaled by agility and the
 * hunter's view ID as the source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HunterClass : MonoBehaviour 
{	
	[SerializeField]private Animator anim;

	/// <summary>
	/// Indexes are fixed: 0 basic, 1 frost, 2 shock, 3 sprint.
	/// </summary>
	public List<Skill> hunterSkills;
	
	/// <summary>
	/// True while any arrow skill is held. CheckInputs refuses new presses while it is set.
	/// </summary>
	private bool isCasting;
	
	private bool isBasicAttack;
	private bool isFrostAttack;
	private bool isShockAttack;

	[SerializeField]	private SpriteRenderer skillArrow;
	[SerializeField]	private GameObject arrow;
	[SerializeField]	private Transform firePoint;

	CharacterBase characterBase;
	
	private void Start()
	{
		characterBase=GetComponent<CharacterBase>();
	}
	
	private void Update()
	{
		CheckInputs();
		CheckAndRefreshCooldowns();
		
		CheckBasicAttack();
	}
	
	void  CheckBasicAttack()
	{
		if(isBasicAttack)
		{
			// currentCooldown is reset on each shot, so holding the key fires once per cooldown
			// period.
			if(hunterSkills[0].currentCooldown>=hunterSkills[0].cooldown)
			{
				hunterSkills[0].currentCooldown=0;
				BasicAttack();
			}
		}
	}
	
	public void BasicAttackStart()
	{
		isCasting=true;
		isBasicAttack=true;

		GetComponent<AxisPlayerMove>().isSpellCasting=true;

		skillArrow.enabled=true;
	}
	
	public void BasicAttackEnd()
	{

		// The basic arrow fires during the hold, not on release. Releasing only restarts its
		// cooldown.
		hunterSkills[0].currentCooldown=0;
		hunterSkills[0].canUse=false;	
		
		isCasting=false;

		GetComponent<AxisPlayerMove>().isSpellCasting=false;
		isBasicAttack=false;
		skillArrow.enabled=false;
	}
	
	private void BasicAttack()
	{
		StartCoroutine("WaitForBasicAttack");
	}
	
	IEnumerator WaitForBasicAttack()
	{
		yield return new WaitForSeconds(0.1f);
		
		// Damage is twice the sum of agility and its bonus share, plus 1 or 2, because integer
		// Random.Range excludes the max. Agility 10 with extraAgility 25: 10*25/100 = 2.5
		// truncates to 2, (10+2)*2 = 24, so the result is 25 or 26.
		GetComponent<PhotonView>().RPC("rpc_ThrowBasicArrow",PhotonTargets.All,( (characterBase.agility + (int)(characterBase.agility * characterBase.extraAgility / 100)) *2 ) + Random.Range(1,3),GetComponent<PhotonView>().viewID);
	}

	public void FrostAttackStart()
	{
		isCasting=true;
		isFrostAttack=true;

		GetComponent<AxisPlayerMove>().isSpellCasting=true;

		skillArrow.enabled=true;
	}

	public void FrostAttackEnd()
	{
		// Frost fires on release, so holding the key only aims it.
		FrostAttack();
		hunterSkills[1].currentCooldown=0;
		hunterSkills[1].canUse=false;	

		isCasting=false;

		GetComponent<AxisPlayerMove>().isSpellCasting=false;
		isFrostAttack=false;
		skillArrow.enabled=false;
	}

	
	private void FrostAttack()
	{
		StartCoroutine("WaitForFrostAttack");
	}

	IEnumerator WaitForFrostAttack()
	{
		yield return new WaitForSeconds(0.1f);
		
		// Uses the same base as the basic arrow with a bonus of 3 or 4.
		GetComponent<PhotonView>().RPC("rpc_ThrowFrostArrow",PhotonTargets.All,( (characterBase.agility + (int)(characterBase.agility * characterBase.extraAgility / 100)) *2 ) + Random.Range(3,5),GetComponent<PhotonView>().viewID);
	}
	
	
	public void ShockAttackStart()
	{
		isCasting=true;
		isShockAttack=true;

		GetComponent<AxisPlayerMove>().isSpellCasting=true;

		skillArrow.enabled=true;

	}
	
	public void ShockAttackEnd()
	{
		ShockAttack();
		hunterSkills[2].currentCooldown=0;
		hunterSkills[2].canUse=false;	
		
		isCasting=false;

		GetComponent<AxisPlayerMove>().isSpellCasting=false;
		isShockAttack=false;
		skillArrow.enabled=false;

	}
	
	private void ShockAttack()
	{
		StartCoroutine("WaitForShockAttack");
	}

	IEnumerator WaitForShockAttack()
	{
		yield return new WaitForSeconds(0.1f);
		// Uses the same base with a bonus of 5 to 7.
		GetComponent<PhotonView>().RPC("rpc_ThrowShockArrow",PhotonTargets.All,( (characterBase.agility + (int)(characterBase.agility * characterBase.extraAgility / 100)) *2 ) + Random.Range(5,8),GetComponent<PhotonView>().viewID);
	}

	/// <summary>
	/// Sprint acts at once and does not set isCasting. It adds 2 to move speed for 2 seconds, and
	/// EndSprint removes the same 2.
	/// </summary>
	void StartSprint()
	{
		hunterSkills[3].currentCooldown=0;
		hunterSkills[3].canUse=false;	

		float timer=2f;

		GetComponent<AxisPlayerMove>().moveSpeed+=2;
		GetComponent<PhotonView>().RPC("rpc_SprintStart",PhotonTargets.All);
		StartCoroutine(EndSprint(timer));
	}
	
	IEnumerator EndSprint(float timer)
	{
		
		yield return new WaitForSeconds(timer);
		GetComponent<AxisPlayerMove>().moveSpeed-=2;	
		GetComponent<PhotonView>().RPC("rpc_SprintEnd",PhotonTargets.All);
	}

	private IEnumerator PlayAnimation(float animTime)
	{
		GetComponent<AxisPlayerMove>().isMeleeAttack=true;

		yield return new WaitForSeconds (animTime);

		GetComponent<AxisPlayerMove>().isMeleeAttack=false;

	}

	
	
	

	
	
	private void CheckInputs()
	{
		// Releases are checked before the casting guard so that a held skill can always be ended.
		// New presses are ignored while any skill is held.
		if(Input.GetKeyUp(KeyCode.Alpha1) && isBasicAttack)
			BasicAttackEnd();
		
		if(Input.GetKeyUp(KeyCode.Alpha2) && isFrostAttack)
			FrostAttackEnd();

		if(Input.GetKeyUp(KeyCode.Alpha3) && isShockAttack)
			ShockAttackEnd();
		
		if(isCasting)
		{
			Debug.LogWarning("Casting Something");
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			if(hunterSkills[0].canUse && !characterBase.stunned)
				BasicAttackStart();
		}

		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			if(hunterSkills[1].canUse && !characterBase.stunned)
				FrostAttackStart();
		}

		if(Input.GetKeyDown(KeyCode.Alpha3))
		{
			if(hunterSkills[2].canUse && !characterBase.stunned)
				ShockAttackStart();
		}

		if(Input.GetKeyDown(KeyCode.Alpha4))
		{
			if(hunterSkills[3].canUse && !characterBase.stunned)
				StartSprint();
		}
	}
	
	
	private void CheckAndRefreshCooldowns()
	{
		for(int i=0;i<hunterSkills.Count;i++)
		{
			// A skill counts up from 0 to its cooldown while its overlay fill falls from 1 to 0.
			// canUse turns true only once the count reaches the cooldown.
			if(hunterSkills[i].currentCooldown<hunterSkills[i].cooldown)
			{
				hunterSkills[i].currentCooldown+=Time.deltaTime;
				hunterSkills[i].skillCD.fillAmount = 1 - (hunterSkills[i].currentCooldown / hunterSkills[i].cooldown);
				hunterSkills[i].canUse=false;
			}
			else
			{
				hunterSkills[i].canUse=true;
			}
		}
	}
	
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if(hit.gameObject.tag=="Decoration")
			print("hit");
	}
	
	
	
	[System.Serializable]
	public class Skill
	{
		public string name;
		public int damage;
		public float cooldown;
		public float currentCooldown;
		public bool canUse;
		public string[] animations;
		public float animTime;
		public UISprite skillSprite;
		public UISprite skillCD;
	}
	
	
	
	/// <summary>
	/// These public entry points repeat the key checks so the same start and end paths can be
	/// triggered from outside this class.
	/// </summary>
	public void act_InputBasicAttackDown()
	{
		if(hunterSkills[0].canUse && !characterBase.stunned)
			BasicAttackStart();
	}
	
	public void act_InputBasicAttackUp()
	{
		if(isBasicAttack)
			BasicAttackEnd();
	}

	public void act_InputFrostAttackDown()
	{
		if(hunterSkills[1].canUse && !characterBase.stunned)
			FrostAttackStart();
	}
	
	public void act_InputFrostAttackUp()
	{
		if(isFrostAttack)
			FrostAttackEnd();
	}

	public void act_InputShockAttackDown()
	{
		if(hunterSkills[2].canUse && !characterBase.stunned)
			ShockAttackStart();
	}
	
	public void act_InputShockAttackUp()
	{
		if(isShockAttack)
			ShockAttackEnd();
	}

	public void act_InputSprint()
	{
		if(hunterSkills[3].canUse && !characterBase.stunned)
			StartSprint();
	}
}
