/*
 * Photon RPC handlers for a hunter character's visual effects, run on every client that receives
 * the call. The three arrow handlers each spawn their prefab at the shared fire point. Only on the
 * copy owned by the local player is the arrow's SkillManager enabled and given the caller's damage
 * and view ID, so the other clients spawn plain arrow objects. The sprint pair plays a one-shot
 * sound and restarts every listed particle system on start, then rewinds and stops them on end.
 */
using UnityEngine;

public class HunterVisualRPC : MonoBehaviour {

    [SerializeField]
    private GameObject basicArrow;

    [SerializeField]
    private GameObject frostArrow;

    [SerializeField]
    private GameObject shockArrow;

    #region Skill First Point

    [SerializeField]
    private Transform skillFirePoint;

    #endregion



    [PunRPC]
    public void rpc_ThrowBasicArrow(int damage, int viewID)
    {
        GameObject basic =Instantiate(basicArrow, skillFirePoint.position, skillFirePoint.rotation);
        // The ownership check means every client sees the arrow, but the damage and viewID values
        // reach an enabled SkillManager only in the owner's instance.
        if (this.GetComponent<PhotonView>().isMine)
        {
            SkillManager skill = basic.GetComponent<SkillManager>();
            skill.enabled = true;
            skill.damage = damage;
            skill.viewID = viewID;
        }
        
    }

    [PunRPC]
    public void rpc_ThrowFrostArrow(int damage, int viewID)
    {
        GameObject frost = Instantiate(frostArrow, skillFirePoint.position, skillFirePoint.rotation);
        if (this.GetComponent<PhotonView>().isMine)
        {
            SkillManager skill = frost.GetComponent<SkillManager>();
            skill.enabled = true;
            skill.damage = damage;
            skill.viewID = viewID;
        }

        
    }

    [PunRPC]
    public void rpc_ThrowShockArrow(int damage, int viewID)
    {
        GameObject shock = Instantiate(shockArrow, skillFirePoint.position, skillFirePoint.rotation);
        if (this.GetComponent<PhotonView>().isMine)
        {
            SkillManager skill = shock.GetComponent<SkillManager>();
            skill.enabled = true;
            skill.damage = damage;
            skill.viewID = viewID;
        }

        
    }

    #region Sprint

    [SerializeField]
    private AudioSource sprintSource;

    [SerializeField]
    private ParticleSystem[] sprintFXS;


    [SerializeField]
    private AudioClip sprintClip;

    [PunRPC]
    public void rpc_SprintStart()
    {
        sprintSource.PlayOneShot(sprintClip);

        foreach (ParticleSystem sprintFX in sprintFXS)
        {
            // Rewinding to time zero before Play restarts an effect that is still running from its
            // beginning instead of letting it continue.
            sprintFX.time = 0;
            sprintFX.Play();
        }

        
    }

    [PunRPC]
    public void rpc_SprintEnd()
    {
        foreach (ParticleSystem sprintFX in sprintFXS)
        {
            // Rewinding before Stop leaves the systems at their start, ready for the next sprint.
            sprintFX.time = 0;
            sprintFX.Stop();
        }


        
    }
    #endregion
}
