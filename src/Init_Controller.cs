/*
 * Seeds the "invitation" preference with 1 on first run, otherwise copies its stored value into
 * GlobalVariables, then loads the MainMenu scene three seconds after Start.
 */
using DG.Tweening;
using UnityEngine;


public class Init_Controller : MonoBehaviour
{

    private void Awake()
    {
        if (!PlayerPrefs.HasKey("invitation"))
        {
            PlayerPrefs.SetInt("invitation", 1);
        }
        else
        {
            GlobalVariables.invitation = GlobalVariables.GetBool("invitation");
        }
    }

    // Use this for initialization
    void Start()
    {
        DOVirtual.DelayedCall(3, () =>
        {
            SELNONO_ScenesLoader.Instance.Load_Scene("MainMenu", false);
        }, true);
    }
}
