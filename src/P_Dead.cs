/*
 * Turns a player into a ragdoll on death. Awake holds every body part kinematic. Dead marks
 * PlayerHPD as dead, releases the parts to physics, plays an ice or normal death sound depending
 * on the frozen state, stops the weapon controller for the current mode and drops the helmet. The
 * cause-specific methods call Dead first and then add their own effect; in two-player mode Dead
 * also raises OnPlayerDead with the player number, schedules removal and resets that player's
 * weapon animator.
 */
using DG.Tweening;
using UnityEngine;

public class P_Dead : MonoBehaviour
{
    public Rigidbody2D[] rgd_bodies;
    public HingeJoint2D[] hinge_joins;

    PlayerHPD hp;

    public bool is_headshoted;
    public bool is_headshoted_by_ice_arrow;

    public static event PlayerDeadAction OnPlayerDead;
    public delegate void PlayerDeadAction(int player_number);

    public GameObject platform;

    void Awake()
    {
        hp = transform.GetComponent<PlayerHPD>();

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].isKinematic = true;
        }
    }

    public void Dead()
    {
        // isDead is set before anything else, so code reading PlayerHPD during the rest of the
        // sequence already sees the player as dead.
        hp.isDead = true;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            if (rgd_bodies[i] != null)
                rgd_bodies[i].isKinematic = false;
        }

        if (hp.current_state == PlayerHPD.states.frozen)
        {
            SoundEffects.instance.PlayIceDeadSounds();
        }
        else
        {
            SoundEffects.instance.PlayDeadSounds();
        }


        // Single-player mode also informs SingleGameController_1; two-player mode uses the
        // two-player weapon controller instead.
        if (hp.use_in_two_players_mode == false)
        {
            hp.player_weapon_controller.KillPlayer();
            SingleGameController_1.instance.PlayerDead();
        }
        else
        {
            hp.player_weapon_controller_two_players.KillPlayer();
        }

        KillHelmet();

        if (hp.use_in_two_players_mode)
        {
            DestroyAfterTime();

            if (hp.player_weapon_controller_two_players.player_number == 1)
            {
                LinkingScriptForWeapons.instance.CurrentWeapon_TwoPlayers_1.Reset_Weapon_1_anim();
            }
            else
            {
                LinkingScriptForWeapons.instance.CurrentWeapon_TwoPlayers_2.Reset_Weapon_1_anim();
            }
        }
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

        // Frozen bodies shatter. Hinges are turned off, their objects are moved to layer 4, and
        // each part is reparented under this transform, so the pieces fall apart independently but
        // are still removed with this object.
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

    public void DestroyAfterTime()
    {
        if (OnPlayerDead != null)
            OnPlayerDead(hp.player_weapon_controller_two_players.player_number);

        // The platform goes after 2 seconds and the ragdoll after 4.
        // player_weapon_controller_two_players is read here unguarded, so this relies on being
        // reached from the two-player branch.
        Destroy(platform, 2);
        Destroy(gameObject, 4f);
    }

    void KillHelmet()
    {
        if (hp.helmet != null)
        {
            hp.helmet.ReleseHelmet();
        }
    }
}
