/*
 * Marks a damageable part of an enemy: a hit applies this part's damage to the shared ME_HP, plays
 * its sound type and attaches blood at the blade.
 */
using UnityEngine;

public class ME_CriticalPoint : MonoBehaviour {

    public ME_HP hp;
    public float damage;
    public int sound_type;

    public GameObject blood_particle;

    // Use this for initialization
    void Start () {
		
	}

    /// <summary>
    /// Расчитывает урон
    /// </summary>
    public void TakeHit(Transform blade, float arrow_z)
    {
        hp.TakeDamage(damage);
        hp.PlayImpactSound(sound_type);
        // Damage is applied before the sound and blood, so a killing hit still gets both.
        SpawnBlood(blade, arrow_z);
    }
    public void SpawnBlood(Transform blade, float arrow_z)
    {
        GameObject blood = Instantiate(blood_particle, blade.position, transform.rotation);
        // The arrow's 2D angle becomes the X rotation with Y at -90, aiming the particles along
        // the arrow; parenting keeps the blood on this part.
        blood.transform.rotation = Quaternion.Euler(new Vector3(arrow_z, -90, 0));
        blood.transform.SetParent(transform);
    }
}
