/*
 * An apple pickup. On Start it may change its sprite based on the equipped helmet or the
 * gold-bonus flag. When an arrow hits it, it raises the static OnHit event, plays sounds, counts
 * an apple and spawns a particle effect. It then grants coins in the gold and new-year cases and
 * destroys itself.
 */
using UnityEngine;

public class BonusHP : MonoBehaviour {

	public int bonusHP;

	public delegate void HealAction ();
	/// <summary>
	/// Static, so every listener hears hits from any instance; it is raised with no arguments.
	/// </summary>
	public static event HealAction OnHit;


	public AudioClip[] impactSounds;


	public ParticleSystem bonusHP_Particle;
    public ParticleSystem bonusHP_Particle_gold;

    public Sprite golden_apple_spr;

    public Sprite[] new_year_spr;

    private bool is_new_year_bonus;


    void Start () {

        ChangeSprite();
    }





    void ChangeSprite()
    {
        // Helmet 35 takes priority over the gold sprite. It picks one of new_year_spr[0..3],
        // because the upper bound is exclusive, so the array needs at least four sprites.
        if (PlayerInventory.current_helmet_id == 35)
        {
            GetComponent<SpriteRenderer>().sprite = new_year_spr[Random.RandomRange(0, 4)];

            is_new_year_bonus = true;
        }
        else
        {
            if (SingleGameController_1.instance.use_helmet_with_gold_bonus)
            {
                GetComponent<SpriteRenderer>().sprite = golden_apple_spr;
            }
        }
    }




    void OnTriggerEnter2D (Collider2D other) {

        if (other.tag == "Arrow") {

			//  Event action
			if (OnHit != null) {
				OnHit ();
			}

			// impactSounds must be non-empty, or the index is out of range.
			int sound_index = Random.Range(0, impactSounds.Length);
			if (GlobalVariables.sound == true) {
                AudioSource.PlayClipAtPoint(impactSounds[sound_index], transform.position);
			}


			//	+1 apple to stats
			Player_statistics.apples_count++;


			SoundEffects.instance.PlayBonusHPSound();



            if(SingleGameController_1.instance.use_helmet_with_gold_bonus)
            {
                GameInventoryPanel.instance.AddCoins(10);

                Instantiate(bonusHP_Particle_gold, transform.position, bonusHP_Particle.transform.rotation);
            }
            else
            {
                Instantiate(bonusHP_Particle, transform.position, bonusHP_Particle.transform.rotation);
            }

            // This is added on top of the gold bonus: a new-year pickup while the gold flag is set
            // yields 10 + 50 = 60 coins.
            if(is_new_year_bonus)
            {
                GameInventoryPanel.instance.AddCoins(50);
            }

			Destroy (gameObject);
		}
	}
}
