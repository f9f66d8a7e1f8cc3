/*
 * Static 2D geometry helpers for projectiles: a position on a curved flight path, the flight
 * direction at a time, a test for whether two segments cross, and the point where two infinite
 * lines meet. E_ArrowDetector projects an arrow ahead with GetPos and tests that path with
 * LineSegmentIntersection.
 */
using UnityEngine;

public class ArrowDetector_Methods : MonoBehaviour {


	/// <summary>
	/// Downward acceleration is 9.81 × 2.3 applied to t², with no one-half factor. For example,
	/// pos0 (0,0), vel0 (10,0) and t = 1 give (10, -22.563).
	/// </summary>
	public static Vector2 GetPos (Vector2 pos0, Vector2 vel0, float t) {
		return pos0 + vel0 * t + new Vector2 (0, -9.81f) * t * t * 2.3f;
	}

	public static Vector3 GetDir (Vector3 pos0, Vector3 vel0, float t) {
		return (GetPos (pos0, vel0, t) - GetPos (pos0, vel0, t - 0.01f)).normalized;
	}



	/// <summary>
	/// Uses a parametric test: the segments cross when alpha = alphaNumerator / denominator and
	/// beta = betaNumerator / denominator both lie in [0,1]. The numerators are compared with the
	/// denominator so that no division is needed, and the inequalities flip when the denominator is
	/// negative.
	/// </summary>
	public static bool LineSegmentIntersection (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4) {
		
		Vector2 a = p2 - p1;
		Vector2 b = p3 - p4;
		Vector2 c = p1 - p3;

		float alphaNumerator = b.y * c.x - b.x * c.y;
		float betaNumerator = a.x * c.y - a.y * c.x;
		float denominator = a.y * b.x - a.x * b.y;

		bool doIntersect = true;

		// A zero denominator means the segments are parallel or collinear, and they count as not
		// crossing even when they overlap.
		if (denominator == 0) {
			doIntersect = false;
		} else {
			if (denominator > 0) {
				if (alphaNumerator < 0 || alphaNumerator > denominator) {
					doIntersect = false;
				}
			} else if (alphaNumerator > 0 || alphaNumerator < denominator) {
				doIntersect = false;
			}

			if (doIntersect && denominator > 0) {
				if (betaNumerator < 0 || betaNumerator > denominator) {
					doIntersect = false;
				}
			} else if (betaNumerator > 0 || betaNumerator < denominator) {
				doIntersect = false;
			}
		}	

		return doIntersect;
	}


	public static Vector2 LineIntersectionPoint (Vector2 ps1, Vector2 pe1, Vector2 ps2, Vector2 pe2)
	{
		// Get A,B,C of first line - points : ps1 to pe1
		float A1 = pe1.y - ps1.y;
		float B1 = ps1.x - pe1.x;
		float C1 = A1 * ps1.x + B1 * ps1.y;

		// Get A,B,C of second line - points : ps2 to pe2
		float A2 = pe2.y - ps2.y;
		float B2 = ps2.x - pe2.x;
		float C2 = A2 * ps2.x + B2 * ps2.y;

		// Get delta and check if the lines are parallel
		float delta = A1 * B2 - A2 * B1;
		// The zero test is exact, so nearly parallel lines pass and yield very large coordinates.
		if (delta == 0)
			throw new System.Exception ("Lines are parallel");

		// now return the Vector2 intersection point
		return new Vector2 (
			(B2 * C1 - B1 * C2) / delta,
			(A1 * C2 - A2 * C1) / delta
		);
	}
}
