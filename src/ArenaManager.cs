/*
 * Runs one two-player Photon arena match on each client. On load it reads the menu's chosen
 * character and skin, publishes the player's name and character to the room, and waits. When a
 * second player joins, the master client starts a countdown that an RPC runs on every client. Each
 * client then spawns its own networked character, at spawn point 0 on the master and 1 on the
 * other client. The WinGame RPC ends the match, updates the locally stored rating, win and streak
 * counters, then leaves the room and returns to the Menu scene. A timed feed of at most five
 * activity messages is redrawn into an NGUI grid every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
public class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Skin number read from encrypted prefs for the selected character; it is appended to the
    /// character name to form the prefab name given to PhotonNetwork.Instantiate, e.g. "Mage" and 2
    /// give "Mage2".
    /// </summary>
    int skinIndex;
    [SerializeField]
    Transform[] spawnPoints;
    /// <summary>
    /// Set at the end of Start; until then Update neither expires nor draws reports.
    /// </summary>
    bool isSetted;
    /// <summary>
    /// Overview camera that is shown before spawning; ChangeCamera(false) hides it once the
    /// player's character is created.
    /// </summary>
    public GameObject worldCam;
    
    /// <summary>
    /// One activity-feed entry; timer holds the seconds it stays listed and is counted down by
    /// Update.
    /// </summary>
    [System.Serializable]
    public class ActionReport
    {
        public string leftText;
        public string middleText;
        public string rightText;
        public Color textColor;
        public float timer;

        public ActionReport(string lt, string mt, string rt, Color c, float time)
        {
            leftText = lt;
            middleText = mt;
            rightText = rt;
            textColor = c;
            timer = time;
        }
    }

    [Header("Ngui Screens")]
    public GameObject loadingScreen;
    public GameObject alertScreen;
    public UILabel lbl_ArenaAlert;
    public UILabel lbl_myPlayer;
    public UILabel lbl_enemyPlayer;
    public UISprite img_myPlayer;
    public UISprite img_enemyPlayer;
    public GameObject btn_retire;
    public GameObject btn_cancelsearch;
    public GameObject btn_quit;
    [Header("Shadow Wall")]
    public float worldMaxX;
    public float worldMaxZ;
    public float worldMinX;
    public float worldMinZ;


    /// <summary>
    /// NGUI parent that report rows are created under, the scroll area whose edges those rows
    /// anchor to, and the row prefab.
    /// </summary>
    [Header("Action Grid")]
    [SerializeField]
    GameObject actionGrid;
    [SerializeField]
    GameObject actionScroll;
    [SerializeField]
    GameObject actionPrefab;
    

    string selectedCharacter = "";
    /// <summary>
    /// Feed shared by PostActivityRemote, which adds entries and caps the list at five, and Update,
    /// which expires entries and redraws them.
    /// </summary>
    public List<ActionReport> actionReports = new List<ActionReport>();

    public AudioSource timerSource;
    public AudioClip timerClip, startClip, lostClip, winClip;

    
    /// <summary>
    /// Set by WinGame; it blocks any later WinGame, stops spawning and turns off the rating penalty
    /// on retire or pause.
    /// </summary>
    bool isFinishedGame;

    /// <summary>
    /// Becomes true in Start on the non-master client, and on the master once a second player has
    /// joined; together with isFinishedGame it decides whether leaving costs rating.
    /// </summary>
    bool isMatchStarted;

    void Awake()
    {
        // Resumes dispatch of queued Photon messages, so buffered RPCs from the other player reach
        // this scene's PhotonView.
        PhotonNetwork.isMessageQueueRunning = true;
        Detect_SelectedCharacter();
        print(selectedCharacter + " " + skinIndex);
    }
    #region basic processes
    void Start()
    {
        // Assigns the 24-entry key table of EncryptedPlayerPrefs before the rating, win and streak
        // counters are read and written later in this class.
        EncryptedPlayerPrefs.keys = new string[24];
        EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_01";
        EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_02";
        EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_03";
        EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_04";
        EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_05";
        EncryptedPlayerPrefs.keys[5] = "KEY_PLACEHOLDER_06";
        EncryptedPlayerPrefs.keys[6] = "KEY_PLACEHOLDER_07";
        EncryptedPlayerPrefs.keys[7] = "KEY_PLACEHOLDER_08";
        EncryptedPlayerPrefs.keys[8] = "KEY_PLACEHOLDER_09";
        EncryptedPlayerPrefs.keys[9] = "KEY_PLACEHOLDER_10";
        EncryptedPlayerPrefs.keys[10] = "KEY_PLACEHOLDER_11";
        EncryptedPlayerPrefs.keys[11] = "KEY_PLACEHOLDER_12";
        EncryptedPlayerPrefs.keys[12] = "KEY_PLACEHOLDER_13";
        EncryptedPlayerPrefs.keys[13] = "KEY_PLACEHOLDER_14";
        EncryptedPlayerPrefs.keys[14] = "KEY_PLACEHOLDER_15";
        EncryptedPlayerPrefs.keys[15] = "KEY_PLACEHOLDER_16";
        EncryptedPlayerPrefs.keys[16] = "KEY_PLACEHOLDER_17";
        EncryptedPlayerPrefs.keys[17] = "KEY_PLACEHOLDER_18";
        EncryptedPlayerPrefs.keys[18] = "KEY_PLACEHOLDER_19";
        EncryptedPlayerPrefs.keys[19] = "KEY_PLACEHOLDER_20";
        EncryptedPlayerPrefs.keys[20] = "KEY_PLACEHOLDER_21";
        EncryptedPlayerPrefs.keys[21] = "KEY_PLACEHOLDER_22";
        EncryptedPlayerPrefs.keys[22] = "KEY_PLACEHOLDER_23";
        EncryptedPlayerPrefs.keys[23] = "KEY_PLACEHOLDER_24";
        lbl_myPlayer.text = PhotonNetwork.player.name;
        img_myPlayer.spriteName = selectedCharacter;
        // Stores the character as a room-visible custom property, which the RPC below reads back
        // instead of using selectedCharacter directly.
        Hashtable customProp = new Hashtable();
        customProp.Add("selectedChar", selectedCharacter);
        PhotonNetwork.player.SetCustomProperties(customProp);
        // Called locally rather than as an RPC, so this client's feed shows its own join; the
        // other client shows it through OnPhotonPlayerConnected.
        PostActivityRemote("", PhotonNetwork.player.name + " joined arena", "", Color.white, 15);
        // AllBuffered also runs the RPC on the sender and replays it to a player who joins later,
        // so each of the two players learns the other's name and sprite.
        GetComponent<PhotonView>().RPC("SetPlayerName", PhotonTargets.AllBuffered, PhotonNetwork.player.name, (string)PhotonNetwork.player.customProperties["selectedChar"], PhotonNetwork.player.ID);

        // A client that is not master joined a room that already has a master, so the match counts
        // as started and search cancelling is hidden.
        if (!PhotonNetwork.isMasterClient)
        {
            btn_cancelsearch.SetActive(false);
            isMatchStarted = true;
        }
        isSetted = true;
    }

    [PunRPC]
    void SetPlayerName(string playername, string character, int playerID)
    {
        print("RPC GELDI");
        // The buffered call also runs on the sender; comparing IDs keeps a player's own name and
        // sprite out of the opponent slots.
        if (playerID != PhotonNetwork.player.ID)
        {
            print("RPC GIRMEDI");
            lbl_enemyPlayer.text = playername;
            img_enemyPlayer.spriteName = character;
        }
    }

	void Update()
	{
		if (isSetted)
		{
			if (actionReports.Count > 0)
			{
                // Counts down each report's remaining time by the frame delta and removes the
                // report once its time reaches zero.
                for (int i = 0; i < actionReports.Count; i++)
				{
					if (actionReports[i].timer > 0)
					{
						actionReports[i].timer -= Time.deltaTime;
						continue;
					}
					actionReports.RemoveAt(i);
				}
			}

			// Rebuilds the whole feed every frame, so the rows follow the list after expiries and
			// new posts.
			DisplayActionReports(actionGrid, actionScroll, actionPrefab);

		}
	}



    #endregion basic processes
    /// <summary>
    /// Copies the menu's static choice and loads that character's saved skin; an unrecognised name
    /// leaves skinIndex at 0 and only logs a warning.
    /// </summary>
    void Detect_SelectedCharacter()
    {
        selectedCharacter = MenuManager.selectedCharacter;
        if (MenuManager.selectedCharacter == "Warrior")
        {
            skinIndex = EncryptedPlayerPrefs.GetInt("warriorSkin");
        }
        else if (MenuManager.selectedCharacter == "Mage")
        {
            skinIndex = EncryptedPlayerPrefs.GetInt("mageSkin");
        }
        else if (MenuManager.selectedCharacter == "Hunter")
        {
            skinIndex = EncryptedPlayerPrefs.GetInt("hunterSkin");
        }
        else
        {
            Debug.LogWarning("Next SKIN Error");
        }
    }
    public void ChangeCamera(bool openWorldCam)
    {
        worldCam.SetActive(openWorldCam);
    }
    IEnumerator spawnProcess(float spawnTime)
    {
        // After the delay, hides the world camera and network-instantiates this client's character
        // with identity rotation. The spawn point's rotation is then applied to the AxisPlayerMove
        // rotation object rather than to the root, and retire becomes available.
        yield return new WaitForSeconds(spawnTime);
        ChangeCamera(false);
        if (PhotonNetwork.isMasterClient)
        {

            GameObject c = PhotonNetwork.Instantiate(selectedCharacter + skinIndex.ToString(), spawnPoints[0].position, Quaternion.identity, 0);
            c.GetComponent<AxisPlayerMove>().myRotationObject.rotation = spawnPoints[0].rotation;
        }
        else
        {
            GameObject c = PhotonNetwork.Instantiate(selectedCharacter + skinIndex.ToString(), spawnPoints[1].position, Quaternion.identity, 0);
            c.GetComponent<AxisPlayerMove>().myRotationObject.rotation = spawnPoints[1].rotation;
        }
        btn_retire.SetActive(true);

    }
    public void StartSpawnProcess(float spawnTime)
    {
        // Does nothing once the match is over, so a countdown that ends after WinGame spawns no
        // character.
        if (!isFinishedGame)
        {
            StartCoroutine(spawnProcess(spawnTime));
        }
    }

    IEnumerator startArenaProcess()
    {
        // Runs only on the master when the opponent arrives: it marks the match started, hides
        // cancel, and after one second asks every client, itself included, to begin the countdown.
        isMatchStarted = true;
        btn_cancelsearch.SetActive(false);
        yield return new WaitForSeconds(1);
        GetComponent<PhotonView>().RPC("ArenaStarting", PhotonTargets.All);
    }
    [PunRPC]
    public void ArenaStarting()
    {
        // Started by name so that WinGame can stop it with StopCoroutine("startArena") if the
        // match ends during the countdown.
        StartCoroutine("startArena");
    }
    IEnumerator startArena()
    {
        // Countdown shown on every client: about 3 s of "Arena Starting...", then 3, 2, 1 one
        // second apart and "GO!", roughly 6 s in all, with spawning 0.1 s later.
        lbl_ArenaAlert.text = "Arena Starting...";
        yield return new WaitForSeconds(3f);
        lbl_ArenaAlert.text = "3";
        timerSource.PlayOneShot(timerClip);
        yield return new WaitForSeconds(1f);
        lbl_ArenaAlert.text = "2";
        timerSource.PlayOneShot(timerClip);
        yield return new WaitForSeconds(1f);
        lbl_ArenaAlert.text = "1";
        timerSource.PlayOneShot(timerClip);
        yield return new WaitForSeconds(1f);
        lbl_ArenaAlert.text = "GO!";
        timerSource.PlayOneShot(startClip);
        alertScreen.SetActive(false);
        StartSpawnProcess(0.1f);

    }
    [PunRPC]
    public void WinGame(int id, bool isWinWithDisconnect)
    {
        if (!isFinishedGame)
        {
            StopCoroutine("startArena");
            isFinishedGame = true;
            btn_retire.SetActive(false);
            btn_quit.SetActive(true);
            alertScreen.SetActive(true);
            if (PhotonNetwork.player.ID == id)
            {
                print("winner");
                // A win by disconnect still grants 40 crystals and the win sound, but rating, win
                // count and streak stay unchanged.
                if (!isWinWithDisconnect)
                {
                    // Each counter is read, incremented and written back, e.g. a Ratings value of
                    // 10 becomes 11.
                    int newRating = EncryptedPlayerPrefs.GetInt("Ratings");
                    EncryptedPlayerPrefs.SetInt("Ratings", ++newRating);

                    int newArenaWin = EncryptedPlayerPrefs.GetInt("ArenaWins");
                    EncryptedPlayerPrefs.SetInt("ArenaWins", ++newArenaWin);

                    int newStrike = EncryptedPlayerPrefs.GetInt("ArenaStrike");
                    EncryptedPlayerPrefs.SetInt("ArenaStrike", ++newStrike);
                    lbl_ArenaAlert.text = "YOU WIN!";
                }
                else
                {
                    lbl_ArenaAlert.text = "Your opponent has disconnected!";
                }
                lbl_ArenaAlert.color = Color.green;
                CrystalManager.AddCrystal(40);
                timerSource.PlayOneShot(winClip); 
            }
            else
            {
                // On the losing side the rating drops by one and the streak resets to 0.
                int newRating = EncryptedPlayerPrefs.GetInt("Ratings");
                EncryptedPlayerPrefs.SetInt("Ratings", --newRating);
                EncryptedPlayerPrefs.SetInt("ArenaStrike", 0);
                lbl_ArenaAlert.text = "YOU HAVE LOST!";
                lbl_ArenaAlert.color = Color.red;
                timerSource.PlayOneShot(lostClip);
            }
            StartCoroutine(finishingProcess());
        }
    }
    IEnumerator finishingProcess()
    {
        // Waits 3 s, then shows "Arena Closing... 3", 2 and 1 one second apart, and leaves the
        // room, which leads to OnLeftRoom.
        yield return new WaitForSeconds(3f);
        int time = 3;
        while (time > 0)
        {
            print(time);
            yield return new WaitForSeconds(1f);
            lbl_ArenaAlert.text = "Arena Closing... " + time;
            time--;
        }
        PhotonNetwork.LeaveRoom();
    }
    #region NGUI Button action
    public void act_Retire()
    {
        // Leaving before the match starts or after it ends costs nothing; leaving mid-match costs
        // one rating point and resets the streak.
        if (!isFinishedGame &&  isMatchStarted)
        {
            int newRating = EncryptedPlayerPrefs.GetInt("Ratings");
            EncryptedPlayerPrefs.SetInt("Ratings", --newRating);
            EncryptedPlayerPrefs.SetInt("ArenaStrike", 0);
        }
        PhotonNetwork.LeaveRoom();
       
    }

    public void act_CancelSearch()
    {
        PhotonNetwork.LeaveRoom();
    }

    public void act_Quit()
    {
        PhotonNetwork.LeaveRoom();
    }
    #endregion NGUI Button action
    /// <summary>
    /// Photon callback after LeaveRoom from any of the exits; it shows the loading screen and
    /// returns to the Menu scene.
    /// </summary>
    void OnLeftRoom()
    {
        loadingScreen.SetActive(true);
        SceneManager.LoadScene("Menu");
    }
    /// <summary>
    /// Runs on clients already in the room when someone joins; only the master starts the match,
    /// and the room is closed to further joins.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        PostActivityRemote("", newPlayer.name + " joined arena", "", Color.white, 15);
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(startArenaProcess());
        }
        PhotonNetwork.room.open = false;
    }
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        PostActivityRemote("", otherPlayer.name + " left arena", "", Color.white, 15);
        // The remaining player sends WinGame with its own ID and the disconnect flag, so it wins
        // without any rating change.
        GetComponent<PhotonView>().RPC("WinGame", PhotonTargets.All, PhotonNetwork.player.ID, true);
    }
    #region Action Grid
    [PunRPC]
    void PostActivityRemote(string leftText, string middleText, string rightText, Color color, float time)
    {
        // Appends the entry, and once there are more than five entries drops the oldest; e.g. a
        // sixth post removes index 0.
        actionReports.Add(new ActionReport(leftText, middleText, rightText, color, time));

        if (actionReports.Count > 5)
        {
            actionReports.RemoveAt(0);
        }
    }

    void DisplayActionReports(GameObject grid, GameObject scroll, GameObject prefab)
	{
		// Destroys every existing row, then creates one row per report. Each row's left and right
		// edges are anchored to the scroll area with zero offset, and rows are stacked 30 units
		// apart downward, so report i sits at y = -30 * i (the third at -60).
		NGUITools.DestroyChildren(grid.transform);

		for (int i = 0; i < actionReports.Count; i++)
		{

           
			GameObject actionPrefab = NGUITools.AddChild(grid, prefab);
			actionPrefab.GetComponent<UIRect>().leftAnchor.target = scroll.transform;
			actionPrefab.GetComponent<UIRect>().rightAnchor.target = scroll.transform;
            actionPrefab.GetComponent<UIRect>().leftAnchor.absolute = 0;
            actionPrefab.GetComponent<UIRect>().rightAnchor.absolute = 0;
            
            actionPrefab.name = "_ReportPrefab";
            
			// The first UILabel found in the prefab's children shows the three texts joined by
			// spaces.
			UILabel label = actionPrefab.GetComponentsInChildren<UILabel>()[0];

			label.text = actionReports[i].leftText + " " + actionReports[i].middleText + " " + actionReports[i].rightText;

			actionPrefab.transform.localScale = new Vector3(1,1,1);
			actionPrefab.transform.localPosition = new Vector3(0, i * -30, 0);
		}
	}
    #endregion Action Grid

    void OnApplicationPause(bool pause)
    {
        // Acts only when the app is being paused. A pause during a live match applies the same
        // penalty as retiring, and the client then disconnects from Photon.
        if (!pause)
            return;
        if (!isFinishedGame && isMatchStarted)
        {
            int newRating = EncryptedPlayerPrefs.GetInt("Ratings");
            EncryptedPlayerPrefs.SetInt("Ratings", --newRating);
            EncryptedPlayerPrefs.SetInt("ArenaStrike", 0);
        }
        PhotonNetwork.Disconnect();

       
    }
}
