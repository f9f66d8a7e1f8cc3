/*
 * Returns from a sub-panel to PlayPanel on Escape or on a Back call, and re-enables exit_script so
 * its Escape handling runs again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ExitScriptFromShop : MonoBehaviour 
{
	public GameObject PlayPanel;
	public GameObject CurrentPanel;

	public ExitScript2 exit_script;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			Back ();
        }
    }

	public void Back () 
	{
		exit_script.enabled = true;

		PlayPanel.SetActive (true);
		CurrentPanel.SetActive (false);
	}

}
