/*
 * Shows a text label and destroys its own GameObject life_time seconds after it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    public Text damageText;
    public float life_time;

    void OnEnable()
    {
        Destroy(this.gameObject, life_time);
    }

    public void SetText(string text)
    {
        damageText.text = text;
    }
}
