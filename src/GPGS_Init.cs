using UnityEngine;
using GooglePlayGames;

public class GPGS_Init : MonoBehaviour {
    void Awake()
    {
        PlayGamesPlatform.Activate();
    }

    // Use this for initialization
    void Start()
    {

    }
}
