using UnityEngine;

public class Money : MonoBehaviour 
{

	// Use this for initialization
	void Start ()
	{
		
	}
}
