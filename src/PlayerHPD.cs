/*
 * Tracks the player's health and one status at a time (normal, burning, frozen or poisoned),
 * applies hits from weapons, explosions and status ticks, and hands death off to the P_Dead
 * component on the same object. Hits enter through TakeDamage, TakeDamageFromSword or
 * TakeExplosionDamage, and TakeDamage maps its damage_type to a status through ChangeEnemyState.
 * Update then counts the status timer down each frame, dealing fire or poison damage until the
 * timer runs out and the matching Un... method restores normal. Freezing swaps the body sprites
 * and freezes the weapon controller for the active mode, single or two-player. Heals arrive
 * through BonusHP and HelmetController events while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHPD : MonoBehaviour
{
    public ParticleSystem heal_Particle;

    /// <summary>
    /// Current health; its inspector value at Start also becomes max_hp, the cap that heals restore
    /// to.
    /// </summary>
    [Header ("Health and health states")]
    public float hp;               //здоровье игрока

    public float max_hp;
    public states current_state;
    public Animator anim;

    /// <summary>
    /// Seconds of burning left; BurnEnemy and InstantlyBurnEnemy set it to 2.
    /// </summary>
    float birning_time;              //время горения тела
    /// <summary>
    /// Seconds of freezing left; FreezeEnemy sets it to 2.
    /// </summary>
    float freezing_time;              //время заморозки тела
    /// <summary>
    /// Seconds of poisoning left; PoisonEnemy sets it to 1.
    /// </summary>
    float poisoning_time;            //время отравления тела

    /// <summary>
    /// Poison effect instance parented to body_trs; UnPoisonEnemy destroys it.
    /// </summary>
    GameObject poison;

    public Transform body_trs;
    /// <summary>
    /// On freeze and thaw, slot 0 gets the spearman body sprite, and every other slot i takes
    /// sprite i from the matching Effects array; null slots are skipped.
    /// </summary>
    public SpriteRenderer[] body_sprites; 

    public AudioClip head_shot_sound;        //звукэффекты попаданий
    public AudioClip[] impact_sounds;

    public AudioClip heal_sound;

    public bool isDead;                     //определяем живой ли больше игрок 

    public HelmetController helmet;
    P_Dead p_dead;                          //состояние смерти игрока


    public PlayerWeaponController player_weapon_controller;


    public bool use_in_two_players_mode;
    public PlayerWeaponController_TwoPlayers player_weapon_controller_two_players;
    


    void OnEnable()                         //подключаем DoHeal к событиям хила в классах BonusHP и HelmetController
    {  
        // Which DoHeal overload each event binds to is chosen by that event's delegate type.
        BonusHP.OnHit += DoHeal;

        HelmetController.OnHit += DoHeal;
    }

    void OnDisable()                        //отключаем DoHeal от событий хила в классах BonusHP и HelmetController
    {
        BonusHP.OnHit -= DoHeal;

        HelmetController.OnHit -= DoHeal;
    }

    void Awake()                         //инициализируем состояние смерти игрока
    {
        p_dead = transform.GetComponent<P_Dead>();
    }


    void Start()
    {
        // Only the controller for the active mode is fetched here; the other field keeps its
        // inspector value, and freeze calls go only to the one for the current mode.
        if (!use_in_two_players_mode)
        {
            player_weapon_controller = GetComponent<PlayerWeaponController>();
        }

        else
        {
            player_weapon_controller_two_players = GetComponent<PlayerWeaponController_TwoPlayers>();
        }        

        max_hp = hp;
    }


    void Update()
    {
        // Once the player is dead, status timers and damage ticks stop.
        if (isDead)
            return;

        if (current_state == states.on_fire)                 //если игрок горит, то обновляем время горения, иначе прекращаем горение
        {
            if (birning_time > 0)
            {
                birning_time -= Time.deltaTime;

                // Fire drains 2 hp per second, scaled by frame time, so a full 2-second burn costs
                // about 4 hp.
                TakeDamageFromFire(2);
            }

            else
                UnBurnEnemy();
        }

        // Freezing deals no damage and only counts down; when the timer ends, UnFreezeEnemy either
        // thaws the player or kills them if hp already reached 0.
        if (current_state == states.frozen) 
        {
            if (freezing_time > 0)
            {
                freezing_time -= Time.deltaTime;
            }

            else
                UnFreezeEnemy();
        }

        if (current_state == states.poisoned)                 //если игрок отравлен, то обновляем время отравления, иначе прекращаем отравление
        {
            if (poisoning_time > 0)
            {
                poisoning_time -= Time.deltaTime;

                // Poison drains 4 hp per second over its 1-second timer, so about 4 hp in total.
                TakeDamageFromPoison(4);
            }

            else
                UnPoisonEnemy();
        }
    }


    public void TakeDamageFromSword(Transform body_part, Vector2 point, float arrow_z, float damage, int damage_type)          //метод, вызывающийся при атаке мечом
    {
        // Blood is skipped on a frozen body; the blood and the impact sound both happen before the
        // isDead check, so they still play on a dead player.
        if (current_state != states.frozen)
        {
            GameObject blood = Instantiate(Effects.instance.blood_particles[3], point, transform.rotation);      //спавним кровь
            blood.transform.rotation = Quaternion.Euler(new Vector3(arrow_z, -90f, 0));
            blood.transform.SetParent(body_part);
        }

        SoundEffects.instance.PlayImpactSound(body_part.name);

        if (isDead)
            return;

        hp -= damage;

        Dead();
    }

    public void TakeDamage(Transform body_part, Transform blade, float arrow_z, float damage, int damage_type)               //метод, вызывающийся при каждой атаке
    {
        SoundEffects.instance.PlayImpactSound(body_part.name);

        // No blood on a frozen body or from an ice hit (damage_type 2).
        if (current_state != states.frozen && damage_type != 2) 
        {
            Effects.instance.SpawnBlood(body_part, blade, arrow_z);
        }

        if (isDead)
            return;

        // The headshot text shows only in two-player mode, placed 3 units left of and 1 unit above
        // the head.
        if (use_in_two_players_mode && body_part.name == "head")
        {
            Vector2 text_pos = new Vector2(body_part.position.x - 3, body_part.position.y + 1);

            Effects.instance.ShowHeadShotEffect(text_pos);
        }

        hp -= damage;

        // A lethal ice hit on an unfrozen player freezes instead of killing; death follows when
        // freezing_time runs out and UnFreezeEnemy finds hp at or below 0, which then ends in
        // FrozenDead. Every other lethal hit goes to Dead, and a hit that leaves hp above 0 may
        // apply a status through ChangeEnemyState.
        if (hp <= 0)
        {
            if (damage_type == 2 && current_state != states.frozen)
                FreezeEnemy();

            else
                Dead();
        }
            
        else
            ChangeEnemyState(damage_type);
    }

    /// <summary>
    /// Chooses between P_Dead.FrozenDead and P_Dead.Dead by current state alone; it does not check
    /// hp, so its callers decide when death applies.
    /// </summary>
    void Dead()
    {
        if (current_state == states.frozen)       //помечаем мертвого игрока как разбитого
        {
            p_dead.FrozenDead();
        }
        
        else
        {
            p_dead.Dead();            //помечаем игрока как мертвого
        }
    }
    /// <summary>
    /// Kills at once whatever hp is left and records the hit in Player_statistics; a frozen player
    /// shatters instead of taking the explosion death.
    /// </summary>
    public void TakeExplosionDamage()
    {
        if (isDead)
            return;

        Player_statistics.ArrowHit(true, false, false);

        if (current_state == states.frozen)
        {
            p_dead.FrozenDead();
        }

        else
            p_dead.DeadFromExplosion();
    }

//Начало Fire
    void ChangeEnemyState(int damage_type)
    {
        // damage_type codes: 0 plain, 1 fire, 2 ice, 3 poison; any other value applies no status.
        if (damage_type == 0)
            return;

       else if (damage_type == 1)
        {
            BurnEnemy();
        }

       else if (damage_type == 2) 
        {
            FreezeEnemy();
        }

        else if (damage_type == 3)
        {
            PoisonEnemy();
        }
    }




    void BurnEnemy()
    {
        // A new fire hit on a burning player only resets the timer to 2 seconds. A frozen player
        // is thawed first, so sprites and weapon are restored before burning starts.
        if (current_state == states.on_fire)
        {
            birning_time = 2;
        }

        else
        {
            if (current_state == states.frozen)
                UnFreezeEnemy();

            current_state = states.on_fire;

            birning_time = 2;
        }
    }

    /// <summary>
    /// Sets the burning state directly without going through UnFreezeEnemy, and spawns a fire
    /// effect parented to body_trs; an already burning player is left unchanged.
    /// </summary>
    public void InstantlyBurnEnemy()
    {
        if (current_state == states.on_fire)
            return;

        else
        {
            current_state = states.on_fire;

            birning_time = 2;

            Instantiate(Effects.instance.instantly_burn_fire, body_trs.position, body_trs.rotation, body_trs);
        }
    }
    
    /// <summary>
    /// Called from Update once birning_time has run out.
    /// </summary>
    void UnBurnEnemy()
    {
        current_state = states.normal;
    }

    /// <summary>
    /// Applies one frame's share of fire damage; reaching 0 here uses the fire death.
    /// </summary>
    void TakeDamageFromFire(float damage)
    {
        if (isDead)
            return;

        hp -= damage * Time.deltaTime;

        if (hp <= 0)
        {
            p_dead.FireDead();
        }
    }
//Конец Fire








//Начало Ice
    public void InstantlyFreezeEnemy()
    {
        // Forces a freeze at any hp: hp is set to exactly 2 (50 becomes 2), so the thaw check in
        // UnFreezeEnemy passes unless more damage lands while the player is frozen.
        if (current_state == states.frozen)
            return;

        else
        {
            hp = 2;                    //ставим 2 здоровья, чтобы игрок смог заморозиться
            FreezeEnemy();
        }
    }

    void FreezeEnemy()
    {
        // Poison is cleared first so its effect object is destroyed; a burning player simply
        // switches to frozen, because the state field holds only one value.
        if (current_state == states.poisoned)
            UnPoisonEnemy();

        current_state = states.frozen;

        freezing_time = 2;

        body_sprites[0].sprite = Effects.instance.ice_body_sprite_for_spearman;

        for (int i = 1; i < body_sprites.Length; i++)
        {
            if (body_sprites[i] != null)
                body_sprites[i].sprite = Effects.instance.ice_body_sprites[i];
        }



        // Freezes only the weapon controller that Start fetched for the current mode.
        if (use_in_two_players_mode)
            player_weapon_controller_two_players.Freeze();

        else
            player_weapon_controller.Freeze();



        SoundEffects.instance.PlayFreezeSound();
    }

    void UnFreezeEnemy()
    {
        // Thawing doubles as the delayed death check: if hp fell to 0 while frozen, Dead sees the
        // frozen state and calls FrozenDead, and the state stays frozen.
        if (hp <= 0)
        {
            Dead();
            return;
        }

        current_state = states.normal;

        body_sprites[0].sprite = Effects.instance.body_sprite_for_spearman;

        for (int i = 1; i < body_sprites.Length; i++)
        {
            if (body_sprites[i] != null)
                body_sprites[i].sprite = Effects.instance.body_sprites[i];
        }



        if (use_in_two_players_mode)
            player_weapon_controller_two_players.UnFreeze();

        else
            player_weapon_controller.UnFreeze();
    }

    //Conec Ice










//Начало Poison
    public void PoisonEnemy()
    {
        if (isDead)
            return;

        // A repeat poison hit neither extends poisoning_time nor spawns a second effect.
        if (current_state == states.poisoned)
        {
            
        }
            
        else
        {
            // A frozen player is thawed before poisoning starts.
            if (current_state == states.frozen)
                UnFreezeEnemy();

            current_state = states.poisoned;

            poisoning_time = 1;

            poison = Instantiate(Effects.instance.poison_effect, body_trs.position, body_trs.rotation, body_trs);
        }
    }

    void UnPoisonEnemy()
    {
        current_state = states.normal;

        Destroy(poison);
    }

    void TakeDamageFromPoison(float damage)
    {
        if (isDead)
            return;

        hp -= damage * Time.deltaTime;

        if (hp <= 0)
        {
            // Clearing poison before PoisonDead destroys the effect and sets the state back to
            // normal.
            UnPoisonEnemy();

            p_dead.PoisonDead();
        }
    }
//Конец Poison








//Начало хила игрока
    void DoHeal()
    {
        if (isDead)
            return;

        // In two-player mode, heals go through DoHeal(float), which checks the shot's direction;
        // this overload does nothing there.
        if (use_in_two_players_mode)
        {
            return;
        }

        // Below the cap, hp is restored to max_hp, the effect and sound play, and stuck arrows
        // (children tagged "e_arrow") are removed. At full health the heal becomes 5 coins
        // instead.
        if (hp < max_hp)
        {
            Instantiate(heal_Particle, transform.position, heal_Particle.transform.rotation);

            hp = max_hp;

            if (GlobalVariables.sound)
                AudioSource.PlayClipAtPoint(heal_sound, Vector3.zero);

            Transform[] sub_body = GetComponentsInChildren<Transform>();        //удаляем все застрявшие стрелы (по тэгу)

            foreach (Transform child in sub_body)
            {
                if (child.tag == "e_arrow")
                    Destroy(child.gameObject);
            }
        }

        else
        {
            GameInventoryPanel.instance.AddCoins(5);
        }
    }

    void DoHeal(float bullet_velocity_x)
    {
        if (isDead)
            return;

        // Outside two-player mode the velocity is ignored and the plain heal runs.
        if (!use_in_two_players_mode)
        {
            DoHeal();

            return;
        }


        // A heal counts only for a shot moving toward this player's side: player 1 needs negative
        // x velocity, player 2 positive. At full health nothing happens here and no coins are
        // given.
        if (player_weapon_controller_two_players.player_number == 1 && bullet_velocity_x < 0)
        {
            if (hp < max_hp)
            {
                Instantiate(heal_Particle, transform.position, heal_Particle.transform.rotation);

                hp = max_hp;

                if (GlobalVariables.sound)
                    AudioSource.PlayClipAtPoint(heal_sound, Vector3.zero);

                Transform[] sub_body = GetComponentsInChildren<Transform>();

                foreach (Transform child in sub_body)
                {
                    if (child.tag == "e_arrow")
                        Destroy(child.gameObject);
                }
            }
        }
       

        else if (player_weapon_controller_two_players.player_number == 2 && bullet_velocity_x > 0)
        {
            if (hp < max_hp)
            {
                Instantiate(heal_Particle, transform.position, heal_Particle.transform.rotation);

                hp = max_hp;

                if (GlobalVariables.sound)
                    AudioSource.PlayClipAtPoint(heal_sound, Vector3.zero);

                Transform[] sub_body = GetComponentsInChildren<Transform>();

                foreach (Transform child in sub_body)
                {
                    if (child.tag == "e_arrow")
                        Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Raises hp and then sets the cap to the new hp: hp 7 with max 10, plus 5, gives hp 12 and
    /// max_hp 12. Ignored in two-player mode.
    /// </summary>
    public void AddHealth(int value)
    {
        if (use_in_two_players_mode)
            return;

        hp += value;

        max_hp = hp;
    }


    /// <summary>
    /// Values 1 to 3 match the damage_type codes that ChangeEnemyState maps to each state.
    /// </summary>
    public enum states
    {
        normal = 0,
        on_fire = 1,
        frozen = 2,
        poisoned = 3
    }
}
