/*
 * Holds an enemy's health and its single elemental state, and sends every hit either toward death
 * or toward a state change. TakeDamage is the entry point from body parts: it records arrow
 * statistics, plays the impact and blood effects, subtracts the damage, and then either kills
 * through E_dead or applies burn, freeze or poison. Update counts down the active state's timer
 * each frame, applying fire or poison damage per second taken from CurrentWeapon, and returns the
 * state to normal when the timer ends. Freezing swaps the body sprites to ice versions and stops
 * the animator and the type's behaviour; thawing reverses this.
 */
using UnityEngine;

public class E_hp : MonoBehaviour {

    public types_of_enemies enemy_type;

    [Header("Health and health states")]
    public float hp;
    public states current_state;
    public Animator anim;

    /// <summary>
    /// E_dead.Dead sets this flag; once it is true, Update and most damage paths return early.
    /// </summary>
    [HideInInspector]
    public bool isDead;

    private EnemyAimingD enemy_aiming;
    private SwordsmanMove swordsman_move;
    private EnemySpearmanAiming enemy_aiming_spearman;

    private E_dead e_dead;


    private float birning_time;
    private float freezing_time;
    private float poisoning_time;

    private GameObject poison;

    public Transform body_trs;

    public SpriteRenderer[] body_sprites;

    public enum states
    {
        normal, on_fire, frozen, poisoned
    }

    public enum types_of_enemies
    {
        archer, swordsman, mage, spearman
    }

    private void Awake()
    {
        e_dead = transform.GetComponent<E_dead>();

        if (enemy_type == types_of_enemies.archer)
            enemy_aiming = transform.GetComponent<EnemyAimingD>();
        else if (enemy_type == types_of_enemies.swordsman)
            swordsman_move = transform.GetComponent<SwordsmanMove>();
        else if (enemy_type == types_of_enemies.spearman)
            enemy_aiming_spearman = transform.GetComponent<EnemySpearmanAiming>();
    }

    void Update ()
    {
        if (isDead == true)
            return;

        if (current_state == states.on_fire)
        {
            if (birning_time > 0f)
            {
                birning_time -= Time.deltaTime;
                TakeDamageFromFire(CurrentWeapon.instance.fire_damage_per_second);
            }
            else UnBurnEnemy();
        }
        // A frozen enemy takes no timed damage. When the timer ends, UnFreezeEnemy either thaws
        // the enemy or, if hp is already at or below 0, kills it.
        if(current_state == states.frozen)
        {
            if (freezing_time > 0f)
            {    
                freezing_time -= Time.deltaTime;
            }
            else UnFreezeEnemy();
        }
        if (current_state == states.poisoned)
        {
            if (poisoning_time > 0f)
            {
                poisoning_time -= Time.deltaTime;
                TakeDamageFromPoison(CurrentWeapon.instance.poison_damage_per_second);
            }
            else UnPoisonEnemy();
        }
	}

    public void TakeDamage(Transform body_part, Transform blade, float arrow_z, float damage, int damage_type)
    {
        // This runs before hp is reduced, because CheackArrowHit compares the current hp with the
        // incoming damage to detect a killing shot.
        if (blade.tag == "Arrow")
            CheackArrowHit(body_part, damage);

        SoundEffects.instance.PlayImpactSound(body_part.name);
        if (current_state != states.frozen && damage_type != 2)//Не отображать кровь, когда враг заморожен
            Effects.instance.SpawnBlood(body_part, blade, arrow_z);//и улетает снаряд из льда.

        // Impact sound and blood still play on an already dead body; only the health and state
        // changes are skipped.
        if (isDead == true)
            return;

        if(enemy_type == types_of_enemies.archer)
            enemy_aiming.SetMissOffset();

        hp -= damage;
        if (hp <= 0f)
        {
            //Когда враг убит.
            if (damage_type == 2 && current_state != states.frozen)//Проверка, получает ли враг урон от льда
                FreezeEnemy();//Если враг не заморожен, то он сначала "замораживается", а не "убивается".
            else Dead();//Если враг был заморожен, то он получает урон от льда и это воспринимается как
                        //"разбитие замороженного врага".
        }
        else ChangeEnemyState(damage_type);
    }

