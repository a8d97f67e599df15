/*
 * Drives a mage character's four skills from keys 1 to 4 or from UI buttons, and counts down each
 * skill's cooldown every frame. The mageSkills list is indexed by position: 0 is ice lance, 1
 * frostbolt, 2 frost nova and 3 teleport, so it needs at least four entries. Ice lance and
 * frostbolt are press-and-hold: pressing shows the aim arrow and flags the mover as casting, and
 * releasing resets the cooldown and sends the throw RPC. Frost nova and teleport fire at once.
 * Damage is computed here from CharacterBase stats and passed through Photon RPCs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MageClass : MonoBehaviour
{

    [SerializeField]
    private Animator anim;

    #region Mage Skills
    /// <summary>
    /// Per-skill settings and runtime state, edited in the inspector. currentCooldown counts up
    /// from zero toward cooldown, canUse is recomputed from them each frame, and skillCD is the
    /// sprite whose fill shows the remaining cooldown.
    /// </summary>
    [Serializable]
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

    public List<Skill> mageSkills;
    /// <summary>
    /// isCasting blocks all new skill input in CheckInputs. isIceLance and isFrostBolt record which
    /// hold skill is being aimed, so the matching release ends it.
    /// </summary>
    bool isCasting;
    bool isIceLance;
    bool isFrostBolt;
    Vector3 nextTeleportPos;

    [SerializeField]
    private SpriteRenderer skillArrow;
    #endregion




    #region IceLance

    [SerializeField]
    private GameObject iceLance;

    #region IceLance First Points

    [SerializeField]
    private Transform iceLanceFirePoint;

    #endregion

    #endregion

    private CharacterBase characterBase;

    void Start()
    {

        characterBase = GetComponent<CharacterBase>();

    }

    void Update()
    {

        CheckInputs();

        CheckAndRefreshCooldowns();
    }



    #region Ice Lance
    /// <summary>
    /// Starts aiming only. Nothing is thrown and no cooldown begins until IceLanceEnd runs on
    /// release.
    /// </summary>
    public void IceLanceStart()
    {
        isCasting = true;
        isIceLance = true;
        GetComponent<AxisPlayerMove>().isSpellCasting = true;
        skillArrow.enabled = true;

    }

    public void IceLanceEnd()
    {

        // Zeroing currentCooldown restarts the countdown in CheckAndRefreshCooldowns. Setting
        // canUse false here blocks reuse before the next Update recomputes it.
        mageSkills[0].currentCooldown = 0;
        mageSkills[0].canUse = false;
        isCasting = false;
        GetComponent<AxisPlayerMove>().isSpellCasting = false;
        isIceLance = false;
        skillArrow.enabled = false;
        IceLance();
    }

    void IceLance()
    {
        // Damage is agility + intellect + truncated intellect*extraIntellect/100 +
        // Random.Range(0,3), which gives 0 to 2. For example, agility 10, intellect 20 and
        // extraIntellect 50 give 10 + (20 + 10) + 0..2 = 40..42. The RPC goes to all clients with
        // this view's ID.
        GetComponent<PhotonView>().RPC("rpc_ThrowIcelance", PhotonTargets.All, characterBase.agility + (characterBase.intellect + (int)(characterBase.intellect * characterBase.extraIntellect / 100)) + UnityEngine.Random.Range(0, 3), GetComponent<PhotonView>().viewID);
    }

    #endregion

    #region Frostbolt
    public void FrostboltStart()
    {
        isCasting = true;
        isFrostBolt = true;
        GetComponent<AxisPlayerMove>().isSpellCasting = true;
        skillArrow.enabled = true;

    }

    public void FrostboltEnd()
    {
        mageSkills[1].currentCooldown = 0;
        mageSkills[1].canUse = false;
        isCasting = false;
        GetComponent<AxisPlayerMove>().isSpellCasting = false;
        isFrostBolt = false;
        skillArrow.enabled = false;
        Frostbolt();
    }

    void Frostbolt()
    {
        // Same formula as ice lance, but the intellect part is doubled. With agility 10, intellect
        // 20 and extraIntellect 50 the damage is 10 + 30*2 + 0..2 = 70..72.
        GetComponent<PhotonView>().RPC("rpc_ThrowFrostbolt", PhotonTargets.All, characterBase.agility + (characterBase.intellect + (int)(characterBase.intellect * characterBase.extraIntellect / 100)) * 2 + UnityEngine.Random.Range(0, 3), GetComponent<PhotonView>().viewID);
    }
    #endregion

    #region Frost Nova
    /// <summary>
    /// Fires immediately and locks input through isCasting until FrostNovaAct finishes half a
    /// second later. The trigger name sent to all clients is the first entry in skill 2's
    /// animations.
    /// </summary>
    void Frostnova()
    {
        isCasting = true;
        GetComponent<AxisPlayerMove>().isSpellCasting = true;
        mageSkills[2].currentCooldown = 0;
        StartCoroutine(PlayAnimation(0.5f));
        GetComponent<PhotonView>().RPC("SetTrigger", PhotonTargets.All, mageSkills[2].animations[0]);
        StartCoroutine(FrostNovaAct());
    }

    //Frost nova animasyon zamani
    IEnumerator FrostNovaAct()
    {
        float slowTime = 3f;
        float stunTime = 1f;

        // Damage is applied after the same 0.5 s delay used for the animation lock.
        yield return new WaitForSeconds(0.5f);

        GetComponent<PhotonView>().RPC("rpc_Frostnova", PhotonTargets.All);


        // OverlapSphere includes colliders that merely touch the sphere. The later centre-distance
        // check of at most 4 keeps only objects whose transform lies inside the radius.
        Collider[] colls = Physics.OverlapSphere(transform.position, 4);

        foreach (Collider h in colls)
        {

            // Only two kinds of target are handled: objects with CharacterBase tagged Enemy, and
            // objects with MinionBase tagged Minion.
            if ((h.GetComponent<CharacterBase>() != null && h.tag == "Enemy") || (h.GetComponent<MinionBase>() != null && h.tag == "Minion"))
            {

                float distance = Vector3.Distance(h.transform.position, transform.position);
                if (distance <= 4)
                {
                    if (h.tag == "Minion")
                    {
                        // Random.Range(-2, 2) with ints yields -2 to 1. With agility 10, intellect
                        // 20 and extraIntellect 50 the damage is 38..41. Each hit target is then
                        // stunned for 1 s and slowed for 3 s.
                        h.GetComponent<PhotonView>().RPC("minionTakeDamage", PhotonTargets.All, characterBase.agility + (characterBase.intellect + (int)(characterBase.intellect * characterBase.extraIntellect / 100)) + UnityEngine.Random.Range(-2, 2), GetComponent<PhotonView>().viewID);
                        h.GetComponent<PhotonView>().RPC("minionStunned", PhotonTargets.All, stunTime);
                        h.GetComponent<PhotonView>().RPC("minionSlowed", PhotonTargets.All, slowTime);
                    }
                    else
                    {
                        // Enemy characters owned by the local client are skipped. Minions are hit
                        // regardless of ownership.
                        if (!h.GetComponent<PhotonView>().isMine)
                        {
                            h.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, characterBase.agility + (characterBase.intellect + (int)(characterBase.intellect * characterBase.extraIntellect / 100)) + UnityEngine.Random.Range(-2, 2), GetComponent<PhotonView>().viewID);
                            h.GetComponent<PhotonView>().RPC("Stunned", PhotonTargets.All, stunTime);
                            h.GetComponent<PhotonView>().RPC("Slowed", PhotonTargets.All, slowTime);
                        }
                    }
                    
                }
            }
        }

        isCasting = false;
        GetComponent<AxisPlayerMove>().isSpellCasting = false;
    }

    #endregion

    #region Teleport
    /// <summary>
    /// Aims along myRotationObject's forward for up to 7 units and picks a destination before
    /// sending it to all clients.
    /// </summary>
    public void Teleport()
    {
        mageSkills[3].currentCooldown = 0;

        RaycastHit hit;

        Vector3 forward = GetComponent<AxisPlayerMove>().myRotationObject.TransformDirection(Vector3.forward) * 7;
        Debug.DrawRay(GetComponent<AxisPlayerMove>().myRotationObject.position, forward, Color.green);

        // Defaults to the current position, so a wall hit closer than 3 units results in no
        // movement.
        nextTeleportPos = transform.position;

        if (Physics.Raycast(GetComponent<AxisPlayerMove>().myRotationObject.position, forward, out hit, 7))
        {
            if (hit.transform.tag != "BuffContainer")
            {
                
                
                float distance = Vector3.Distance(hit.point, GetComponent<AxisPlayerMove>().myRotationObject.position);
                // The destination stops 3 units short of the hit point. A hit at distance 5 moves
                // the mage 2 units, and a hit at exactly 3 moves it 0. The ray starts at
                // myRotationObject while the offset is added to transform.position.
                if (distance >= 3)
                {
                    nextTeleportPos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * (distance-3);
                }
                

                
            }
            else
            {
                // A BuffContainer in the path is ignored and the full 7-unit jump is used, as when
                // nothing is hit.
                nextTeleportPos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * 7;
            }
        }
        else
        {
            nextTeleportPos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * 7;
        }
        GetComponent<PhotonView>().RPC("rpc_Teleport",PhotonTargets.All, nextTeleportPos);

    }


    #endregion







    /// <summary>
    /// Holds AxisPlayerMove's isMeleeAttack flag true for animTime seconds.
    /// </summary>
    IEnumerator PlayAnimation(float animTime)
    {
        GetComponent<AxisPlayerMove>().isMeleeAttack = true;
        yield return new WaitForSeconds(animTime);
        GetComponent<AxisPlayerMove>().isMeleeAttack = false;
    }

    /// <summary>
    /// Release checks come before the isCasting early return, so an aimed ice lance or frostbolt
    /// can still be released while casting is flagged.
    /// </summary>
    void CheckInputs()
    {

        //if user tring to cancel ability
        if (Input.GetKeyUp(KeyCode.Alpha1) && isIceLance)
        {
            IceLanceEnd();
        }
        if (Input.GetKeyUp(KeyCode.Alpha2) && isFrostBolt)
        {
            FrostboltEnd();
        }




        //If Mage is casting something, disable everything
        if (isCasting)
        {
            Debug.LogWarning("Casting Something");
            
            return;
        }





            //User pressed 1
        if (Input.GetKeyDown(KeyCode.Alpha1) && mageSkills[0].canUse && !characterBase.stunned)
        {
            IceLanceStart();
        }

        //User pressed 2
        if (Input.GetKeyDown(KeyCode.Alpha2) && mageSkills[1].canUse && !characterBase.stunned)
        {
            FrostboltStart();
        }

        //User pressed 3
        if (Input.GetKeyDown(KeyCode.Alpha3) && mageSkills[2].canUse && !characterBase.stunned)
        {
            Frostnova();
        }

        //User pressed 4
        if (Input.GetKeyDown(KeyCode.Alpha4) && mageSkills[3].canUse && !characterBase.stunned)
        {
            Teleport();
        }



    }



    /// <summary>
    /// Each frame, a skill on cooldown adds deltaTime to currentCooldown and sets the fill to the
    /// fraction remaining. With a cooldown of 4 and currentCooldown 1, the fill is 0.75. Once
    /// currentCooldown reaches cooldown, canUse becomes true and the fill is no longer updated. A
    /// cooldown of 0 makes a skill usable at once.
    /// </summary>
    void CheckAndRefreshCooldowns()
    {
        //Check cooldowns
        for (int i = 0; i < mageSkills.Count; i++)
        {
            if (mageSkills[i].currentCooldown < mageSkills[i].cooldown)
            {
                mageSkills[i].currentCooldown += Time.deltaTime;
                mageSkills[i].skillCD.fillAmount = 1 - (mageSkills[i].currentCooldown / mageSkills[i].cooldown);
                mageSkills[i].canUse = false;

            }
            else
            {
                mageSkills[i].canUse = true;
            }
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.tag == "Decoration")
        {
            print("hit");
        }
    }



    #region Skill Input UI Actions
    /// <summary>
    /// Touch or UI equivalents of the key handlers, with the same canUse and stun checks. These
    /// checks do not consult isCasting.
    /// </summary>
    public void act_InputIceLanceDown()
    {
        if (mageSkills[0].canUse && !characterBase.stunned)
        {
            IceLanceStart();
        }
    }

    public void act_InputIceLanceUp()
    {
        if (isIceLance)
        {
            IceLanceEnd();
        }

    }

    public void act_InputFrostboltDown()
    {
        if (mageSkills[1].canUse && !characterBase.stunned)
        {
            FrostboltStart();
        }
    }

    public void act_InputFrostboltUp()
    {
        if (isFrostBolt)
        {
            FrostboltEnd();
        }

    }

    public void act_InputFrostnova()
    {
        if (mageSkills[2].canUse && !characterBase.stunned)
        {
            Frostnova();
        }
    }

    public void act_InputTeleport()
    {
        if (mageSkills[3].canUse && !characterBase.stunned)
        {
            Teleport();
        }
    }
    #endregion
}
