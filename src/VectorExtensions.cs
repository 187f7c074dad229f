using UnityEngine;

/// <summary>
/// The game's own shorthand for the x and y of a position.
/// </summary>
public static class VectorExtensions
{
	public static Vector2 xy(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.y);
	}
}