    void Dead()
    {
        // When the enemy is frozen this picks FrozenDead, which disables the hinges so the body
        // breaks apart.
        if (current_state == states.frozen)
            e_dead.FrozenDead();
        else
            e_dead.Dead();
    }

    public void TakeExplosionDamage()
    {
        if (isDead == true)
            return;
        // Every explosion counts as a non-headshot hit in the statistics and kills outright,
        // whatever the remaining hp.
        Player_statistics.ArrowHit(true, false, false);
        if (current_state == states.frozen)
            e_dead.FrozenDead();
        else
            e_dead.DeadFromExplosion();
    }

    void ChangeEnemyState(int damage_type)
    {
        // Damage types map as 1 fire, 2 ice and 3 poison; 0 or any other value leaves the state
        // unchanged.
        if (damage_type == 0)
            return;

        if (damage_type == 1)
            BurnEnemy();
        else if (damage_type == 2)
            FreezeEnemy();
        else if (damage_type == 3)
            PoisonEnemy();
    }

    void BurnEnemy()
    {
        // Burning an enemy that is already burning only refreshes the timer. A frozen enemy is
        // thawed first so that its sprites, animator and behaviour are restored.
        if (current_state == states.on_fire)
        {
            birning_time = CurrentWeapon.instance.fire_damage_duration;
            return;
        }
        if (current_state == states.frozen)
            UnFreezeEnemy();

        current_state = states.on_fire;
        birning_time = CurrentWeapon.instance.fire_damage_duration;
    }

    /// <summary>
    /// Unlike BurnEnemy, this does not thaw a frozen enemy, and it adds a fire effect parented to
    /// the body.
    /// </summary>
    public void InstantlyBurnEnemy()
    {
        if (current_state == states.on_fire)
            return;

        current_state = states.on_fire;
        birning_time = CurrentWeapon.instance.fire_damage_duration;
        Instantiate(Effects.instance.instantly_burn_fire, body_trs.position, body_trs.rotation, body_trs);
    }

    void UnBurnEnemy()
    {
        current_state = states.normal;
    }

    void TakeDamageFromFire(float damage)
    {
        if (isDead == true)
            return;
        // The per-second rate is scaled by the frame time; for example, 10 per second at 0.02 s
        // per frame removes 0.2 hp.
        hp -= damage * Time.deltaTime;

        if (hp <= 0f)
            e_dead.FireDead();
    }

    public void InstantlyFreezeEnemy()
    {
        if (current_state == states.frozen)
            return;

        // This overwrites hp with 2, whether that raises or lowers it, so a later hit of at least
        // 2 damage (for example 2.5, leaving -0.5) shatters the frozen enemy through FrozenDead.
        hp = 2f;
        FreezeEnemy();
    }

    void FreezeEnemy()
    {
        if (isDead == true)
            return;
        // Freezing ends poison and destroys its effect. Replacing on_fire with frozen in
        // current_state also stops the fire damage in Update.
        if (current_state == states.poisoned)
            UnPoisonEnemy();

        current_state = states.frozen;
        freezing_time = CurrentWeapon.instance.freezing_duration;

        if (anim != null)
            anim.enabled = false;

        if(enemy_type == types_of_enemies.spearman)
        {
            body_sprites[0].sprite = Effects.instance.ice_body_sprite_for_spearman;//Замораживаем 0-й спрайт, который является единым
                                                                                   //для всех копейщиков.
            for (int i = 1; i < body_sprites.Length; i++)//Замораживаем остальные запчасти начиная с 1-го элемента,
            {                                            //а не с 0-го.
                if(body_sprites[i] != null)
                    body_sprites[i].sprite = Effects.instance.ice_body_sprites[i];
            }
        }
        else
        {
            // Sprites are matched by index, so body_sprites must line up with
            // Effects.ice_body_sprites and Effects.body_sprites.
            for (int i = 0; i < body_sprites.Length; i++)
            {
                if (body_sprites[i] != null)
                    body_sprites[i].sprite = Effects.instance.ice_body_sprites[i];
            }
        }

        if (enemy_type == types_of_enemies.archer)
            enemy_aiming.Freeze();
        else if (enemy_type == types_of_enemies.swordsman)
            swordsman_move.Freeze();
        else if (enemy_type == types_of_enemies.spearman)
            enemy_aiming_spearman.Freeze();

        SoundEffects.instance.PlayFreezeSound();
    }

