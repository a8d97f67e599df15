/*
 * Lets the player pick a display language from a pop-up and keeps the chosen flag sprite name in
 * the encrypted preference "Flag", which defaults to the English flag. Each language button sets
 * Localization.language, updates the flag sprite, stores the flag name and closes the pop-up.
 * Update keeps the sprite in step with the stored value every frame.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

	public GameObject languagePopUp;
	public UISprite spriteFlag;
	// Use this for initialization
	void Start () {

		// The keys are assigned before the HasKey and GetString calls below, which go through the
		// encrypted store.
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
		if (!EncryptedPlayerPrefs.HasKey ("Flag"))
		{
			EncryptedPlayerPrefs.SetString("Flag","Flag_of_England");
		}

		// Only the sprite is restored here; Localization.language is assigned only by the act_
		// methods.
		spriteFlag.spriteName = EncryptedPlayerPrefs.GetString("Flag");
	}

	void Update()
	{
		// Because the store is read every frame, a Flag value written by any code shows on the
		// next frame.
		spriteFlag.spriteName = EncryptedPlayerPrefs.GetString("Flag");
	}

	public void act_btnLanguage()
	{
		// Toggles the pop-up: a visible one is hidden and a hidden one is shown.
		languagePopUp.SetActive(!languagePopUp.activeSelf);
	}

	public void act_EN()
	{
	
		// For each button the sprite name and the stored flag string must match, because Start and
		// Update read the stored string back as the sprite name.
		Localization.language = "İngilizce";
		spriteFlag.spriteName = "Flag_of_England";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_England");
		languagePopUp.SetActive(false);
	}

	public void act_TR()
	{
		Localization.language = "Türkçe";
		spriteFlag.spriteName = "Flag_of_Turkey";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Turkey");
		languagePopUp.SetActive(false);
	}

	public void act_GR()
	{
		Localization.language = "Almanca";
		spriteFlag.spriteName = "Flag_of_Germany";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Germany");
		languagePopUp.SetActive(false);
	}

	public void act_JP()
	{
		Localization.language = "Japonca";
		spriteFlag.spriteName = "Flag_of_Japan";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Japan");
		languagePopUp.SetActive(false);
	}

	public void act_RU()
	{
		Localization.language = "Rusça";
		spriteFlag.spriteName = "Flag_of_Russia";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Russia");
		languagePopUp.SetActive(false);
	}

	public void act_KOR()
	{
		Localization.language = "Kuzey Kore";
		spriteFlag.spriteName = "Flag_of_Korea";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Korea");
		languagePopUp.SetActive(false);
	}

	public void act_THAI()
	{
		Localization.language = "Tayvan";
		spriteFlag.spriteName = "Flag_of_Thai";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_Thai");
		languagePopUp.SetActive(false);
	}

	public void act_CH()
	{
		Localization.language = "Çince";
		spriteFlag.spriteName = "Flag_of_China";
		EncryptedPlayerPrefs.SetString("Flag","Flag_of_China");
		languagePopUp.SetActive(false);
	}
}
