using UnityEngine;

public class SkinManager : MonoBehaviour
{
	public SkinEquipment warriorModel,mageModel,hunterModel;
	
	public void SelectedCharacterShowSkin()
	{
		if(MenuManager.selectedCharacter=="Warrior")
			WearSkin(warriorModel,EncryptedPlayerPrefs.GetInt("warriorSkin"));
		else if(MenuManager.selectedCharacter=="Mage")
			WearSkin(mageModel,EncryptedPlayerPrefs.GetInt("mageSkin"));
		else if(MenuManager.selectedCharacter=="Hunter")
			WearSkin(hunterModel,EncryptedPlayerPrefs.GetInt("hunterSkin"));
	}
	
	private void WearSkin(SkinEquipment model,int i)
	{
		model.WearSkin(i,i,i,i,i,i,i);
	}
}