    void UnFreezeEnemy()
    {
        // Thawing with hp at or below 0 kills instead; Dead still sees the frozen state and so
        // uses FrozenDead.
        if (hp <= 0f)
        {
            Dead();
            return;
        }

        current_state = states.normal;

        if (anim != null)
            anim.enabled = true;

        if (enemy_type == types_of_enemies.spearman)
        {
            body_sprites[0].sprite = Effects.instance.body_sprite_for_spearman;
            for (int i = 1; i < body_sprites.Length; i++)
            {
                if (body_sprites[i] != null)
                    body_sprites[i].sprite = Effects.instance.body_sprites[i];
            }
        }
        else
        {
            for (int i = 0; i < body_sprites.Length; i++)
            {
                if (body_sprites[i] != null)
                    body_sprites[i].sprite = Effects.instance.body_sprites[i];
            }
        }

        if (enemy_type == types_of_enemies.archer)
            enemy_aiming.UnFreeze();
        else if (enemy_type == types_of_enemies.swordsman)
            swordsman_move.UnFreeze();
        else if (enemy_type == types_of_enemies.spearman)
            enemy_aiming_spearman.UnFreeze();
    }

    public void PoisonEnemy()
    {
        if (isDead == true)
            return;

        // A second poison is ignored without refreshing the timer, unlike fire.
        if (current_state == states.poisoned)
            return;
        if (current_state == states.frozen)
            UnFreezeEnemy();

        current_state = states.poisoned;
        poisoning_time = CurrentWeapon.instance.poison_damage_duration;
        // The effect object is stored so that UnPoisonEnemy can destroy it later.
        poison = Instantiate(Effects.instance.poison_effect, body_trs.position, body_trs.rotation, body_trs);
    }

    void UnPoisonEnemy()
    {
        current_state = states.normal;
        Destroy(poison);
    }

    void TakeDamageFromPoison(float damage)
    {
        if (isDead == true)
            return;

        hp -= damage * Time.deltaTime;

        if (hp <= 0f)
        {
            // Clearing the poison first destroys its effect object and leaves the state normal
            // before PoisonDead runs.
            UnPoisonEnemy();
            e_dead.PoisonDead();
        }
    }

    void CheackArrowHit(Transform b_part, float dmg)
    {
        // A shot counts as killing when hp is positive and no greater than the damage; for
        // example, hp 3 with damage 5 is a kill. A killing head shot records a headshot, shows the
        // effect and flags E_dead for the streak reward.
        if (hp <= dmg && hp > 0f)
        {
            if (b_part.name == "head")
            {
                Player_statistics.ArrowHit(true, true, true);
                Vector2 effect_pos = new Vector2(b_part.position.x - 3, b_part.position.y + 1);
                Effects.instance.ShowHeadShotEffect(effect_pos);
                e_dead.SetHeadshoted();
            }
            else Player_statistics.ArrowHit(true, false, false);
        }
        else if (b_part.name == "head")
        {
            // A head hit on a frozen enemy that does not kill still counts as a full headshot, and
            // it sets the ice-arrow flag that E_dead.AddMoney pays out on.
            if (current_state == states.frozen)
            {
                Player_statistics.ArrowHit(true, true, true);
                e_dead.is_headshoted_by_ice_arrow = true;
            }
            else Player_statistics.ArrowHit(true, true, false);
        }
        else Player_statistics.ArrowHit(true, false, false);
    }
}
