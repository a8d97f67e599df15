/*
 * Keeps the player's crystal balance in a static counter that is backed by the encrypted
 * preference "crystal", and shows it on a label. Start sets the cipher keys and writes 0 if the
 * entry is absent. AddCrystal and RemoveCrystal reload the stored value, adjust it and write it
 * back. Update redraws the label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrystalManager : MonoBehaviour {

		[SerializeField] UILabel lbl_Crystal;
	
		/// <summary>
		/// Shared by all instances and by the static methods; it mirrors the value last read from
		/// or written to "crystal".
		/// </summary>
		public static int totalCrystal;

		// Use this for initialization
		void Start () {
				// The keys are assigned before the HasKey and GetInt calls below, which read the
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

				if (!EncryptedPlayerPrefs.HasKey ("crystal")) {
						EncryptedPlayerPrefs.SetInt ("crystal", 0);
				}

				
				totalCrystal = EncryptedPlayerPrefs.GetInt ("crystal");
		}
	
		public static void AddCrystal (int amount)
		{
				// The stored value is reread instead of the static field being trusted, so the sum
				// builds on what was last saved: a stored 100 plus 750 saves 850.
				totalCrystal = EncryptedPlayerPrefs.GetInt ("crystal");
				totalCrystal += amount;
				EncryptedPlayerPrefs.SetInt ("crystal", totalCrystal);
		}

		public static void RemoveCrystal (int amount)
		{
				totalCrystal = EncryptedPlayerPrefs.GetInt ("crystal");
				totalCrystal -= amount;
				EncryptedPlayerPrefs.SetInt ("crystal", totalCrystal);
		}
	
		// Update is called once per frame
		void Update () {
				lbl_Crystal.text = totalCrystal.ToString ();
		}
}
