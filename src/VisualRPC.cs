/*
 * Handles Photon RPCs that replay a character's level label and its level-up, enrage, renew and
 * swift effects on each client that receives the call. Each start handler plays its one-shot clip
 * through the shared levelSourceFX source and restarts every particle system in its array.
 * StopEnrage and rpc_SwiftEnd halt the same arrays without sound. rpc_ShowLevel also writes the
 * level into the ExperienceSystem on the same object.
 */
using UnityEngine;

public class VisualRPC : MonoBehaviour {

    [SerializeField]
    UILabel lbl_Level;

    [SerializeField]
    ParticleSystem[] levelUpFXS;

    [SerializeField]
    AudioClip levelUpClip;

    [SerializeField]
    AudioSource levelSourceFX;

    [SerializeField]
    ParticleSystem[] engrageFX;

    [SerializeField]
    AudioClip enrageClip;

    [SerializeField]
    ParticleSystem[] renewFX;

    [SerializeField]
    AudioClip renewClip;

    [SerializeField]
    ParticleSystem[] swiftFX;

    [SerializeField]
    AudioClip swiftClip;

    [PunRPC]
    public void rpc_ShowLevel(int level)
    {
        // Keeps the ExperienceSystem on this object in step with the shown number, so that
        // component must sit on the same GameObject.
        GetComponent<ExperienceSystem>().currentLevel = level;
        lbl_Level.text = level.ToString();
    }

    [PunRPC]
	public void rpc_LevelUpFX()
    {
        levelSourceFX.PlayOneShot(levelUpClip);
        foreach(ParticleSystem ps in levelUpFXS)
        {
            // Rewinding to zero before Play makes an effect that is still running start again from
            // its beginning.
            ps.time = 0f;
            ps.Play();
        }
    }

    [PunRPC]
    public void GetEnrage()
    {
        levelSourceFX.PlayOneShot(enrageClip);
        foreach(ParticleSystem ps in engrageFX)
        {
            ps.time = 0f;
            ps.Play();
        }
    }

    [PunRPC]
    public void StopEnrage()
    {
        foreach(ParticleSystem ps in engrageFX)
        {
            ps.time = 0f;
            ps.Stop();
        }
    }

    [PunRPC]
    public void rpc_Renew()
    {
        levelSourceFX.PlayOneShot(renewClip);
        foreach (ParticleSystem ps in renewFX)
        {
            ps.time = 0f;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_SwiftStart()
    {
        levelSourceFX.PlayOneShot(swiftClip);
        foreach (ParticleSystem ps in swiftFX)
        {
            ps.time = 0f;
            ps.Play();
        }
    }

    [PunRPC]
    public void rpc_SwiftEnd()
    {
        foreach (ParticleSystem ps in swiftFX)
        {
            ps.time = 0f;
            ps.Stop();
        }
    }
}
