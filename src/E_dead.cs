/*
 * Turns a living enemy into a ragdoll and settles the rewards for the kill. Awake makes the limb
 * rigidbodies kinematic and caches the behaviour component that matches E_hp's enemy_type. Dead is
 * reached from E_hp directly or through the fire, frozen, poison and explosion wrappers. It marks
 * the enemy dead, hands the limbs to physics, stops the type's behaviour, pays coins and score (or
 * reports to the tutorial) and starts the platform cleanup. The static OnEnemyDead event is raised
 * from the destroy methods for every type except swordsman.
 */
using UnityEngine;

public class E_dead : MonoBehaviour
{
    public Rigidbody2D[] rgd_bodies;
    public Rigidbody2D body_rgd;
    public HingeJoint2D[] hinge_joins;

    [Header("Platform under enemy")]
    public EnemyPlatform enemy_platform;
    private EnemyAimingD enemy_aiming;
    private SwordsmanMove swordsman_move;
    private E_mageAttack mage_attack;
    private EnemySpearmanAiming enemy_aiming_spearman;

    public Transform apple;
    public HelmetController helmet;

    private E_hp hp;
    public bool is_headshoted;
    public bool is_headshoted_by_ice_arrow;

    public int money_reward;

    public delegate void EnemyDeadAction();
    /// <summary>
    /// Because the event is static, one subscriber hears about every enemy. It is raised only by
    /// DestroyEnemy and DestroyAfterTime.
    /// </summary>
    public static event EnemyDeadAction OnEnemyDead;//Событие OnEnemyDead.

    private void Awake()
    {
        hp = transform.GetComponent<E_hp>();

        // Only the component for this enemy's type is cached and the others stay null, so Dead has
        // to branch on the same type.
        if (hp.enemy_type == E_hp.types_of_enemies.archer)
            enemy_aiming = transform.GetComponent<EnemyAimingD>();
        else if(hp.enemy_type == E_hp.types_of_enemies.swordsman)
            swordsman_move = transform.GetComponent<SwordsmanMove>();
        else if (hp.enemy_type == E_hp.types_of_enemies.mage)
            mage_attack = transform.GetComponent<E_mageAttack>();
        else if (hp.enemy_type == E_hp.types_of_enemies.spearman)
            enemy_aiming_spearman = transform.GetComponent<EnemySpearmanAiming>();

        // The limbs start kinematic so they follow the animation until Dead releases them to
        // physics.
        for (int i = 0; i < rgd_bodies.Length; i++)
            rgd_bodies[i].isKinematic = true;
    }

    public void Dead()
    {
        // This is set first so that E_hp's Update and damage paths return early while death is
        // processed.
        hp.isDead = true;

        body_rgd.isKinematic = false;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            if (rgd_bodies[i] != null)
                rgd_bodies[i].isKinematic = false;
        }

        Vector2 pos = new Vector2(transform.position.x + 1.0f, transform.position.y + 5f);
        Effects.instance.SpawnPlusOne(pos);

        // FrozenDead calls Dead before changing anything, so the frozen state is still visible
        // here and picks the ice sound.
        if (hp.current_state == E_hp.states.frozen)
            SoundEffects.instance.PlayIceDeadSounds();
        else
            SoundEffects.instance.PlayDeadSounds();

        if (hp.enemy_type == E_hp.types_of_enemies.archer)
        {
            enemy_aiming.KillEnemy();
            if(enemy_aiming.with_apple == true && apple != null)
                apple.SetParent(null);
        }
        else if (hp.enemy_type == E_hp.types_of_enemies.swordsman)
        {
            hp.anim.enabled = false;
            swordsman_move.KillEnemy();
        }
        else if (hp.enemy_type == E_hp.types_of_enemies.mage)
        {
            hp.anim.enabled = false;
            mage_attack.KillEnemy();
        }
        else if (hp.enemy_type == E_hp.types_of_enemies.spearman)
        {
            hp.anim.enabled = false;
            enemy_aiming_spearman.KillEnemy();
        }

        // Coins and score are given only after the tutorial is completed; during the tutorial the
        // kill is reported to Tutorial instead.
        if (GlobalVariables.tutorial_is_completed == true)
        {
            AddMoney();
            ScoreController.instance.AddPoint();
        }
        else Tutorial.instance.EnemyDead();

        KillHelmet();
        enemy_platform.DestroyAfterTime();
    }

    public void DeadFromExplosion()
    {
        Dead();
    }

    public void FireDead()
    {
        Dead();
        Effects.instance.BurnDeadEffect(hp.body_trs);
    }

    public void FrozenDead()
    {
        Dead();

        // The frozen body shatters: its hinges are disabled and the limbs are moved to layer 4.
        // Each limb is then reparented under this enemy, so it is destroyed along with the enemy
        // object.
        for (int i = 0; i < hinge_joins.Length; i++)
        {
            hinge_joins[i].enabled = false;
            hinge_joins[i].gameObject.layer = 4;
        }
        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].transform.SetParent(transform);
        }
    }

    public void PoisonDead()
    {
        Dead();
        Effects.instance.PoisonDeadEffect(hp.body_trs);
        SoundEffects.instance.PlayPoisonSound();
    }

    public void DestroyEnemy()
    {
        // A swordsman never raises the event from here, but it is still destroyed.
        if(hp.enemy_type != E_hp.types_of_enemies.swordsman && OnEnemyDead != null)
            OnEnemyDead();//Вызов события OnEnemyDead.
        Destroy(gameObject);
    }

    public void DestroyAfterTime()
    {
        if (hp.enemy_type != E_hp.types_of_enemies.swordsman && OnEnemyDead != null)
            OnEnemyDead();//Вызов события OnEnemyDead.
        Destroy(gameObject, 4f);
    }

    void KillHelmet()
    {
        if(helmet != null)
            helmet.ReleseHelmet();
    }

    public void SetHeadshoted()
    {
        is_headshoted = true;
    }

    void AddMoney()
    {
        Player_statistics.kills_count++;
        {
            if (is_headshoted_by_ice_arrow == true)
            {
                // An ice-arrow headshot pays the streak multiplier even when headshots_in_row is
                // 0. For example, a streak of 2 with a reward of 5 gives 3 × 10 = 30 coins plus
                // gold_bonus_count.
                GameInventoryPanel.instance.AddCoins((Player_statistics.headshots_in_row + 1) * (money_reward + money_reward) + SingleGameController_1.instance.gold_bonus_count);
                return;
            }

            // An ordinary headshot gets the multiplier only with a streak above 0; otherwise the
            // base reward plus the bonus is paid.
            if (is_headshoted == true && Player_statistics.headshots_in_row > 0)
                GameInventoryPanel.instance.AddCoins((Player_statistics.headshots_in_row + 1) * (money_reward + money_reward) + SingleGameController_1.instance.gold_bonus_count);
            else
                GameInventoryPanel.instance.AddCoins(money_reward + SingleGameController_1.instance.gold_bonus_count);
        }
    }
}
