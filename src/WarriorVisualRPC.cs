using UnityEngine;

public class WarriorVisualRPC : MonoBehaviour
{
	[SerializeField]private AudioSource basicAttackSource;
	[SerializeField]private AudioClip basicAttackClip;
	[SerializeField]private ParticleSystem[] basicAttackFXS;
	
	[SerializeField]private AudioSource bladestormSource;
	[SerializeField]private AudioClip bladestormClip;
	[SerializeField]private ParticleSystem[] bladestormFXS;
	
	[SerializeField]private GameObject thunderbolt;
	[SerializeField]private Transform thunderboltFirePoint;
	
	[SerializeField]private AudioSource chargeSource;
	[SerializeField]private AudioClip chargeClip;
	[SerializeField]private ParticleSystem[] chargeFXS;
	
	[PunRPC]public void rpc_WarriorBasicAttackSound()
	{
		basicAttackSource.PlayOneShot(basicAttackClip);
	}
	
	[PunRPC]public void rpc_WarriorBasicAttackFX()
	{
		foreach(ParticleSystem ps in basicAttackFXS)
		{
			ps.time=0;
			ps.Play();
		}
	}
	
	[PunRPC]public void rpc_StartBladestorm()
	{
		bladestormSource.PlayOneShot(bladestormClip);
		
		foreach(ParticleSystem ps in bladestormFXS)
		{
			ps.time=0;
			ps.Play();
		}
	}
	
	[PunRPC]public void rpc_StopBladestorm()
	{
		foreach(ParticleSystem ps in bladestormFXS)
		{
			ps.time=0;
			ps.Stop();
		}
	}
	
	[PunRPC]public void rpc_ThrowThunderbolt(int damage,int viewID)
	{
		GameObject bolt=Instantiate(thunderbolt,thunderboltFirePoint.position,thunderboltFirePoint.rotation);
		
		if(GetComponent<PhotonView>().isMine)
		{
			SkillManager skill=bolt.GetComponent<SkillManager>();
			skill.enabled=true;
			skill.damage=damage;
			skill.viewID=viewID;
		}
	}
	
	[PunRPC]public void rpc_StartChargeFX()
	{
		chargeSource.PlayOneShot(chargeClip);
		
		foreach(ParticleSystem ps in chargeFXS)
		{
			ps.time=0;
			ps.Play();
		}
	}
	
	[PunRPC]public void rpc_StopChargeFX()
	{
		foreach(ParticleSystem ps in chargeFXS)
		{
			ps.time=0;
			ps.Stop();
		}
	}
}
