/*
 * Scene singleton that spawns a new enemy two seconds after ME_HP reports a death, using a DOTween
 * delayed call.
 */
using UnityEngine;
using DG.Tweening;

public class ME_Spawner : MonoBehaviour {

    public GameObject[] enemies;

    public static ME_Spawner instance { get; private set; }
	// Use this for initialization
	void Awake () {
        instance = this;
    }

    void Start () {
		
	}

    public void SpawnNewEnemy(bool is_left_enemy)
    {
        DOVirtual.DelayedCall(2.0f, () =>
        {
            Spawn(is_left_enemy);
        });
    }

    private void Spawn(bool is_left_enemy)
    {
        if (is_left_enemy)
        {
            // enemies[0] is used for the left side at x = -18 and enemies[1] for the right side at
            // x = 18, both at y = -9.75.
            Instantiate(enemies[0], new Vector3(-18f, -9.75f, 0f), transform.rotation);
        }
        else
        {
            Instantiate(enemies[1], new Vector3(18f, -9.75f, 0f), transform.rotation);
        }
    }
}
