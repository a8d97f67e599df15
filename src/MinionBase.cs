using UnityEngine;
using System.Collections;

public class MinionBase : MonoBehaviour
{
	public float health;
	public int experience;
	public bool isDead,isStunned,isSlowed;
	
	[SerializeField]private Animator anim;
	
	[PunRPC]public void minionTakeDamage(int damage,int viewID)
	{
		if(isDead)
			return;
		
		health-=damage;
		
		if(health<=0)
		{
			health=0;
			isDead=true;
			tag="Default";
			anim.SetTrigger("Die");
			
			PhotonView.Find(viewID).gameObject.GetComponent<ExperienceSystem>().AddExperience(experience);
			
			if(PhotonNetwork.isMasterClient)
				PhotonNetwork.Destroy(gameObject);
		}
	}
	
	[PunRPC]public void minionStunned(float time)
	{
		StopCoroutine("StartStun");
		StartCoroutine("StartStun",time);
	}
	
	private IEnumerator StartStun(float time)
	{
		isStunned=true;
		anim.SetBool("Stunned",true);
		yield return new WaitForSeconds(time);
		isStunned=false;
		anim.SetBool("Stunned",false);
	}
	
	[PunRPC]public void minionSlowed(float time)
	{
		StopCoroutine("StartSlow");
		StartCoroutine("StartSlow",time);
	}
	
	private IEnumerator StartSlow(float time)
	{
		isSlowed=true;
		yield return new WaitForSeconds(time);
		isSlowed=false;
	}
}
