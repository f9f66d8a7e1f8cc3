/*
 * Sets up the camera when a scene starts. Start logs the scene entry, picks a random background
 * colour, then sizes and places the camera by screen aspect ratio and the hand setting, and asks
 * Background to set itself up. ChangeColor later steps through the same colour list.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraController : MonoBehaviour
{
    public Color[] colors;
    private int color_id;

    public Camera cam;

    BackgroundMusic background_music;

    private float camera_y, camera_scale;
    private void Start()
    {
        Send_Analytics();

        // The integer Random.Range excludes its upper bound, so the index runs 0 to Length-1; the
        // array needs at least one colour.
        int color_id = Random.Range(0, colors.Length);//рандомный выбор цвета

        this.color_id = color_id;
        cam.backgroundColor = colors[color_id];

        ChangeOrientation();

        Background.instance.SetBackground();
    }

    public void ChangeColor()
    {
        // Wraps to the start: with 3 colours, index 2 steps to 3 and is reset to 0.
        color_id++;
        if (color_id > colors.Length - 1)
            color_id = 0;
        cam.backgroundColor = colors[color_id];
    }

    private void ChangeOrientation()
    {
        // For example, 1920x1080 gives 1.78, above 1.37, so y is 0 and size is 15; 1024x768 gives
        // 1.33, so y is 2 and size is 18.
        float screenRatio = (float)Screen.width / Screen.height;
        float targetRatio = 1.37f;

        if (screenRatio <= targetRatio)
        {
            camera_y = 2;
            camera_scale = 18;
        }
        else
        {
            camera_y = 0;
            camera_scale = 15;
        }

        // Only these three scenes follow the hand setting. When it is false the camera moves to z
        // 10 and turns 180 degrees about Y, so the orthographic view shows the scene mirrored left
        // to right.
        if (SceneManager.GetActiveScene().name == "level1" || SceneManager.GetActiveScene().name == "Tutorial" || SceneManager.GetActiveScene().name == "MainGame_2")
        {
            if (GlobalVariables.player_potision)
            {
                Camera.main.orthographicSize = camera_scale;
                transform.position = new Vector3(0, camera_y, -10);
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else
            {
                Camera.main.orthographicSize = camera_scale;
                transform.position = new Vector3(0, camera_y, 10);
                transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            }
        }
        else
        {
            transform.position = new Vector3(0, camera_y, -10);
            Camera.main.orthographicSize = camera_scale;
        }
    }

    private void Send_Analytics()
    {
        My_GoogleAnalytics.Instance.What_Scene_Enter(SceneManager.GetActiveScene().name);
    }
}
