/*
 * Runs a store screen that sells five one-time packs, each adding a fixed number of crystals
 * through CrystalManager.AddCrystal. Start seeds a purchased flag of 0 or 1 for each product id in
 * the encrypted preferences, connects the billing client, and hides the buttons of packs already
 * bought. A successful connection reveals the store button. Each buy button subscribes a one-shot
 * purchase handler, which credits the crystals, marks the product bought and refreshes the
 * buttons.
 */
using UnityEngine;

public class InAppManager : MonoBehaviour {

	public GameObject questScreen;
	public GameObject inAppScreen;
	public GameObject btnInAppButton;
	public GameObject btn750;
	public GameObject btn1500;
	public GameObject btn3500;
	public GameObject btn7500;
	public GameObject btn11250;
	/// <summary>
	/// Static so other components can read it; it stays false until the connection callback reports
	/// success.
	/// </summary>
	public static bool inAppConnected = false;
	/// <summary>
	/// Each string is both the store product id and the preference key of that pack's purchased
	/// flag, and the purchase handler relies on this when it stores result.product.id.
	/// </summary>
	string honor750 = "honor750";
	string honor1500 = "honor1500";
	string honor3500 = "honor3500";
	string honor7500 = "honor7500";
	string honor11250 = "honor11250";
	
	void Start() 
	{
		EncryptedPlayerPrefs.keys = new string[] {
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

		// Flags start at 0 (not bought); existing values are left alone, so a bought pack stays
		// bought across launches.
		if (!EncryptedPlayerPrefs.HasKey(honor750))
		{
			EncryptedPlayerPrefs.SetInt(honor750, 0);
		}

		if (!EncryptedPlayerPrefs.HasKey(honor1500))
		{
			EncryptedPlayerPrefs.SetInt(honor1500, 0);
		}

		if (!EncryptedPlayerPrefs.HasKey(honor3500))
		{
			EncryptedPlayerPrefs.SetInt(honor3500, 0);
		}

		if (!EncryptedPlayerPrefs.HasKey(honor7500))
		{
			EncryptedPlayerPrefs.SetInt(honor7500, 0);
		}

		if (!EncryptedPlayerPrefs.HasKey(honor11250))
		{
			EncryptedPlayerPrefs.SetInt(honor11250, 0);
		}


		// The handler is attached before Connect, so it is in place whenever the connection result
		// arrives.
		UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.Connect();
		DisableButtons();
	}

	void DisableButtons()
	{
		int idHonor750 =EncryptedPlayerPrefs.GetInt(honor750);

		// A button stays visible for any value other than 1; a flag of 0 shows btn750, and 1 hides
		// it.
		btn750.SetActive(idHonor750!= 1);

		int idHonor1500 =EncryptedPlayerPrefs.GetInt(honor1500);
		
		btn1500.SetActive(idHonor1500!= 1);


		int idHonor3500 =EncryptedPlayerPrefs.GetInt(honor3500);
		
		btn3500.SetActive(idHonor3500!= 1);


		int idHonor7500 =EncryptedPlayerPrefs.GetInt(honor7500);
		btn7500.SetActive(idHonor7500!= 1);

		int idHonor11250 =EncryptedPlayerPrefs.GetInt(honor11250);
		btn11250.SetActive(idHonor11250!= 1);
	}
	
	void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) 
	{
		
		// Detaching first makes the handler run once per subscription.
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
		
		if(result.isSuccess) 
		{
			inAppConnected = true;
			
			// The store button is only ever turned on here; the failure branch leaves it as it
			// was.
			btnInAppButton.SetActive(true);
		}
		else 
		{
			inAppConnected = false;
		}
	}

	public void act_OpenInAppPurchaseScreen()
	{
		questScreen.SetActive(false);
		inAppScreen.SetActive(true);
	}

	public void act_closeInappPurchaseScreen()
	{
		questScreen.SetActive(true);
		inAppScreen.SetActive(false);
	}

	public void act_750Hp()
	{
		// Each press adds one subscription, and each finished purchase removes one in
		// OnPurchaseFlowFinishedAction.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(honor750);
	}

	public void act_1500Hp()
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(honor1500);
	}
	public void act_3500Hp()
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(honor3500);
	}
	public void act_7500Hp()
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(honor7500);
	}

	public void act_11250Hp()
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(honor11250);
	}
	
	void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) {
		
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
		
		if(result.isSuccess) {
			// Product ids map to crystal amounts by exact string match; an id outside these five
			// adds nothing but is still flagged below.
			if(result.product.id == honor750)
			{
				CrystalManager.AddCrystal(750);
			}
			else if(result.product.id == honor1500)
			{
				CrystalManager.AddCrystal(1500);
			}
			else if(result.product.id == honor3500)
			{
				CrystalManager.AddCrystal(3500);
			}
			else if(result.product.id == honor7500)
			{
				CrystalManager.AddCrystal(7500);
			}
			else if(result.product.id == honor11250)
			{
				CrystalManager.AddCrystal(11250);
			}

			// Writing 1 under the product id marks the pack bought, so DisableButtons then hides
			// its button: buying honor1500 stores honor1500 = 1 and hides btn1500.
			EncryptedPlayerPrefs.SetInt(result.product.id,1);

		}
		else {
		}

		// This also runs after a failed purchase, rereading every flag.
		DisableButtons();
	}	
}
