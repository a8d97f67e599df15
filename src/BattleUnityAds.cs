/*
 * Shows a rewarded-video button after a round and adds 15 crystals when the ad is watched to the
 * end. Update sets the button's visibility each frame from ad readiness, the WorldManager's
 * round-finished flag and whether the button was already used. ShowRewardedAd sets that used flag,
 * so the button stays hidden for this object's lifetime, and passes the ad result to
 * HandleShowResult.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class BattleUnityAds : MonoBehaviour {
	public GameObject btnShowReward;
	[SerializeField]
	AudioSource adsSource;
	[SerializeField]
	AudioClip adClip;
	[SerializeField]
	WorldManager worldManager;

    bool isClicked;

	void Start () {
		Advertisement.Initialize ("<UNITY_ADS_GAME_ID>");
	}

	void Update(){
        print(isClicked);
		btnShowReward.SetActive (Advertisement.IsReady ("rewardedVideo") && worldManager.isRoundFinished && !isClicked);
	}

	public void act_ShowRewardVideo(){
		ShowRewardedAd ();
	}

	public void ShowRewardedAd()
	{
        
        isClicked = true;
		ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };

		Advertisement.Show("rewardedVideo", options);
	}

	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			CrystalManager.AddCrystal (15);
			adsSource.PlayOneShot(adClip);
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}

}
