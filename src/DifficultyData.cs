/*
 * Best stars and time for one difficulty; -1 marks "not yet set".
 */
using System;

[Serializable]
public class DifficultyData
{
  	public int stars;
  	public int newStars;
  	public float bestTime;
	public bool newBestTime;

	public void Init()
	{
		stars = -1;
		bestTime = -1f;
	}
}
