/*
 * State shared across scenes: the camera side chosen in the settings, how many times a game
 * scene was reloaded, and whether the player is signed in.
 */
namespace Assets.All_Scripts
{
    public class Status_Scene
    {
        public static Status_Scene Inst = new Status_Scene();

        public bool MainCamera_orientation;
        public int count_load_level1_scene;
        public bool Status_localUser_authenticated;
    }
}
