/*
 * Dresses a character model by activating one child under each equipment slot and assigning a
 * cloth material to its Base mesh. WearSkin takes an index for each slot. For each slot it walks
 * the first three children and leaves only the child at that index active.
 */
using UnityEngine;
using Pathfinding;
using UnityEngine.SceneManagement;

public class SkinEquipment : MonoBehaviour {

    public Transform headExtraSlot;
    public Transform helmetSlot;
    public Transform mainHandSlot;
    public Transform offHandSlot;
    public Transform backSlot;
    public Transform fxSlot;

    public SkinnedMeshRenderer smr;
    public Material[] cloths;


    /// <summary>
    /// Each slot needs at least three children, since GetChild(0) to GetChild(2) are called. An
    /// index outside 0 to 2, such as -1, matches no child and hides the whole slot. E.g.
    /// helmetIndex 1 shows child 1 and hides children 0 and 2.
    /// </summary>
    public void WearSkin(int headIndex, int helmetIndex, int mainHandIndex, int offHandIndex, int backIndex, int fxIndex, int clothIndex) {

        for (int i = 0; i < 3; i++) {
            if (i == headIndex) {
                headExtraSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                headExtraSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == helmetIndex) {
                helmetSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                helmetSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == mainHandIndex) {
                mainHandSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                mainHandSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == offHandIndex) {
                offHandSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                offHandSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == offHandIndex) {
                offHandSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                offHandSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == backIndex) {
                backSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                backSlot.GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++) {
            if (i == fxIndex) {
                fxSlot.GetChild(i).gameObject.SetActive(true);
            } else {
                fxSlot.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Finds the direct child named Base and swaps its material; clothIndex must be a valid
        // index into cloths.
        transform.FindChild("Base").GetComponent<SkinnedMeshRenderer>().material = cloths[clothIndex];
    }
}
