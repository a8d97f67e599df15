/*
 * Runs the main menu of a Photon multiplayer game. It seeds the stored player stats and name,
 * connects to Photon, moves between NGUI screens through button handlers, and eases a camera
 * toward a viewpoint for each character every frame. Choosing a character stores it in the static
 * selectedCharacter, swaps screens, retargets the camera and asks SkinManager to show the skin.
 * Quick, arena and private play first try to join an existing room. If that fails, Photon's
 * failure callbacks create a room with matching GameMode and MapName properties, and OnJoinedRoom
 * then loads the scene named by MapName.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Static, so the chosen character outlives this menu object; SelectCharacter sets it to
    /// "Warrior", "Mage" or "Hunter".
    /// </summary>
    public static string selectedCharacter;

    public string photonVersion;

    public string googleLink;
    public string iosLink;
    public string facebookLink;

    [Header("NGUI Screens")]
    public GameObject mainMenu;
    public GameObject charactersScreen;
    public GameObject characterZoomScreen;
    public GameObject gameModeScreen;
    public GameObject onlinesScreen;
    public GameObject loadingScreen;
    public GameObject dailyScreen;

    [Header("NGUI Button")]
    public GameObject btnPlay;
    public GameObject btnConnect;

    [Header("NGUI Labels")]
    public UILabel lbl_ConnectionState;
    public UILabel lbl_Playername;
    public UILabel lbl_countOnlinePlayer;
    public UILabel lbl_countOnlineArena;
    public UILabel lbl_privateRoomName;
    public UILabel lbl_privateRoomError;
    public UILabel lbl_Rating;
    public UILabel lbl_Kills;
    public UILabel lbl_Deaths;

    [Header("NGUI Extras")]
    public GameObject warriorInfo;
    public GameObject mageInfo;
    public GameObject hunterInfo;

    private SkinManager skinManager;

    public float camMoveSpeed;
    public Transform camPos;
    public Transform startCamPos;
    public Transform warriorCamPos;
    public Transform mageCamPos;
    public Transform hunterCamPos;
    /// <summary>
    /// The transform the camera eases toward in Update. It is reset to startCamPos when returning
    /// to the characters screen or after a disconnect.
    /// </summary>
    private Transform currentTarget;

    /// <summary>
    /// Custom properties for rooms created after a failed random join. The same table is reused,
    /// and OnPhotonRandomJoinFailed overwrites its GameMode and MapName on each call.
    /// </summary>
    private Hashtable quickRoomProperties = new Hashtable();
    private Hashtable privateRoomProperties = new Hashtable();

    /// <summary>
    /// Remembers which mode the last random join asked for, so OnPhotonRandomJoinFailed can create
    /// a room of that mode.
    /// </summary>
    private string quickGameMode = "Battleground";

    void Start() {

        // Sets the key array used by EncryptedPlayerPrefs before any of the reads and writes
        // below.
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

        // Seeds the stats on first run: 0 kills, 0 deaths and a rating of 1500. Values that
        // already exist are left alone.
        if (!EncryptedPlayerPrefs.HasKey("Kills")) {
            EncryptedPlayerPrefs.SetInt("Kills", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("Deaths")) {
            EncryptedPlayerPrefs.SetInt("Deaths", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("Ratings")) {
            EncryptedPlayerPrefs.SetInt("Ratings", 1500);
        }

        lbl_Deaths.text = EncryptedPlayerPrefs.GetInt("Deaths").ToString();
        lbl_Kills.text = EncryptedPlayerPrefs.GetInt("Kills").ToString();
        lbl_Rating.text = EncryptedPlayerPrefs.GetInt("Ratings").ToString();

        SetPlayerName();

        // Looked up on this same GameObject; SelectCharacter calls it on every character pick.
        skinManager = GetComponent<SkinManager>();

        currentTarget = startCamPos;

        // Skips connecting if Photon already reports a connection.
        if (!PhotonNetwork.connected) {
            PhotonNetwork.ConnectUsingSettings(photonVersion);
        } 
    }   

    /// <summary>
    /// Called from OnJoinedLobby; these labels are not updated anywhere else in this class.
    /// </summary>
    void ShowOnlineCounts() {
        lbl_countOnlineArena.text = PhotonNetwork.countOfRooms.ToString();
        lbl_countOnlinePlayer.text = PhotonNetwork.countOfPlayers.ToString();
    }

    void Update() {

        // Shows the connection state text while disconnected and clears it once connected.
        if (!PhotonNetwork.connected) {
            lbl_ConnectionState.text = PhotonNetwork.connectionState.ToString();
        } else {
            lbl_ConnectionState.text = string.Empty;
        }

        // Each frame the camera covers the fraction Time.deltaTime * camMoveSpeed of the remaining
        // gap, so it eases in and slows near the target. For example, at 60 fps and a speed of 3
        // it moves 5% of the gap per frame.
        camPos.position = Vector3.Lerp(camPos.position, currentTarget.position, Time.deltaTime * camMoveSpeed);
        camPos.rotation = Quaternion.Lerp(camPos.rotation, currentTarget.rotation, Time.deltaTime * camMoveSpeed);
    }


    #region NGUI Buttons
    public void act_Play() {
        mainMenu.SetActive(false);
        charactersScreen.SetActive(true);
    }

    public void act_BackToMainMenu() {
        charactersScreen.SetActive(false);
        mainMenu.SetActive(true);
    }

    public void act_BackToCharacters() {
        currentTarget = startCamPos;
        characterZoomScreen.SetActive(false);
        charactersScreen.SetActive(true);
    }

    #region Select Character Zoom
    public void act_SelectWarrior() {      
        SelectCharacter("Warrior");
    }

    public void act_SelectMage() {
        SelectCharacter("Mage");
    }

    public void act_SelectHunter() {
        SelectCharacter("Hunter");
    }
    #endregion

    public void act_Rate() {

        #region Google vs
        Application.OpenURL(googleLink);
        #endregion

    }

    public void act_Facebook() {
        Application.OpenURL(facebookLink);
    }

    /// <summary>
    /// Persists the name typed into the label so it survives restarts, and renames the local Photon
    /// player to match.
    /// </summary>
    public void ChangePlayerName() {
        EncryptedPlayerPrefs.SetString("playerName", lbl_Playername.text);
        PhotonNetwork.player.name = lbl_Playername.text;
    }

    public void act_GameModeScreen() {

        // Game modes need a Photon connection, so the button does nothing while disconnected.
        if (!PhotonNetwork.connected) {
            return;
        }

        characterZoomScreen.SetActive(false);
        gameModeScreen.SetActive(true);
    }

    public void act_BackToCharactersFromGameMode() {
        currentTarget = startCamPos;
        charactersScreen.SetActive(true);
        gameModeScreen.SetActive(false);
    }

    /// <summary>
    /// Asks for a random Battleground room with 8 players. If none matches, Photon calls
    /// OnPhotonRandomJoinFailed, which reads quickGameMode to create one.
    /// </summary>
    public void act_QuickPlay() {
        quickGameMode = "Battleground";

        PhotonNetwork.JoinRandomRoom(new Hashtable() { { "GameMode", "Battleground" } }, 8);//Max player 8
    }

    /// <summary>
    /// Same flow as act_QuickPlay, but for two-player Arena rooms.
    /// </summary>
    public void act_ArenaPlay() {
        quickGameMode = "Arena";

        PhotonNetwork.JoinRandomRoom(new Hashtable() { { "GameMode", "Arena" } }, 2);//Max player 2
    }

    public void act_PrivatePlay() {

        // Treats both an empty label and the label's prompt text as no name entered.
        if (lbl_privateRoomName.text == string.Empty || lbl_privateRoomName.text == "ENTER ROOM NAME") {
            StartCoroutine(PrivateError("ERROR: Please enter room name."));
        } else {
            // If the named room can't be joined, OnPhotonJoinRoomFailed creates it under this same
            // name.
            PhotonNetwork.JoinRoom(lbl_privateRoomName.text);
        }
    }

    /// <summary>
    /// Always restarts the Photon connection. The in-app purchase client and the game service
    /// manager are connected only if they report not being connected.
    /// </summary>
    public void act_Connect() {
        PhotonNetwork.ConnectUsingSettings(photonVersion);
        if (!UM_InAppPurchaseManager.Client.IsConnected) {
            UM_InAppPurchaseManager.Client.Connect();
        }

        if (!SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected) {
            SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
        }
    }

    /// <summary>
    /// Coroutine that shows the error for three seconds and then clears the label.
    /// </summary>
    IEnumerator PrivateError(string value) {
        lbl_privateRoomError.text = value;
        yield return new WaitForSeconds(3);
        lbl_privateRoomError.text = string.Empty;
    }
    #endregion

    void SetPlayerName() {
        if (!EncryptedPlayerPrefs.HasKey("playerName")) {
            // First run gives a random name such as "Player 417". Integer Random.Range excludes
            // its max, so the number runs from 0 to 998.
            EncryptedPlayerPrefs.SetString("playerName", "Player " + Random.Range(0, 999).ToString());
        }
        lbl_Playername.text = EncryptedPlayerPrefs.GetString("playerName");
        PhotonNetwork.playerName = lbl_Playername.text;
    }

    /// <summary>
    /// Maps a character name to its camera viewpoint. An unknown name logs a warning and leaves the
    /// camera target unchanged.
    /// </summary>
    void ShowCharacter(string characterType) {

        if (characterType == "Warrior") {
            currentTarget = warriorCamPos;
        } else if (characterType == "Mage") {
            currentTarget = mageCamPos;
        } else if (characterType == "Hunter") {
            currentTarget = hunterCamPos;
        } else {
            Debug.LogWarning("Character Select ERROR");
        }
    }

    /// <summary>
    /// Hides all three info panels first, so only the matching one ends up visible; an unknown name
    /// leaves all of them hidden.
    /// </summary>
    void ShowCharacterInfo(string characterType) {

        warriorInfo.SetActive(false);
        mageInfo.SetActive(false);
        hunterInfo.SetActive(false);

        if (characterType == "Warrior") {
            warriorInfo.SetActive(true);
        } else if (characterType == "Mage") {
            mageInfo.SetActive(true);
        } else if (characterType == "Hunter") {
            hunterInfo.SetActive(true);
        } else {
            Debug.LogWarning("Show Info ERROR");
        }
    }

    /// <summary>
    /// Stores the choice and swaps to the zoom screen. It then moves the camera, shows the matching
    /// info panel and refreshes the skin display.
    /// </summary>
    void SelectCharacter(string characterType) {
        selectedCharacter = characterType;
        characterZoomScreen.SetActive(true);
        charactersScreen.SetActive(false);
        ShowCharacter(characterType);
        ShowCharacterInfo(characterType);
        skinManager.SelectedCharacterShowSkin();
    }

	/// <summary>
	/// Photon callback for when JoinRandomRoom finds no match; it creates a visible, open room for
	/// quickGameMode. Battleground rooms hold 8 players on a random Battleground map, and Arena
	/// rooms hold 2 on Arena1. Names are a prefix plus a random number, e.g. "bg52031".
	/// </summary>
	void OnPhotonRandomJoinFailed ()
	{
		RoomOptions newRoomProperties = new RoomOptions ();
		newRoomProperties.IsVisible = true;
		newRoomProperties.IsOpen = true;

		string newRoomName = string.Empty;
		quickRoomProperties ["GameMode"] = quickGameMode;

		if (quickGameMode == "Battleground") {
			newRoomProperties.MaxPlayers = 8;
			newRoomName = "bg" + Random.Range (0, 999999).ToString ();
			// Random.Range(0, 2) returns 0 or 1, so each map is picked half the time.
			if (Random.Range (0, 2) == 1) {
				quickRoomProperties ["MapName"] = "Battleground1";
			} else {
				quickRoomProperties ["MapName"] = "Battleground2";
			}

		} else if (quickGameMode == "Arena") {
			newRoomProperties.MaxPlayers = 2;
			newRoomName = "ar" + Random.Range (0, 999999).ToString ();
			quickRoomProperties ["MapName"] = "Arena1";
		} else {
			Debug.LogError ("Warning! Quick Game Mode");
		}
		// Lists MapName and GameMode in the lobby, so later JoinRandomRoom calls can filter on
		// GameMode.
		newRoomProperties.CustomRoomPropertiesForLobby = new[]{ "MapName", "GameMode" };
		newRoomProperties.CustomRoomProperties = quickRoomProperties;
		PhotonNetwork.CreateRoom (newRoomName, newRoomProperties, TypedLobby.Default);
	}

	/// <summary>
	/// Called when JoinRoom fails, e.g. when the private room does not exist yet. It creates that
	/// room under the typed name as an 8-player Battleground on a random map.
	/// </summary>
	void OnPhotonJoinRoomFailed ()
	{
		RoomOptions newRoomProperties = new RoomOptions ();
		newRoomProperties.MaxPlayers = 8; //Max Player 8
		newRoomProperties.IsVisible = true;
		newRoomProperties.IsOpen = true;

		privateRoomProperties ["GameMode"] = "Battleground";
		if (Random.Range (0, 2) == 1) {
			privateRoomProperties ["MapName"] = "Battleground1";
		} else {
			privateRoomProperties ["MapName"] = "Battleground2";
		}
		newRoomProperties.CustomRoomPropertiesForLobby = new[]{ "MapName", "GameMode" };
		newRoomProperties.CustomRoomProperties = privateRoomProperties;
		PhotonNetwork.CreateRoom (lbl_privateRoomName.text, newRoomProperties, TypedLobby.Default);
	}

	void OnJoinedRoom ()
	{
		print ("JOINED ROOM");
		print (PhotonNetwork.room.name);
		// Stops dispatching Photon messages during the scene load; incoming messages queue until
		// dispatching is turned back on.
		PhotonNetwork.isMessageQueueRunning = false;
		// The scene name comes from the room's MapName property, which was set when the room was
		// created.
		UnityEngine.SceneManagement.SceneManager.LoadScene (PhotonNetwork.room.customProperties ["MapName"].ToString ());
		loadingScreen.SetActive (true);
	}

    /// <summary>
    /// Once in the lobby, reveals the daily, online and Play UI and hides Connect.
    /// </summary>
    void OnJoinedLobby() {
        dailyScreen.SetActive(true);
        onlinesScreen.SetActive(true);
        btnPlay.SetActive(true);
        btnConnect.SetActive(false);
        ShowOnlineCounts();
    }

    /// <summary>
    /// Returns to the main menu with every sub-screen hidden and the camera reset, and shows
    /// Connect so act_Connect can retry.
    /// </summary>
    void OnDisconnectedFromPhoton() {
        btnPlay.SetActive(false);
        btnConnect.SetActive(true);
        currentTarget = startCamPos;
        mainMenu.SetActive(true);
        charactersScreen.SetActive(false);
        characterZoomScreen.SetActive(false);
        gameModeScreen.SetActive(false);
    }
}
