/*
 * Sets up the main menu. It plays a random mission's map behind the menu, starts the banner
 * animation, sends the settings button to the Settings scene through a fade and starts the music.
 */
using System.Collections.Generic;

public class MainController : AnimatedBehaviour
{
	void Start()
	{
		Init();
		
		// Play map with a random mission.
		List<MapNodeMission> missions = DataManager.SharedInstance.missions;
		// Random.Range with ints excludes the upper bound, so the index falls between 0 and
		// Count-1. The mission list must not be empty.
		MapNodeMission randomMission = missions[UnityEngine.Random.Range(0, missions.Count)];
		MapLoader mapLoader = new MapLoader();
		mapLoader.Init(gameObject, randomMission, true, null);

		UnityEngine.GameObject bannerGameObject = UnityEngine.GameObject.Find("Banner");
		MainMenuBanner banner = bannerGameObject.GetComponent<MainMenuBanner>();
		banner.Init();

		UnityEngine.GameObject settingsButtonGameObject = UnityEngine.GameObject.Find("SettingsButton");
		BottomRightButton settingsButton = settingsButtonGameObject.GetComponent<BottomRightButton>();
		settingsButton.Init(delegate(Button button)
		{
			SceneTransition.sharedInstance.FadeIn(delegate
			{
				UnityEngine.Application.LoadLevel("Settings");
			});
		});

		MusicManager.SharedInstance.Play();
	}
}
