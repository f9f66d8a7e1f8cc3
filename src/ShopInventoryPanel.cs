/*
 * Keeps the shop's coin label in step with PlayerInventory.money_count and stores the count in
 * PlayerPrefs under "money_count". The singleton is set in Awake, which runs before any Start, so
 * HelmetsPanel can call UpdateInventory after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopInventoryPanel : MonoBehaviour
{
	//-------------------- Singleton -----------------------------
		
	public static ShopInventoryPanel instance
	{ get; private set; }

	void Awake()
	{	instance = this;	}
	//----------------------------------------------------------------------------
		
	[Header("Coins count")]
	public Text money_count_text;		//Main panel text

	void Start ()
	{	LoadInventory();	}

	//------------------ Load data from PlayerInventory --------------------
	void LoadInventory()
	{
		// A negative balance is clamped to 0 and saved at once.
		if(PlayerInventory.money_count < 0)
		{
			PlayerInventory.money_count = 0;
			PlayerPrefs.SetInt("money_count", 0);
		}
			
		money_count_text.text = "" + PlayerInventory.money_count;
	}
	//-----------------------------------------------------------------------

	//--------------- Update when purchased --------------------------------
	public void UpdateInventory()
	{
		money_count_text.text = "" + PlayerInventory.money_count;
		// After a purchase the label is refreshed and the new balance persisted.
		SaveInventory ();
	}
	//-----------------------------------------------------------------------

	//--------------- In-app purchased --------------------------------

	public void AddCoins()
	{
		// Only the label is updated here. The added 1000 coins are saved on the next SaveInventory
		// call.
		PlayerInventory.money_count += 1000;
		money_count_text.text = "" + PlayerInventory.money_count;
	}

	//--------------------------- Commands save -------------------------
	public void SaveInventory ()
	{
		SaveCoinsCount ();
	}

	private void SaveCoinsCount ()
	{
		PlayerPrefs.SetInt ("money_count", PlayerInventory.money_count);
	}
	//-----------------------------------------------------------------------
}
