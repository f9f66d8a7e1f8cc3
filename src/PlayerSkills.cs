/*
 * Sets up one protective skill per match and runs its button cooldown display. Start enables the
 * button and shield object chosen by PlayerInventory.current_protective_skill, using the
 * reflecting variant for codes 3 to 5. Shield1 and Shield2 activate the energy or bow shield,
 * drain a fill image over the shield's life_time and lock reuse; EnergyShieldDeactivated and
 * BowShieldDeactivated then refill that image over the reload time and unlock it. Shield3 instead
 * turns the active flying shield around and plays its own cooldown fill.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSkills : MonoBehaviour 
{
    public EnergyShield energy_shield;
    public BowShield bow_shield;
    public FlyingShield flying_shield;

    /// <summary>
    /// Ready flags: the energy and bow shields start usable, each flag is cleared on activation,
    /// and a delayed call sets it again after the reload time.
    /// </summary>
    bool is_energy_shield_reload = true;
    bool is_bow_shield_reload = true;
    bool is_flying_shield_reload;


    [Header("energy_shield")]
    public float energy_shield_reload_time;
    public Image energy_shield_reload_img;
    public Image energy_shield_icon;
    public Sprite energy_shield_reflecting_sprite;

    [Header("bow_shield")]
    public float bow_shield_reload_time;
    public Image bow_shield_reload_img;
    public Image bow_shield_icon;
    public Sprite bow_shield_reflecting_sprite;

    [Header("flying_shield")]
    public Image flying_shield_reload_img;
    public Image flying_shield_icon;
    public Sprite flying_shield_reflecting_sprite;

    public GameObject energy_shield_bt;
    public GameObject bow_shield_bt;
    public GameObject flying_shield_bt;

    /// <summary>
    /// deactive_color dims an icon while its skill is in use, wail_color tints the fill image while
    /// the shield is up, and white marks the reload phase.
    /// </summary>
    public Color32 deactive_color;
    public Color32 wail_color;

    public RectTransform SkillsPanel;

	void Start ()
    {
        // Mirrors the skills panel horizontally when GlobalVariables.player_potision is false.
        if (!GlobalVariables.player_potision)
        {
            SkillsPanel.localScale = new Vector2(-1, 1);
        }
            
        // All buttons start hidden so that only the selected skill's button shows; a skill code
        // outside 0 to 5 leaves none visible.
        energy_shield_bt.SetActive(false);
        bow_shield_bt.SetActive(false);
        flying_shield_bt.SetActive(false);

        if (PlayerInventory.current_protective_skill == 0 || PlayerInventory.current_protective_skill == 3)
        {
            energy_shield_bt.SetActive(true);
            energy_shield.gameObject.SetActive(true);

            if (PlayerInventory.current_protective_skill == 3)
            {
                energy_shield.MakeReflecting();

                // The reflecting energy and bow shields use a fixed 12-second reload in place of
                // the inspector value.
                energy_shield_reload_time = 12;

                energy_shield_icon.sprite = energy_shield_reflecting_sprite;
            }
        }

        else if (PlayerInventory.current_protective_skill == 1 || PlayerInventory.current_protective_skill == 4)
        {
            bow_shield_bt.SetActive(true);

            bow_shield.gameObject.SetActive(true);

            if (PlayerInventory.current_protective_skill == 4)
            {
                bow_shield.MakeReflecting();

                bow_shield_reload_time = 12;

                bow_shield_icon.sprite = bow_shield_reflecting_sprite;
            }
        }

        else if (PlayerInventory.current_protective_skill == 2 || PlayerInventory.current_protective_skill == 5)
        {
            flying_shield_bt.SetActive(true);

            flying_shield.gameObject.SetActive(true);

            if (PlayerInventory.current_protective_skill == 5)
            {
                flying_shield.MakeReflecting();

                flying_shield_icon.sprite = flying_shield_reflecting_sprite;
            }            
        }
    }



    public void Shield1()
    {
        // Needs the shield idle and its reload finished. The fill image starts full and drains to
        // 0 over life_time, showing how long the shield stays up.
        if (!energy_shield.is_active && is_energy_shield_reload)
        {
            energy_shield.Activate();
            is_energy_shield_reload = false;

            energy_shield_icon.color = deactive_color;
            energy_shield_reload_img.fillAmount = 1;
            energy_shield_reload_img.color = wail_color;

            energy_shield_reload_img.DOFillAmount(0, energy_shield.life_time).SetEase(Ease.Linear); 
        }
    }

    /// <summary>
    /// Two timers of the same length run here: a delayed call re-enables Shield1 after
    /// energy_shield_reload_time, and a fill tween refills the image to full and restores the icon
    /// colour when it completes.
    /// </summary>
    public void EnergyShieldDeactivated()
    {
        DOVirtual.DelayedCall(energy_shield_reload_time, () =>
        {
            is_energy_shield_reload = true;
        });

        energy_shield_reload_img.color = Color.white;
        energy_shield_reload_img.DOFillAmount(1, energy_shield_reload_time).SetEase(Ease.Linear).OnComplete(() =>
        {
            energy_shield_icon.color = Color.white;
        });
    }



    public void Shield2()
    {
        if (!bow_shield.is_active && is_bow_shield_reload)
        {
            bow_shield.Activate();
            is_bow_shield_reload = false;

            bow_shield_icon.color = deactive_color;
            bow_shield_reload_img.fillAmount = 1;
            bow_shield_reload_img.color = wail_color;

            bow_shield_reload_img.DOFillAmount(0, bow_shield.life_time).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Same reload sequence as EnergyShieldDeactivated, applied to the bow shield and
    /// bow_shield_reload_time.
    /// </summary>
    public void BowShieldDeactivated()
    {
        DOVirtual.DelayedCall(bow_shield_reload_time, () =>
        {
            is_bow_shield_reload = true;
        });

        bow_shield_reload_img.color = Color.white;
        bow_shield_reload_img.DOFillAmount(1, bow_shield_reload_time).SetEase(Ease.Linear).OnComplete(() =>
        {

        bow_shield_icon.color = Color.white;
        });
    }

    public void Shield3()
    {
        // Only an active flying shield reacts, by reversing direction. There is no ready flag, so
        // the fill over flying_shield.reload_time is the only cooldown shown, and when it finishes
        // the image resets to full and white.
        if (flying_shield.is_active)
        {
            flying_shield.ChangeDirection();

            flying_shield_icon.color = deactive_color;
            flying_shield_reload_img.fillAmount = 1;
            flying_shield_reload_img.color = wail_color;

            flying_shield_reload_img.DOFillAmount(0, flying_shield.reload_time).SetEase(Ease.Linear).OnComplete(() =>
            {
                flying_shield_icon.color = Color.white;

                flying_shield_reload_img.fillAmount = 1;
                flying_shield_reload_img.color = Color.white;
            });
        }
    }
}
