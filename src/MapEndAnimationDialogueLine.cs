/*
 * Holds one cutscene line; Init turns each literal backslash-n pair in the text into a real line
 * break.
 */
using System;

public class MapEndAnimationDialogueLine
{
	public string factionId;
	public string line;
	public float duration;
	
	public void Init(string factionId, string line, float duration)
	{
		this.factionId = factionId;
		this.line = line.Replace ("\\n", "\n");
		this.duration = duration;
	}
}
