/*
 * Runs a warrior's four skills from keyboard or UI input: the basic attack, a spinning area
 * attack, an aimed thunderbolt and a forward charge. Each frame, Update reads input first, then
 * ticks cooldowns, then moves any active charge. Damage is computed locally from CharacterBase
 * stats and sent to each target through Photon RPCs to all clients, together with the attacker's
 * viewID. Visuals and sounds are broadcast the same way. isCasting blocks new keyboard skills
 * while one is in progress. Setting a skill's currentCooldown to zero starts its cooldown, and
 * CheckAndRefreshCooldowns turns that into canUse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class WarriorClass : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    /// <summary>
    /// Entries are read by fixed index (0 basic attack, 1 bladestorm, 2 thunderbolt, 3 charge), so
    /// the list needs at least four entries, and every entry needs skillCD set for the cooldown
    /// refresh.
    /// </summary>
    public List<Skill> warriorSkills;


    /// <summary>
    /// Checked only by CheckInputs, so it gates keyboard input but not the act_Input entry points.
    /// </summary>
    private bool isCasting;
    private Vector3 nextChargePos;
    public bool isCharging;

    /// <summary>
    /// True between ThunderboltStart and ThunderboltEnd; a release only fires the bolt while it is
    /// set.
    /// </summary>
    private bool isThunderbolt;

    [SerializeField]
    private SpriteRenderer thunderboltArrow;
    [SerializeField]
    private GameObject thunderbolt;
    [SerializeField]
    private Transform thunderboltFirePoint;

    CharacterBase characterBase;

    [System.Serializable]
    public class Skill
    {
        public string name;
        public int damage;
        public float cooldown;
        /// <summary>
        /// Counts up from zero to cooldown; canUse becomes true once it reaches cooldown.
        /// </summary>
        public float currentCooldown;
        public bool canUse;
        public string[] animations;
        public float animTime;
        public UISprite skillSprite;
        public UISprite skillCD;
    }

    private void Start()
    {
        characterBase = GetComponent<CharacterBase>();
    }

    private void Update()
    {
        // Input runs before the refresh, so a skill used this frame has its currentCooldown reset
        // first and is marked unusable in the same frame.
        CheckInputs();
        CheckAndRefreshCooldowns();
        Charge();
    }

    //************** BASIC ATTACK *****************

    #region 
    public void BasicAttack()
    {
        warriorSkills[0].currentCooldown = 0f;
        isCasting = true;

        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked; an empty array would throw.
        string animationName = warriorSkills[0].animations[Random.Range(0, warriorSkills[0].animations.Length)];
        GetComponent<PhotonView>().RPC("SetTrigger", PhotonTargets.All, animationName);

        StartCoroutine(PlayAnimation(warriorSkills[0].animTime));

        StartCoroutine(BasicAttackSound());

        StartCoroutine(BasicAttackCD());


        // Damage is agility + (strength + strength*extraStrength/100 truncated) * 2 - 4..6. For
        // example, agility 10, strength 20 and extraStrength 50 give 10 + (20+10)*2 = 70, minus 4,
        // 5 or 6, so 64 to 66.
        print("Basic Attack damage: " + (characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 - Random.Range(4, 7)));

        //Apply Skill Damage
        Collider[] hits = Physics.OverlapSphere(transform.position, 3f);

        foreach (Collider hit in hits)
        {
            // && binds tighter than ||, so a hit passes either as a CharacterBase tagged Enemy or
            // as a MinionBase tagged Minion.
            if (hit.GetComponent<CharacterBase>() != null && hit.tag == "Enemy" || hit.GetComponent<MinionBase>() != null && hit.tag == "Minion")

            {
                float distance = Vector3.Distance(hit.transform.position, transform.position);

                // OverlapSphere matches any collider touching the sphere; this also requires the
                // target's pivot to lie within 3 units.
                if (distance <= 3f)
                {
                    // Minions always take damage; other targets are skipped when this client owns
                    // their PhotonView. The formula is evaluated again for each target, so each
                    // one gets its own random roll.
                    if (hit.tag == "Minion")
                    {
                        print("HİT MİNİON");
                        StartCoroutine(ApplyBasicDamage(hit, characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 - Random.Range(4, 7)));
                    }
                    else if (!hit.GetComponent<PhotonView>().isMine)
                    {
                        StartCoroutine(ApplyBasicDamage(hit, characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 - Random.Range(4, 7)));
                    }
                }
            }
        }
    }

    IEnumerator ApplyBasicDamage(Collider hit, int damage)
    {
        // The damage RPC goes out 0.2 s after the swing. The effect RPC follows 0.5 s later, 0.7 s
        // after the swing.
        yield return new WaitForSeconds(0.2f);

        if (hit.tag == "Minion")
        {
            hit.GetComponent<PhotonView>().RPC("minionTakeDamage", PhotonTargets.All, damage, GetComponent<PhotonView>().viewID);
        }
        else
        {
            hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, damage, GetComponent<PhotonView>().viewID);
        }

        yield return new WaitForSeconds(0.3f);

        StartCoroutine(BasicAttackFX());
    }

    IEnumerator BasicAttackSound()
    {
        yield return new WaitForSeconds(0.2f);

        GetComponent<PhotonView>().RPC("rpc_WarriorBasicAttackSound", PhotonTargets.All);
    }

    IEnumerator BasicAttackCD()
    {
        yield return new WaitForSeconds(0.4f);

        // Keyboard input unlocks 0.4 s after the attack, whatever the skill's animTime is.
        isCasting = false;
    }

    IEnumerator BasicAttackFX()
    {
        yield return new WaitForSeconds(0.2f);

        GetComponent<PhotonView>().RPC("rpc_WarriorBasicAttackFX", PhotonTargets.All);
    }
    #endregion

    //************** BLADESTORM *****************

    #region
    IEnumerator ApplyBladeStormDamage()
    {
        // Five pulses sent 0.5 s apart, the first at once, span 2.5 s, matching the PlayAnimation
        // length. isCasting stays set for the whole spin.
        isCasting = true;
        anim.SetBool("Spin Attack", true);
        GetComponent<PhotonView>().RPC("rpc_StartBladestorm", PhotonTargets.All);

        StartCoroutine(PlayAnimation(2.5f));

        print("Bladestorm damage: " + (characterBase.agility + (characterBase.strength * 2 + (int)(characterBase.strength * characterBase.extraStrength / 100f)) - Random.Range(8, 11)));

        for (int i = 0; i < 5; i++)
        {
            print("Bladestorm");

            Collider[] hits = Physics.OverlapSphere(transform.position, 4f);

            foreach (Collider hit in hits)
            {
                if (hit.GetComponent<CharacterBase>() != null && hit.tag == "Enemy" || hit.GetComponent<MinionBase>() != null && hit.tag == "Minion")
                {
                    float distance = Vector3.Distance(hit.transform.position, transform.position);

                    if (distance <= 4f)
                    {
                        if (hit.tag == "Minion")
                        {
                            hit.GetComponent<PhotonView>().RPC("minionTakeDamage", PhotonTargets.All,
                            characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 - Random.Range(8, 11), GetComponent<PhotonView>().viewID);
                        }
                        else if (!hit.GetComponent<PhotonView>().isMine)
                        {
                            // Each pulse uses the basic-attack formula minus 8..10. With the
                            // example stats, that is 60 to 62 per target per pulse.
                            hit.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All,
                            characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 - Random.Range(8, 11), GetComponent<PhotonView>().viewID);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

        GetComponent<PhotonView>().RPC("rpc_StopBladestorm", PhotonTargets.All);
        anim.SetBool("Spin Attack", false);

        isCasting = false;
    }

    public void Bladestorm()
    {
        warriorSkills[1].currentCooldown = 0f;
        // Clears slow and stun before spinning. The keyboard path does not check stunned for this
        // skill, so it can be used from the keyboard while stunned.
        characterBase.FinishSlow();
        characterBase.FinishStun();
        StartCoroutine(ApplyBladeStormDamage());
    }
    #endregion

    //************** THUNDERBOLT *****************

    #region
    public void ThunderboltStart()
    {
        // Only aims: the bolt is thrown and the cooldown starts when ThunderboltEnd runs on
        // release.
        isCasting = true;
        GetComponent<AxisPlayerMove>().isSpellCasting = true;
        isThunderbolt = true;
        thunderboltArrow.enabled = true;
    }

    public void ThunderboltEnd()
    {
        isCasting = false;
        GetComponent<AxisPlayerMove>().isSpellCasting = false;
        isThunderbolt = false;
        thunderboltArrow.enabled = false;

        warriorSkills[2].currentCooldown = 0f;

        Thunderbolt();
    }

    private void Thunderbolt()
    {
        print("Thunderbolt damage: " + (characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f)) * 2 + Random.Range(4, 6)));

        // Unlike the melee skills, this adds 4 or 5 to the base damage. The value is fixed here
        // and handed to every client with the thrower's viewID.
        GetComponent<PhotonView>().RPC("rpc_ThrowThunderbolt", PhotonTargets.All,
            characterBase.agility + (characterBase.strength + (int)(characterBase.strength * characterBase.extraStrength / 100f))* 2 + Random.Range(4, 6), GetComponent<PhotonView>().viewID);
    }
    #endregion

    //************** CHARGE *****************

    #region
    public void Jump()
    {
        warriorSkills[3].currentCooldown = 0f;

        RaycastHit hit;

        Vector3 fwd = GetComponent<AxisPlayerMove>().myRotationObject.TransformDirection(Vector3.forward);

        Debug.DrawRay(GetComponent<AxisPlayerMove>().myRotationObject.position, fwd * 7f, Color.green);

        // This default leaves the charge target at the current position when an obstacle is nearer
        // than 3 units.
        nextChargePos = transform.position;

        if (Physics.Raycast(GetComponent<AxisPlayerMove>().myRotationObject.position, fwd, out hit, 7f))
        {
            if (hit.transform.tag != "BuffContainer")
            {
                float hitPointDistance = Vector3.Distance(hit.point, GetComponent<AxisPlayerMove>().myRotationObject.position);

                // The charge stops 3 units short of the obstacle. A hit at 5 units moves the
                // warrior 2 units; a hit at 2 units keeps it in place. BuffContainer hits are
                // ignored and give the full 7 units.
                if (hitPointDistance >= 3f)
                {
                    nextChargePos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * (hitPointDistance - 3f);
                }
            } else
            {
                nextChargePos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * 7f;
            }
            
        }
        else
        {
            nextChargePos = transform.position + GetComponent<AxisPlayerMove>().myRotationObject.forward * 7f;
        }

        GetComponent<PhotonView>().RPC("rpc_StartChargeFX", PhotonTargets.All);

        isCharging = true;
    }

    private void Charge()
    {
        if (isCharging)
        {
            // Lerp by Time.deltaTime*5 covers that share of the remaining gap each frame, so the
            // move eases out. At 60 fps it covers about 8% per frame.
            transform.position = Vector3.Lerp(transform.position, nextChargePos, Time.deltaTime * 5f);

            // Without this threshold the eased move would only creep toward the target, so the
            // charge ends within 1 unit of it.
            if (Vector3.Distance(transform.position, nextChargePos) < 1f)
            {
                StopCharging();
            }
        }      
    }
    #endregion

    private IEnumerator PlayAnimation(float animTime)
    {
        // Sets isMeleeAttack for animTime seconds, then clears it.
        GetComponent<AxisPlayerMove>().isMeleeAttack = true;
        yield return new WaitForSeconds(animTime);
        GetComponent<AxisPlayerMove>().isMeleeAttack = false;
    }

    private void CheckInputs()
    {
        //FOR FASTCAST
        if (Input.GetKeyUp(KeyCode.Alpha3) && isThunderbolt)
        {
            ThunderboltEnd();
        }

        if (isCasting)
        {
            Debug.LogWarning("Casting Something");
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha1) && warriorSkills[0].canUse && !characterBase.stunned)
        {
            BasicAttack();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && warriorSkills[1].canUse)
        {
            Bladestorm();
        }
        if (Input.GetKeyDown(KeyCode.Alpha3) && warriorSkills[2].canUse && !characterBase.stunned)
        {
            ThunderboltStart();
        }
        if (Input.GetKeyDown(KeyCode.Alpha4) && warriorSkills[3].canUse && !characterBase.stunned)
        {
            Jump();
        }
    }

    private void CheckAndRefreshCooldowns()
    {
        for (int i = 0; i < warriorSkills.Count; i++)
        {
            // With cooldown 4, one second after use currentCooldown is 1 and the fill is 0.75. A
            // cooldown of 0 always takes the else branch, so there is no division by zero.
            if (warriorSkills[i].currentCooldown < warriorSkills[i].cooldown)
            {
                warriorSkills[i].currentCooldown += Time.deltaTime;
                warriorSkills[i].skillCD.fillAmount = 1f - warriorSkills[i].currentCooldown / warriorSkills[i].cooldown;
                warriorSkills[i].canUse = false;
            }
            else
            {
                warriorSkills[i].canUse = true;
            }
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.tag == "Decoration")
        {
            print("hit");
        }

        // Any controller contact during a charge ends it and steps the warrior one unit back
        // against its facing.
        if(isCharging)
        {
            StopCharging();
            transform.position = transform.position - GetComponent<AxisPlayerMove>().myRotationObject.forward;
        }
    }

    public void StopCharging()
    {
        isCharging = false;
        // Public so other code can end a charge; the effect stops on all clients.
        GetComponent<PhotonView>().RPC("rpc_StopChargeFX", PhotonTargets.All);
    }

    public void act_InputThunderBoltDown()
    {
        // These UI entry points check canUse and stun but not isCasting, unlike the keyboard path
        // in CheckInputs.
        if (warriorSkills[2].canUse && !characterBase.stunned)
        {
            ThunderboltStart();
        }
    }

    public void act_InputThunderBoltUp()
    {
        // Counterpart to the key release in CheckInputs.
        if (isThunderbolt)
        {
            ThunderboltEnd();
        }
    }

    public void act_InputBasicAttack()
    {
        if (warriorSkills[0].canUse && !characterBase.stunned)
        {
            BasicAttack();
        }
    }

    public void act_InputBladestorm()
    {
        if (warriorSkills[1].canUse && !characterBase.stunned)
        {
            Bladestorm();
        }
    }

    public void act_InputCharge()
    {
        if (warriorSkills[3].canUse && !characterBase.stunned)
        {
            Jump();
        }
    }
}
