/*
 * Routes up to two simultaneous touches to the two players: a touch that starts left of world x =
 * 0 drives Player_1, and one that starts right of it drives Player_2. The first two touch indices
 * are bound to finger ids fid1 and fid2, each with its own start and current world point
 * (pos1/pos2 and pos3/pos4). Each finger's Began, Moved or Stationary, and Ended phases call
 * TouchStart, TouchMove and TouchEnd. Input is ignored while paused or after game over.
 */
using UnityEngine;

public class Multi_Touch_System_K : MonoBehaviour
{
	Vector2 pos1;
	Vector2 pos2;
	Vector2 pos3;
	Vector2 pos4;

	int fid1;
	int fid2;

	/// <summary>
	/// When true, the next touch at index 0 (firsttap) or index 1 (secondtap) rebinds fid1 or fid2
	/// to its finger id.
	/// </summary>
	bool firsttap;
	bool secondtap;
	
	public PlayerWeaponController_TwoPlayers Player_1;
    public PlayerWeaponController_TwoPlayers Player_2;

	public PlayerSpawner_TwoPlayers player_spawner;

    void Start()
    {
        fid1 = -1;
        fid2 = -1;
        firsttap = true;
        secondtap = true;
    }

	void Update()
	{

		if (PauseGame.instance.isPaused || player_spawner.is_game_over)
			return;

		for(int i=0; i<Input.touchCount; i++) 
		{ 
			// Any new finger reopens both bindings, so finger ids are re-read in this frame's
			// index order.
			if(Input.GetTouch (i).phase == TouchPhase.Began) {
				firsttap = true;
				secondtap = true;
			}

			Touch theTouch = Input.GetTouch(i);

			if (i==0 && firsttap)
			{
				firsttap = false;
				// The second finger now comes first: its start moves with it.
				if (theTouch.fingerId == fid2) {
					pos1 = pos3;
					pos2 = pos4;
				}
				fid1 = theTouch.fingerId;
			}

			if (i==1 && secondtap)
			{
				secondtap = false;
				fid2 = theTouch.fingerId; 
			}

			if (theTouch.fingerId==fid1)
			{

				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
					pos1 = new Vector2(worldpoint.x, worldpoint.y);
					pos2 = pos1;
                    
                    if(pos1.x<0) {
                        Player_1.TouchStart();
                    } else if(pos1.x>0) {
                        Player_2.TouchStart();
                    }
				}

				if (Input.GetTouch(i).phase == TouchPhase.Stationary || Input.GetTouch(i).phase == TouchPhase.Moved)
				{
					Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
					pos2 = new Vector2(worldpoint.x, worldpoint.y);
					// Player 1 only aims while dragging leftward from a start on the left half,
					// and Player 2 only while dragging rightward from the right half; a start
					// exactly at x = 0 reaches neither.
					if (pos1.x>pos2.x && pos1.x<0f)
                        Player_1.TouchMove(pos1, pos2);
                    else if(pos1.x<pos2.x && pos1.x>0)
                        Player_2.TouchMove(pos1, pos2);
				}

				if (Input.GetTouch(i).phase == TouchPhase.Ended)
				{
					if (pos1.x > pos2.x && pos1.x < 0f)
						Player_1.TouchEnd();
                    else if(pos1.x < pos2.x && pos1.x > 0)
                        Player_2.TouchEnd();
                         
                    // Lifting the first finger reopens both bindings, while lifting the second
                    // (below) reopens only its own.
                    firsttap = true;
                    secondtap = true;
				}
			}

			if (theTouch.fingerId==fid2)
			{
				
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
					pos3 = new Vector2(worldpoint.x, worldpoint.y);
					pos4 = pos3;

					if(pos3.x<0) {
                        Player_1.TouchStart();
                    } else if(pos3.x>0) {
                        Player_2.TouchStart();
                    }
				}

				if (Input.GetTouch(i).phase == TouchPhase.Stationary || Input.GetTouch(i).phase == TouchPhase.Moved)
				{
					Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
					pos4 = new Vector2(worldpoint.x, worldpoint.y);
					if (pos3.x > pos4.x && pos3.x<0)
                        Player_1.TouchMove(pos3,pos4);
                    else if(pos3.x < pos4.x && pos3.x>0)
                        Player_2.TouchMove(pos3,pos4);
				}
				
				if (Input.GetTouch(i).phase == TouchPhase.Ended)
				{
					if (pos3.x > pos4.x && pos3.x < 0)
						Player_1.TouchEnd();
                    else if (pos3.x < pos4.x && pos3.x > 0)
                        Player_2.TouchEnd();

					secondtap = true;
				}
			}
		}
	}
}
