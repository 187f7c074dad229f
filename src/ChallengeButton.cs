/*
 * Builds the visuals of a challenge button. After the base Init, it parents a background chosen by
 * zone and a decoration chosen by challenge type. Completed challenges also get a badge.
 */
using UnityEngine;

public class ChallengeButton : Button
{
	
	public Challenge challenge;
	
	public void Init(Challenge challenge, Button.Touch onTouch)
	{
		Init(false, onTouch);
		
		this.challenge = challenge;

		// Prefab names are built by appending the zone id or the type, so each one needs a
		// matching asset under Resources.
		GameObject background = (GameObject)Instantiate(Resources.Load("ButtonBackground" + challenge.mission.zone.id), transform.position, Quaternion.identity);
		background.transform.parent = transform;

		GameObject typeDecoration = (GameObject)Instantiate(Resources.Load("Button" + challenge.Type), Vector3.zero, Quaternion.identity);
		typeDecoration.transform.position = transform.position;
		typeDecoration.transform.parent = transform;

		if(PlayerData.SharedInstance.CompletedChallenge(challenge.challengeId)) 
		{
			// The completion badge sits 11 units right of and 12 units below the button's centre.
			GameObject completedDecoration = (GameObject)Instantiate(Resources.Load("ChallengeCompleted"), new Vector2(transform.position.x + 11.0f, transform.position.y - 12.0f), Quaternion.identity);
			completedDecoration.transform.parent = transform;
		}
	}
}
