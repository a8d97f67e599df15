/*
 * One row of the quest list. Its claim button passes the row's quest index to QuestManager. A
 * reward is granted only for a completed, unclaimed quest; otherwise a refusal sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestContainer : MonoBehaviour {

    public UILabel lbl_desc;
    public UILabel lbl_reqs;
    public UILabel lbl_reward;
    public UISprite lbl_claimIcon;
    public Transform barScale;
    public GameObject btnClaim;

    public QuestManager qm;

    public void act_ClaimReward() {
        // The button's name holds the quest index, written there by QuestManager.CheckQuests.
        int i = int.Parse(btnClaim.name);

        if (qm.quests[i].isCompleted && !qm.quests[i].isClaimed) {
            ClaimReward(i);
        } else {
            qm.questSource.PlayOneShot(qm.questCantClaimClip);
        }
    }

    void ClaimReward(int i) {

        EncryptedPlayerPrefs.SetInt(qm.quests[i].name + "Claim", 1); //Claimed
        qm.quests[i].isClaimed = true;

        CrystalManager.AddCrystal(qm.quests[i].reward);

        lbl_claimIcon.spriteName = "Accept";
        lbl_claimIcon.color = Color.white;

        qm.questSource.PlayOneShot(qm.questClaimClip);

        QuestManager.didntClaimedQuest--;
    }
}
