using UnityEngine;

public class DrakkarGizmos {
	
	/// <summary>
	/// Draw a capsule with Gizmos
	/// </summary>
	/// <param name="point1">Center of the first side</param>
	/// <param name="point2">Center of the sencond side</param>
	/// <param name="radius">Radius of the two sides</param>
	/// <param name="col">Color of the capsule</param>
	public static void DrawCapsule(Vector3 point1, Vector3 point2, float radius, Color col) 
	{
		
	}
	
	/// <summary>
	/// Draw an Arc between two points using the Gizmos
	/// </summary>
	/// <param name="point1">First point of the arc</param>
	/// <param name="point2">Last point of the arc</param>
	/// <param name="aspect">Control the height of the arc, 0 draw a straight line.</param>
	/// <param name="col">Color of the arc</param>
	/// <param name="up">Up vector used to know the height of the arc</param>
	public static void DrawArc(Vector3 point1, Vector3 point2, float aspect, Color col, Vector3 up)
	{
		// The arc is drawn as 20 straight segments, so more elements means a smoother curve.
		int nbElements = 20;
		Vector3 dir = point2 - point1;
		Vector3 step = dir / nbElements;
		Vector3 p1, p2;
		float dist = dir.magnitude;
		
		Vector3 h1, h2;
		
		Gizmos.color = col;
		for(int i=0 ; i<nbElements ; i++)
		{
			// Height follows half a sine wave, zero at both ends, peaking at dist * aspect * 0.25
			// in the middle; a 10-unit span with aspect 1 rises 2.5 units. The height scales with
			// the length of up, so pass a unit vector.
			h1 = dist * aspect * 0.25f * up * Mathf.Sin(Mathf.PI * (float)i / (float)nbElements);
			h2 = dist * aspect * 0.25f * up * Mathf.Sin(Mathf.PI * (float)(i+1) / (float)nbElements);
			p1 = point1 + (step * i);
			p2 = p1 + step;
			Gizmos.DrawLine(p1 + h1, p2 + h2);
		}
	}
	
	/// <summary>
	/// Draw an Arc between two points using the Gizmos
	/// </summary>
	/// <param name="point1">First point of the arc</param>
	/// <param name="point2">Last point of the arc</param>
	/// <param name="aspect">Control the height of the arc, 0 draw a straight line.</param>
	/// <param name="up">Up vector used to know the height of the arc</param>
	public static void DrawArc(Vector3 point1, Vector3 point2, float aspect, Vector3 up)
	{
		// Reuses the current Gizmos color, so the color call leaves it unchanged.
		DrawArc(point1, point2, aspect, Gizmos.color, up);
	}
	
}
