using UnityEngine;
using System.Collections;

public class SkillManager : MonoBehaviour
{
	public int damage;
	public int viewID;
	
	[SerializeField]private float speed;
	[SerializeField]private float range;
	
	private void Awake()
	{
		Destroy(gameObject,range/speed);
		StartCoroutine(Fly());
	}
	
	private IEnumerator Fly()
	{
		while(true)
		{
			yield return null;
			transform.position+=transform.forward*speed*Time.deltaTime;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(!enabled)
			return;
		
		if(other.tag=="Enemy")
			other.GetComponent<PhotonView>().RPC("TakeDamage",PhotonTargets.All,damage,viewID);
		else if(other.tag=="Minion")
			other.GetComponent<PhotonView>().RPC("minionTakeDamage",PhotonTargets.All,damage,viewID);
		else
			return;
		
		Destroy(gameObject);
	}
}
