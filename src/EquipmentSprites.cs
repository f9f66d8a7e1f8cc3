/*
 * Scene-wide holder of spear shaft and blade sprites; every Awake overwrites instance, so the most
 * recently loaded holder is the one reached.
 */
using UnityEngine;

public class EquipmentSprites : MonoBehaviour
{
    public static EquipmentSprites instance { get; private set; }

    #region Spears
    [Header("Spears")]
    public Sprite[] spears;
    public Sprite[] spears_blade;
    #endregion

    void Awake()
    {
        instance = this;
    }
}
