/*
 * Click-to-move controller for a character with a CharacterController. While Fire1 or Fire2 is
 * held outside guiRect, each frame raycasts from the main camera through the mouse and sets a
 * target at the character's own height. While a target is set, the character turns toward it,
 * moves along its forward vector with accumulated vertical speed, and drives the animator's "run"
 * bool. Start must run first, because it caches the camera, transform and controller used by
 * Update and MoveToPosition.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (CharacterController))]
public class ARPGPlayerMove : MonoBehaviour
{
	// Public members
	public int moveSpeed = 8;
	public int rotationSpeed = 8;
	public float distanceError = 0.5f;
	public float gravity = 0.4f;
	public float rayCastDisntance = 500F;
	public LayerMask layerMask = (1 << 7);
	public Rect guiRect = new Rect (10, 170, 240, 160);
	public bool guiRectYFromBottom = true;

	// Private memeber data
	private Camera myCamera;
	private Transform myTransform;
	private Vector3 currentMoveToPos;
	private bool hasTargetPosition = false;
	private CharacterController controller;
	private Animator animator;
	private CollisionFlags collisionFlags = CollisionFlags.None;
	private bool buttonDown = false;
	private float verticalSpeed = 0f;

	void Start ()
	{
		// The mask is inverted, so raycasts hit every layer except the ones set in the field; the
		// default excludes only layer 7.
		this.layerMask = ~this.layerMask;
		
		myCamera = Camera.main;

		if (myCamera == null) {
			UnityEngine.Debug.LogError ("No main camera, please add camera or set camera to MainCamera in the tag option.");
		}

		myTransform = transform;
		controller = myTransform.GetComponent<CharacterController> ();

		try {
			animator = myTransform.GetComponentInChildren<Animator> ();
		} catch (Exception e) {
			UnityEngine.Debug.LogWarning ("No animator attached to character." + e.Message);
		}
			
	}

	public void Update ()
	{
		// only move when clicking and not in guiRect
		if (Input.GetAxis ("Fire1") > 0 || Input.GetAxis ("Fire2") > 0) { 
			// Clicks over the GUI rectangle neither retarget nor count as held.
			if (!isMouseHovering (Input.mousePosition, this.guiRect, guiRectYFromBottom)) {
				// set the target position
				Ray ray = myCamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitinfo;
				if (Physics.Raycast (ray, out hitinfo, rayCastDisntance, layerMask)) {
					// lock move on ground
					this.currentMoveToPos = hitinfo.point;
					this.currentMoveToPos.y = myTransform.position.y;
					// Clicks within distanceError leave hasTargetPosition at its previous value.
					if (Vector3.Distance (myTransform.position, currentMoveToPos) > this.distanceError) {
						this.hasTargetPosition = true;
					}
				} 

				// While held, the arrival check below cannot stop the character.
				this.buttonDown = true;
			} else {
				this.buttonDown = false;
			}
		} else {
			this.buttonDown = false;
		}

		// gravity
		this.ApplyGravity ();

		// move that position (another control's job indeed!)
		this.currentMoveToPos.y = myTransform.position.y;

		// Detect reached destination
		if (this.hasTargetPosition) {
			// rotate first
			myTransform.rotation = Quaternion.Slerp (myTransform.rotation,
				Quaternion.LookRotation (currentMoveToPos - myTransform.position), this.rotationSpeed * Time.deltaTime);
			
			// Move in the direction we currently face and deal with gravity
			this.collisionFlags = this.controller.Move (myTransform.forward * this.moveSpeed * Time.deltaTime + new Vector3 (0, this.verticalSpeed, 0));

			if (animator != null) {
				animator.SetBool ("run", true);
			}

			// Back-off only happens when the flags are exactly Sides and Below; any other
			// combination keeps moving.
			if (this.collisionFlags == (CollisionFlags.Sides | CollisionFlags.Below)) {
				this.hasTargetPosition = false;
				// back off if collided
				this.collisionFlags = controller.Move (myTransform.forward * -1 * this.moveSpeed * Time.deltaTime
					+ new Vector3 (0, this.verticalSpeed, 0));

				if (animator != null) {
					animator.SetBool ("run", false);
				}
			}

			// if we reached the target position
			if (Vector3.Distance (myTransform.position, currentMoveToPos) <= this.distanceError && !this.buttonDown) {
				this.hasTargetPosition = false;
				if (animator != null) {
					animator.SetBool ("run", false);
				}
			}
		} else if (this.verticalSpeed != 0f) {
			// verticalSpeed is passed straight to Move, so it acts as a per-frame displacement.
			this.controller.Move (new Vector3 (0, this.verticalSpeed, 0));
		}
	}

	bool IsGrounded ()
	{
		return controller.isGrounded;
	}

	void ApplyGravity ()
	{
		if (IsGrounded ()) {
			this.verticalSpeed = 0f;
		} else {
			// With gravity 0.4 at 60 frames per second, each airborne frame lowers verticalSpeed
			// by about 0.0067.
			this.verticalSpeed -= this.gravity * Time.deltaTime;
		}
	}

	public void MoveToPosition (Vector3 target)
	{
		this.currentMoveToPos = target;
		// Update resets the target's y each frame, so target.y only affects this distance check.
		if (Vector3.Distance (myTransform.position, currentMoveToPos) > this.distanceError) {
			this.hasTargetPosition = true;
		}
	}

	public void TeleportToPosition (Vector3 target)
	{
		myTransform.position = target;
	}

	public static bool isMouseHovering (Vector3 pos, Rect rect, bool yFromBottom)
	{
		float mouseX = pos.x;
		float mouseY = Screen.height - pos.y;
		float screenHeight = Screen.height;
		if (yFromBottom) {
			// The rect's y is flipped to top-origin: y 170 on a 1080-pixel screen becomes 910,
			// which is compared with the flipped mouse y.
			rect.y = screenHeight - rect.y;
		}
		return rect.Contains (new Vector2 (mouseX, mouseY));
	}
}
