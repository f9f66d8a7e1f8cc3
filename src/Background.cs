/*
 * Persistent scene backdrop. The first instance survives scene loads and becomes the static
 * instance, and later copies destroy themselves in Awake. ChangeBackground advances
 * GlobalVariables.background_id, saves it to PlayerPrefs and calls SetBackground, which adjusts
 * framing on narrow screens and shows the sprite for the current id, with id 0 meaning no sprite.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public static Background instance;
    public SpriteRenderer sprite_renderer;
    public Sprite[] background_sprites;

    /// <summary>
    /// The flag is static and is never reset, so a Background placed in a later scene is always
    /// discarded in favour of the first one.
    /// </summary>
    private static bool created = false;

    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void ChangeBackground()
    {
        GlobalVariables.background_id++;

        // Ids run from 0 to background_sprites.Length: with 4 sprites the id goes 1, 2, 3, 4, then
        // 5 exceeds the length and wraps to 0.
        if(GlobalVariables.background_id > background_sprites.Length)
        {
            GlobalVariables.background_id = 0;
        }

        PlayerPrefs.SetInt("background_id", GlobalVariables.background_id);

        SetBackground();
    }

    public void SetBackground()
    {
        // Screens with an aspect of 1.37 or less, such as 4:3 at 1.33, get the backdrop raised and
        // enlarged; wider screens such as 16:9 at 1.78 keep the scene's framing, and nothing here
        // reverts the change.
        if ((float)Screen.width / Screen.height <= 1.37f)
        {
            transform.position = new Vector3(0f, 2f, 0f);
            transform.localScale = new Vector3(1.15f, 1.15f, 0f);
        }

        // Falls back to this object's own SpriteRenderer when the field is unassigned.
        if (sprite_renderer == null)
        {
            sprite_renderer = GetComponent<SpriteRenderer>();
        }

        // Id n from 1 to 4 shows background_sprites[n - 1]; any other nonzero id leaves the
        // current sprite unchanged.
        if (GlobalVariables.background_id == 0)
        {
            sprite_renderer.sprite = null;
        }
        else if (GlobalVariables.background_id == 1)
        {
            sprite_renderer.sprite = background_sprites[GlobalVariables.background_id - 1];
        }
        else if (GlobalVariables.background_id == 2)
        {
            sprite_renderer.sprite = background_sprites[GlobalVariables.background_id - 1];
        }
        else if (GlobalVariables.background_id == 3)
        {
            sprite_renderer.sprite = background_sprites[GlobalVariables.background_id - 1];
        }
        else if (GlobalVariables.background_id == 4)
        {
            sprite_renderer.sprite = background_sprites[GlobalVariables.background_id - 1];
        }
    }
}
