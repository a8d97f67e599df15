using UnityEngine;

public class AxisPlayerMove : MonoBehaviour
{
	public Transform myRotationObject;
	public float moveSpeed=5.5f;
	public bool isDead,isStunned,isSlowed,isSpellCasting,isMeleeAttack;
	
	[SerializeField]private Animator anim;
	
	private CharacterController controller;
	private float verticalSpeed;
	
	private void Start()
	{
		controller=GetComponent<CharacterController>();
	}
	
	private void Update()
	{
		Vector3 direction=new Vector3(Input.GetAxis("Horizontal"),0,Input.GetAxis("Vertical"));
		Vector3 move=Vector3.zero;
		bool run=false;
		
		if(controller.isGrounded)
			verticalSpeed=0;
		else
			verticalSpeed-=9.81f*Time.deltaTime;
		
		if(direction!=Vector3.zero && !isDead && !isStunned && !isMeleeAttack)
		{
			myRotationObject.rotation=Quaternion.LookRotation(direction);
			
			if(!isSpellCasting)
			{
				run=true;
				move=direction*(isSlowed ? moveSpeed/2 : moveSpeed);
			}
		}
		
		move.y=verticalSpeed;
		controller.Move(move*Time.deltaTime);
		anim.SetBool("Run",run);
	}
}
