/*
 * Shows the credits scene: a random mission's map as the backdrop, a back button to Settings, and
 * a left-aligned text block. The text scrolls upward every frame, and once it passes y 650 the
 * scene also returns to Settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsController : AnimatedBehaviour {
	
	UITextInstance creditsLabel;
	
	void Start () {
		
		Init();
		
		List<MapNodeMission> missions = DataManager.SharedInstance.missions;
		// Integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1. The
		// mission list must not be empty.
		MapNodeMission mission = missions[Random.Range(0, missions.Count)];
		MapLoader mapLoader = new MapLoader();
		mapLoader.Init(gameObject, mission, true, null);
		
		GameObject backButton = GameObject.Find("BackButton");
		BottomRightButton backButtonComponent = backButton.GetComponent<BottomRightButton>();
		backButtonComponent.Init((origin) => {TapBack();});
		
		string credits = "Example Studio 2014\r\ntwitter.com/ExampleStudioGames\r\n\r\nA game by Alex Sample\r\n\r\nMusic by Sam Composer\r\nsoundcloud.com/sam-composer-1\r\n\r\nTesters:\r\nAvery Stone\r\nBlake Rivers\r\nCasey Field\r\nDana Brook\r\nEmery Vale\r\nFinley Marsh\r\nGray Holt\r\nHarper Lane\r\nIndigo West\r\nJordan Reed\r\nKendall Shaw\r\nLogan Frost\r\nMorgan Dale\r\nNoel Hart\r\nParker Quinn";
		UIText creditsLabelObject = new UIText("Main20", "Main20.png");
		creditsLabel = creditsLabelObject.addTextInstance(credits, 60, 320);
		creditsLabel.alignMode = UITextAlignMode.Left;
	}
	
	void TapBack () {
		SceneTransition.sharedInstance.FadeIn(() => {Application.LoadLevel("Settings");});
	}
	
	protected override void Update ()
	{
		base.Update ();
		// The text moves 0.4 units per frame, not per second. Starting from 320, it passes 650
		// after about 826 frames.
		creditsLabel.position = new Vector2(creditsLabel.position.x, creditsLabel.position.y + 0.4f);
		if(creditsLabel.position.y > 650) {
			TapBack();
		}
	}
}
