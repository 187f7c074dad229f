/*
 * Per-challenge progress: a challenge id and whether it was completed.
 */
using System;

[Serializable]
public class ChallengeData
{
	public string id;
	public bool completed;

	public void Init(string id)
	{
		this.id = id;
	}
}
