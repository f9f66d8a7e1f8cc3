/*
 * Holds static spawn bounds and the last chosen spawn point, shared by the spawner and by mage
 * teleports. Init sets the box. GetSpawnPos and GetTeleportPosForMage each write spawn_pos and
 * copy it into previous_pos, so the next placement can steer away from the last one.
 */
using UnityEngine;

public class SpawnPosition : MonoBehaviour
{
    public static float min_x_pos;
    public static float max_x_pos;

    public static float min_y_pos;
    public static float max_y_pos;

    public static Vector2 spawn_pos;
    public static Vector2 previous_pos;

    public static void Init()
    {
        min_x_pos = 0;
        max_x_pos = 18;
        min_y_pos = -12;
        max_y_pos = 6f;


        float screen_ratio = (float)Screen.width / Screen.height;
        // Screens with an aspect ratio of 1.37 or narrower pull the right edge in to 15.
        if (screen_ratio <= 1.37f)
            max_x_pos = 15f;
        previous_pos = spawn_pos;
    }

    public static Vector2 GetFirstSpawnPos()
    {
        return new Vector2(max_x_pos, -9.74f);
    }

    public static Vector2 GetSpawnPos(bool is_overlap, bool is_spawn_mage)
    {
        if (is_overlap)
        {
            min_y_pos = -12f;
            if (is_spawn_mage)
                min_x_pos = 6;
            else
                min_x_pos = 0;
            spawn_pos = new Vector2(Random.Range(min_x_pos, max_x_pos), Random.Range(min_y_pos, max_y_pos));
        }
        else
        {
            // Non-overlap spawns keep y at −5 or higher.
            min_y_pos = -5f;
            if (is_spawn_mage)
                min_x_pos = 6;
            else
                min_x_pos = 0;

            // Every method here leaves previous_pos equal to spawn_pos, so this test passes on
            // each call that follows one of them, and a new x is drawn at least 3 from the last.
            // Example with max 18 and min 0: previous x 8 has room on both sides and picks from
            // [11, 18) or [0, 5); previous x 16 has only 2 on the right and picks from [0, 13).
            if(spawn_pos.x > previous_pos.x - 3f && spawn_pos.x < previous_pos.x + 3f)
            {
                if(max_x_pos - (previous_pos.x + 3f) > 3f && previous_pos.x - 3f - min_x_pos > 3f)
                {
                    if (Random.value > 0.5f)
                        spawn_pos = new Vector2(Random.Range(previous_pos.x + 3f, max_x_pos), Random.Range(min_y_pos, max_y_pos));
                    else
                        spawn_pos = new Vector2(Random.Range(min_x_pos, previous_pos.x - 3f), Random.Range(min_y_pos, max_y_pos));
                }
                else if (max_x_pos - (previous_pos.x + 3f) > 3f)
                    spawn_pos = new Vector2(Random.Range(previous_pos.x + 3f, max_x_pos), Random.Range(min_y_pos, max_y_pos));
                else
                    spawn_pos = new Vector2(Random.Range(min_x_pos, previous_pos.x - 3f), Random.Range(min_y_pos, max_y_pos));
            }
        }
        previous_pos = spawn_pos;

        return spawn_pos;
    }
    public static Vector2 GetTeleportPosForMage(Vector2 mage_pos)
    {
        // Teleports stay in the same column. They move at least 6 up when there is more than 6 of
        // headroom, and otherwise at least 6 down, bounded by min_y_pos as the last GetSpawnPos
        // left it. Example: max 6 and mage y −3 give a new y in [3, 6).
        if (max_y_pos - mage_pos.y > 6f)
            spawn_pos = new Vector2(mage_pos.x, Random.Range(mage_pos.y + 6f, max_y_pos));
        else
            spawn_pos = new Vector2(mage_pos.x, Random.Range(min_y_pos + 6, mage_pos.y - 6));

        previous_pos = spawn_pos;

        return spawn_pos;
    }
}
