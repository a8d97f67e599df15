/*
 * Photon RPC receivers for the mage's spell visuals, invoked by name on all clients from
 * MageClass. The two projectile handlers spawn their prefab at the fire point. Only the owner's
 * copy has its SkillManager enabled and given damage and viewID. The frost nova handler plays a
 * sound and restarts its particle systems. The teleport handler moves this object and plays its
 * effects.
 */
using UnityEngine;

public class MageVisualRPC : MonoBehaviour {

    #region IceLance Variables

    [SerializeField]
    private GameObject iceLance;

    #endregion


    [SerializeField]
    private GameObject frostBolt;

    #region Skill First Point

    [SerializeField]
    private Transform skillFirePoint;

    #endregion

    [PunRPC]
    public void rpc_ThrowIcelance(int damage,int viewID)
    {
        GameObject ice = Instantiate(iceLance, skillFirePoint.position, skillFirePoint.rotation);

        // Every client sees the projectile, but only the owning client's instance gets an enabled
        // SkillManager with the sent values.
        if (GetComponent<PhotonView>().isMine)
        {
            SkillManager skill = ice.GetComponent<SkillManager>();
            skill.enabled = true;
            skill.damage = damage;
            skill.viewID = viewID;
        }

        
    }

    [PunRPC]
    public void rpc_ThrowFrostbolt(int damage, int viewID)
    {
        GameObject frost = Instantiate(frostBolt, skillFirePoint.position, skillFirePoint.rotation);

        if (GetComponent<PhotonView>().isMine)
        {
            SkillManager skill = frost.GetComponent<SkillManager>();
            skill.enabled = true;
            skill.damage = damage;
            skill.viewID = viewID;
        }

        
    }


    #region Frost Nova

    [SerializeField]
    private AudioSource frostNovaSource;


    [SerializeField]
    private AudioClip frostNovaClip;

    [SerializeField]
    private ParticleSystem[] frostNovaFXS;

    #endregion

    [PunRPC]
    public void rpc_Frostnova()
    {
        frostNovaSource.PlayOneShot(frostNovaClip);

        foreach (ParticleSystem frostnovaFX in frostNovaFXS)
        {
            frostnovaFX.time = 0;
            frostnovaFX.Play();
        }
    }

    #region Teleport

    [SerializeField]
    private AudioClip teleportClip;

    [SerializeField]
    private ParticleSystem[] teleportFXS;

    #endregion

    [PunRPC]
    public void rpc_Teleport(Vector3 nextpos)
    {
        // The position is set directly on every client from the destination computed by the
        // caster. The teleport clip plays through the frost nova audio source.
        transform.position = nextpos;
        frostNovaSource.PlayOneShot(teleportClip);

        foreach (ParticleSystem teleportFX in teleportFXS)
        {
            // Rewinding to time zero lets a repeated teleport restart effects that are still
            // playing.
            teleportFX.time = 0;
            teleportFX.Play();
        }
    }

}
