/*
 * Synchronises a character over Photon and sets up its local controls. On the owning client, Start
 * switches on the camera, UI, movement and whichever class script is attached. On other clients,
 * Update eases the character toward the position and rotation received in OnPhotonSerializeView.
 * Every client also resizes the health bar from the synced health each frame.
 */
using UnityEngine;

public class CharacterNetwork : Photon.MonoBehaviour 
{
	private Vector3 realPos;
	private Quaternion realRot;
	private GameObject playerCam;
	private AxisPlayerMove playerMove;
	
	private WarriorClass warriorClass;
	private MageClass mageClass;
	private HunterClass hunterClass;

	private bool initialLoad;
	private GameObject character;
	
	[SerializeField]private Animator anim;
	[SerializeField]private CharacterBase characterBase;
	
	public GameObject skillContainer,joystick;
	
	
	private void Start()
	{
		// Movement and class scripts are enabled only on the owner, so only the owning client
		// drives this character from input.
		if(photonView.isMine)
		{
			skillContainer.SetActive(true);
			joystick.SetActive(true);
			
			playerCam=transform.FindChild("Main Camera").gameObject;
			playerCam.SetActive(true);

			playerMove=GetComponent<AxisPlayerMove>();
			playerMove.enabled=true;
			
			if(GetComponent<WarriorClass>())
			{
				warriorClass=GetComponent<WarriorClass>();
				warriorClass.enabled=true;
			}
			
			if(GetComponent<MageClass>())
			{
				mageClass=GetComponent<MageClass>();
				mageClass.enabled=true;
			}

			if(GetComponent<HunterClass>())
			{
				hunterClass=GetComponent<HunterClass>();
				hunterClass.enabled=true;
			}
		}
		
		character=anim.gameObject;
	}

	private void Update()
	{
		if(!photonView.isMine)
		{
			if(initialLoad)
			{
				initialLoad=false;
				transform.position=realPos;
				transform.rotation=realRot;
			}
	
			// Each frame covers a fraction of the remaining gap: at 60 fps Time.deltaTime*10 is
			// about 0.17, so the character moves roughly a sixth of the distance. Rotation goes to
			// the animated child, which is the transform the owner sends.
			transform.position = Vector3.Lerp( transform.position, realPos, Time.deltaTime * 10);
			character.transform.rotation = Quaternion.Lerp(character.transform.rotation, realRot, Time.deltaTime * 10);
		}
		
		characterBase.healthScale=characterBase.healthBar.localScale;
		// Bar width is the health fraction: 75 of 150 gives 0.5.
		characterBase.healthScale.x= characterBase.health / characterBase.maxHealth;
		characterBase.healthBar.localScale = characterBase.healthScale;
	}
	
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo streamInfo)
	{
		// The read side must take values in exactly the write order: rotation, position, the three
		// animator bools, health, then maxHealth.
		if (stream.isWriting)
		{
			stream.SendNext(character.transform.rotation);
			stream.SendNext(transform.position);
			
			stream.SendNext(anim.GetBool("Run"));
			stream.SendNext(anim.GetBool("Spin Attack"));
			stream.SendNext(anim.GetBool("Stunned"));
			
			stream.SendNext(characterBase.health);
			stream.SendNext(characterBase.maxHealth);
			
		} 
		else
		{
			realRot = (Quaternion)stream.ReceiveNext();
			realPos = (Vector3)stream.ReceiveNext();
			
			anim.SetBool("Run",(bool)stream.ReceiveNext());
			anim.SetBool("Spin Attack",(bool)stream.ReceiveNext());
			anim.SetBool("Stunned",(bool)stream.ReceiveNext());
			
			characterBase.health=(float)stream.ReceiveNext();
			characterBase.maxHealth=(float)stream.ReceiveNext();
		}
	}
}
