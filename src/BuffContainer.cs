/*
 * Controls one networked buff pickup whose state is driven by the master client. The master picks
 * a buff by index, and the buffered ActivateBuff RPC shows that child, enables the pickup collider
 * and records the buff type on every client, late joiners included. DisableBuff hides all children
 * and turns the collider off, and the master then schedules a new pick 10 seconds later. When the
 * master changes, the new master takes ownership and re-sends whichever state the collider shows.
 */
using UnityEngine;
using System.Collections;

public class BuffContainer : MonoBehaviour {

	public BuffBase[] buffBases;

	public BuffBase.BuffType currentBuffType;
    public int currentBuff;
	public float renew;
	public int enrageStats;
	public float speedAmount;
    [SerializeField]
    BoxCollider colliderobj;

    void Start()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The first pick comes after a random whole number of seconds from 1 to 4, since the
            // int overload of Random.Range excludes its upper bound.
            StartCoroutine(activateBuffProcess(Random.Range(1, 5)));
            GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.masterClient.ID);
        }
    }

    IEnumerator activateBuffProcess(float timer)
    {
        yield return new WaitForSeconds(timer);
        if (PhotonNetwork.isMasterClient)
        {
            // Gives index 0, 1 or 2; if the index is not below the number of buff bases,
            // ActivateBuff only logs a warning.
            currentBuff = Random.Range(0, 3);
            GetComponent<PhotonView>().RPC("ActivateBuff", PhotonTargets.AllBuffered, currentBuff);
        }
    }

    [PunRPC]
    public void ActivateBuff(int rnd)
    {
        if (rnd < buffBases.Length)
        {
            currentBuff = rnd;
            colliderobj.enabled = true;
            buffBases[rnd].gameObject.SetActive(true);
            currentBuffType = buffBases[rnd].buffType;
            for (int i = 0; i < buffBases.Length; i++)
            {
                if (i != rnd)
                {
                    buffBases[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            Debug.LogWarning("ACTIVATE ERROR");
        }
    }

    [PunRPC]
    public void DisableBuff()
    {
        foreach (BuffBase item in buffBases)
        {
            item.gameObject.SetActive(false);
        }
        colliderobj.enabled = false;
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(activateBuffProcess(10f));
        }
    }
    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        GetComponent<PhotonView>().TransferOwnership(newMaster.ID);
        if (PhotonNetwork.isMasterClient)
        {
            if (!colliderobj.enabled)
            {
                GetComponent<PhotonView>().RPC("DisableBuff", PhotonTargets.AllBuffered);
            }
            else
            {
                GetComponent<PhotonView>().RPC("ActivateBuff", PhotonTargets.AllBuffered, currentBuff);
            }
        }
    }

}
