/*
 * Equips the character with the helmet, spear and protective-skill icon stored in the static
 * PlayerInventory. On Start a helmet is spawned only when the stored helmet id is nonzero, and
 * then the spear and skill are applied. A helmet is a prefab loaded from Resources by a path built
 * from the id. It is parented to the head, and the prefab's own position is reused as its local
 * offset. Any hat spawned earlier is destroyed first, so repeated SpawnHat calls from the shop
 * leave one hat on the head.
 */
using UnityEngine;
using UnityEngine.UI;
public class EquipOnPlayer : MonoBehaviour 
{

	[Header("Helmets")]
	public GameObject player_helmet;
	public Vector2 player_helmet_coords;
	public Transform player_head;
	/// <summary>
	/// Holds the instance made by PutHatOnHead, so that the next call can destroy it before
	/// spawning another.
	/// </summary>
	private GameObject current_hat;

	[Header("Spears")]
	public Sprite[] spears;
	public SpriteRenderer player_spear_spr_rnd;
	public Sprite[] spears_blade;
	public SpriteRenderer player_spears_blade_spr_rnd;

	[Header("Skills")]
	public Image current_skill;
	public Sprite[] skill_sprites;
	public PlayerAimingSpear_0 player_aiming_spear_0;

	public GameObject snow;

    private void Start ()
	{
		if(PlayerInventory.current_helmet_id != 0)
			SpawnHat ();
		
		SpawnSpear ();
		EquipSkill();
	}

	public void SpawnHat ()
	{
		PutHatOnHead (PlayerInventory.current_helmet_id);
	}

	void PutHatOnHead (int hat_id)
	{
		// This reads current_helmet_id rather than the argument, and it runs before the zero
		// check, so taking the hat off also hides the snow object.
		if (PlayerInventory.current_helmet_id == 35)
			snow.SetActive (true);
		else
			snow.SetActive (false);

		if (hat_id == 0)
		{
			if (current_hat != null)
				Destroy (current_hat);
			
			//WEAR NO HAT
			return;
		}

		hat_id -= 1;


		if (current_hat != null)
			Destroy (current_hat);

		player_helmet = Resources.Load<GameObject>("Prefabs/Helmets/Helmet_" + PlayerInventory.current_helmet_id);
		// The prefab's authored position is read as the hat's offset relative to the head, and
		// applied as localPosition once the hat is parented.
		player_helmet_coords = player_helmet.transform.position;

		current_hat = Instantiate (player_helmet, new Vector2(-20,-20), transform.rotation, player_head);

		current_hat.transform.localPosition = player_helmet_coords;
		current_hat.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		// Marks the spawned copy as worn, so its HelmetController can tell it apart from other
		// helmet instances.
		current_hat.GetComponent<HelmetController>().is_on_player = true;

	}

	public void SpawnSpear()
	{
		// The same spear id indexes the prefab path and both sprite arrays, so each array needs an
		// entry at every id the inventory can hold.
		player_aiming_spear_0.spear_bullet = Resources.Load<GameObject>("Prefabs/Spears/spear_" + PlayerInventory.current_spear_id);
		player_spear_spr_rnd.sprite = spears[PlayerInventory.current_spear_id];
		player_spears_blade_spr_rnd.sprite = spears_blade[PlayerInventory.current_spear_id];
	}

	public void EquipSkill()
	{
		// A value of -1 means no skill is chosen, and the icon keeps whatever sprite it already
		// had.
		if (PlayerInventory.current_protective_skill == -1)
			return;
		
		current_skill.sprite = skill_sprites [PlayerInventory.current_protective_skill];
	}
}
