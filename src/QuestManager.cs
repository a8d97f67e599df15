/*
 * Keeps a list of quests whose completed and claimed flags are stored in EncryptedPlayerPrefs,
 * under the quest name and the name plus "Claim". Start seeds the win and streak counters and then
 * calls CheckQuests. CheckQuests reads each quest's progress from the counter matching its name
 * prefix, marks the quest completed once progress reaches the target, and fills the matching row
 * of the grid. It also counts completed but unclaimed quests in the static didntClaimedQuest.
 * Update shows that count as a badge, and QuestContainer lowers it on each claim.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuestManager : MonoBehaviour {

    /// <summary>
    /// Quest definition edited in the inspector. Its name doubles as the storage key, and its
    /// prefix picks the progress counter.
    /// </summary>
    [System.Serializable]
    public class Quest {
        public string name; //key
        public string description;
        public float targetReq;
        public float currentReq;
        public int reward;
        public bool isClaimed;
        public bool isCompleted;
    }

    public List<Quest> quests = new List<Quest>();
    public AudioSource questSource;
    public AudioClip questClaimClip;
    public AudioClip questCantClaimClip;

    public GameObject grid;
    public GameObject gridPrefab;
    public GameObject scroll;
    public bool isQuestOpen;
    public GameObject questScreen;

    public GameObject didntClaimScreen;
    public UILabel lbl_didntClaim;
    /// <summary>
    /// Static count of rewards waiting to be claimed. CheckQuests resets and rebuilds it, and
    /// QuestContainer decrements it.
    /// </summary>
    public static int didntClaimedQuest = 0;

    /// <summary>
    /// Row counter and vertical offset used by SpawnQuests, which places each row 90 units below
    /// the previous one.
    /// </summary>
    int sira;
    float yPos;

    void Start() {
        EncryptedPlayerPrefs.keys = new string[24]
        {
            "KEY_PLACEHOLDER_01",
            "KEY_PLACEHOLDER_02",
            "KEY_PLACEHOLDER_03",
            "KEY_PLACEHOLDER_04",
            "KEY_PLACEHOLDER_05",
            "KEY_PLACEHOLDER_06",
            "KEY_PLACEHOLDER_07",
            "KEY_PLACEHOLDER_08",
            "KEY_PLACEHOLDER_09",
            "KEY_PLACEHOLDER_10",
            "KEY_PLACEHOLDER_11",
            "KEY_PLACEHOLDER_12",
            "KEY_PLACEHOLDER_13",
            "KEY_PLACEHOLDER_14",
            "KEY_PLACEHOLDER_15",
            "KEY_PLACEHOLDER_16",
            "KEY_PLACEHOLDER_17",
            "KEY_PLACEHOLDER_18",
            "KEY_PLACEHOLDER_19",
            "KEY_PLACEHOLDER_20",
            "KEY_PLACEHOLDER_21",
            "KEY_PLACEHOLDER_22",
            "KEY_PLACEHOLDER_23",
            "KEY_PLACEHOLDER_24",
        };

        // Seeds the progress counters at zero on first run; CheckQuests reads them.
        if (!EncryptedPlayerPrefs.HasKey("ArenaWins")) {
            EncryptedPlayerPrefs.SetInt("ArenaWins", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("BattlegroundWins")) {
            EncryptedPlayerPrefs.SetInt("BattlegroundWins", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("SelectedMVP")) {
            EncryptedPlayerPrefs.SetInt("SelectedMVP", 0);
        }

        if (!EncryptedPlayerPrefs.HasKey("ArenaStrike")) {
            EncryptedPlayerPrefs.SetInt("ArenaStrike", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("BattlegroundStrike")) {
            EncryptedPlayerPrefs.SetInt("BattlegroundStrike", 0);
        }

        // Runs after the counters are seeded, so every counter GetInt in CheckQuests finds a key.
        CheckQuests();
    }

    void Update() {
        // Shows the badge with the count only while at least one reward is waiting.
        if (didntClaimedQuest > 0) {
            didntClaimScreen.SetActive(true);
            lbl_didntClaim.text = didntClaimedQuest.ToString();
        } else {
            didntClaimScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Expects grid to already hold one QuestContainer child per quest, in the same order;
    /// GetChild(i) throws if there are fewer children.
    /// </summary>
    void CheckQuests() {
        didntClaimedQuest = 0;
        for (int i = 0; i < quests.Count; i++) {
            //IF KEY IS NOT EXISTING -> CREATE IT
            if (!EncryptedPlayerPrefs.HasKey(quests[i].name)) {
                EncryptedPlayerPrefs.SetInt(quests[i].name, 0); //Not Completed
            }
            if (!EncryptedPlayerPrefs.HasKey(quests[i].name + "Claim")) {
                EncryptedPlayerPrefs.SetInt(quests[i].name + "Claim", 0); //Not Claimed
            }

            //COMPLETED
            int completedIndex = EncryptedPlayerPrefs.GetInt(quests[i].name);
            // Stored flags are 0 or 1. Any other value logs an error and leaves the flag as it
            // was.
            if (completedIndex == 0) {

                quests[i].isCompleted = false;
            } else if (completedIndex == 1) {

                quests[i].isCompleted = true;
            } else {
                Debug.LogError("isCompleted Pref ERROR");
            }

            //CLAIMED
            int claimedIndex = EncryptedPlayerPrefs.GetInt(quests[i].name + "Claim");
            // A claimed quest is also treated as completed, whatever its stored completed flag
            // says.
            if (claimedIndex == 0) {
                //NOT CLAIMED YET
                quests[i].isClaimed = false;
            } else if (claimedIndex == 1) {
                //ALREADY CLAIMED
                quests[i].isCompleted = true;
                quests[i].isClaimed = true;
            } else {

                Debug.LogError("isClaimed Pref ERROR");
            }

            QuestContainer qc = grid.transform.GetChild(i).GetComponent<QuestContainer>();
            // The name prefix picks which counter counts as progress; e.g. "ArenaWin3" reads
            // ArenaWins. An unmatched name logs an error and keeps the inspector value.
            if (quests[i].name.StartsWith("ArenaWin")) {
                quests[i].currentReq = EncryptedPlayerPrefs.GetInt("ArenaWins");
            } else if (quests[i].name.StartsWith("BattleWin")) {
                quests[i].currentReq = EncryptedPlayerPrefs.GetInt("BattlegroundWins");
            } else if (quests[i].name.StartsWith("Mvp")) {
                quests[i].currentReq = EncryptedPlayerPrefs.GetInt("SelectedMVP");
            } else if (quests[i].name.StartsWith("ArenaStrike")) {
                quests[i].currentReq = EncryptedPlayerPrefs.GetInt("ArenaStrike");
            } else if (quests[i].name.StartsWith("BattleStrike")) {
                quests[i].currentReq = EncryptedPlayerPrefs.GetInt("BattlegroundStrike");
            } else {
                Debug.LogError("CheckQuestERROR");
            }

            // Tags the claim button with the index that QuestContainer.act_ClaimReward parses.
            qc.btnClaim.name = i.ToString();

            qc.lbl_desc.text = quests[i].description;

            // Reaching the target shows target/target, so 7 wins against a target of 5 shows 5/5,
            // and completion is persisted the first time.
            if (quests[i].currentReq >= quests[i].targetReq) {
                qc.lbl_reqs.text = quests[i].targetReq + "/" + quests[i].targetReq;

                if (!quests[i].isCompleted)
				{
                    quests[i].isCompleted = true;
                    EncryptedPlayerPrefs.SetInt(quests[i].name, 1);
                }
            } else if (quests[i].isClaimed || quests[i].isCompleted) {
                // Quests already completed or claimed also show full progress, even if the counter
                // is now below the target.
                qc.lbl_reqs.text = quests[i].targetReq + "/" + quests[i].targetReq;
            } else {
                if (EncryptedPlayerPrefs.HasKey(quests[i].name))
                    EncryptedPlayerPrefs.SetInt(quests[i].name, 0);

                // Unfinished quests show raw progress, e.g. 3/5.
                qc.lbl_reqs.text = quests[i].currentReq + "/" + quests[i].targetReq;
            }


            qc.lbl_reward.text = quests[i].reward.ToString();

            // Claimed quests show a full bar. Others show currentReq / targetReq capped at 1, so 3
            // of 5 gives 0.6.
            if (quests[i].isClaimed) {
                Vector3 tempScale = qc.barScale.localScale;
                tempScale.x = 1;
                qc.barScale.localScale = tempScale;

            } else {
                Vector3 tempScale = qc.barScale.localScale;
                tempScale.x = (quests[i].currentReq / quests[i].targetReq);

                if (tempScale.x > 1) {
                    tempScale.x = 1;
                }
                qc.barScale.localScale = tempScale;

            }


            // Accept icon when claimed; a green chest, counted as waiting, when claimable; a plain
            // chest otherwise.
            if (quests[i].isCompleted && quests[i].isClaimed) {
                qc.lbl_claimIcon.spriteName = "Accept";
            } else if (quests[i].isCompleted && !quests[i].isClaimed) {
                qc.lbl_claimIcon.spriteName = "Chest";
                qc.lbl_claimIcon.color = Color.green;

                didntClaimedQuest++;
            } else {
                qc.lbl_claimIcon.spriteName = "Chest";
            }


        }
    }


    /// <summary>
    /// Plays the tween forward while the panel is flagged open and in reverse otherwise, then flips
    /// the flag.
    /// </summary>
    public void act_btnOpenCloseQuest() {
        TweenPosition tPos = questScreen.GetComponent<TweenPosition>();
        if (isQuestOpen) {
            tPos.PlayForward();
        } else {
            tPos.PlayReverse();
        }

        isQuestOpen = !isQuestOpen;
    }

    /// <summary>
    /// Instantiates rows from gridPrefab under grid, anchors each to scroll's left and right edges,
    /// and stacks each one 90 units lower. Each claimable quest adds to didntClaimedQuest without
    /// resetting it first.
    /// </summary>
    void SpawnQuests() {
        for (int i = 0; i < quests.Count; i++) {
            GameObject temp = NGUITools.AddChild(grid, gridPrefab);
            QuestContainer questCont = temp.GetComponent<QuestContainer>();

            temp.name = i.ToString();
            questCont.btnClaim.name = i.ToString();

            temp.GetComponentInChildren<UIRect>().leftAnchor.target = scroll.transform;
            temp.GetComponentInChildren<UIRect>().rightAnchor.target = scroll.transform;
            temp.GetComponentInChildren<UIRect>().leftAnchor.absolute = 0;
            temp.GetComponentInChildren<UIRect>().rightAnchor.absolute = 0;

            questCont.lbl_desc.text = quests[i].description;
            questCont.lbl_reqs.text = quests[i].currentReq + "/" + quests[i].targetReq;
            questCont.lbl_reward.text = quests[i].reward.ToString();

            Vector3 tempScale = questCont.barScale.localScale;
            tempScale.x = (quests[i].currentReq / quests[i].targetReq);
            if (tempScale.x > 1) {
                tempScale.x = 1;
            }
            questCont.barScale.localScale = tempScale;

            if (quests[i].isCompleted && quests[i].isClaimed) {
                questCont.lbl_claimIcon.spriteName = "Accept";
            } else if (quests[i].isCompleted && !quests[i].isClaimed) {
                questCont.lbl_claimIcon.spriteName = "Chest";
                questCont.lbl_claimIcon.color = Color.green;
                didntClaimedQuest++;
            } else {
                questCont.lbl_claimIcon.spriteName = "Chest";
            }

            temp.transform.localScale = new Vector3(1, 1, 1);

            temp.transform.localPosition = new Vector3(0, yPos, 0);

            sira++;
            yPos += -90f;
        }
    }

}
