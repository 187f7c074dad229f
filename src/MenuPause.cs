/*
 * Builds the pause screen. Restart and Quit set Time.timeScale back to 1 before fading to the map,
 * the world map or the challenge list. Close unpauses the map controller and fades the menu out,
 * and FadeIn clears Close's pressed flag each time the menu is shown again.
 */
using UnityEngine;

public class MenuPause : Menu
{
    public void Init(MapController mapController)
    {
        Init(true, true, true);

        transform.FindChild("RestartButton").GetComponent<Button>().Init(button =>
        {
            // timeScale is a global setting that survives a level load, so it is reset here to
            // give the next scene normal time flow.
            Time.timeScale = 1;

            SceneTransition.sharedInstance.FadeIn(() =>
            {
                Application.LoadLevel("Map");
            });
        });

        transform.FindChild("QuitButton").GetComponent<Button>().Init(button =>
        {
            Time.timeScale = 1;

            if (mapController.map.challenge == null)
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    // Cleared inside the fade callback, just before the world map scene loads.
                    WorldMapParameters.SharedInstance.zoomIn = false;
                    Application.LoadLevel("WorldMap");
                });
            else
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    Application.LoadLevel("Challenges");
                });
        });

        transform.FindChild("CloseButton").GetComponent<Button>().Init(button =>
        {
            // The guard keeps a second Close press during the fade-out from unpausing and fading
            // again.
            if (!fadingOut)
            {
                mapController.Unpause();
                FadeOut();
            }
        });
    }

    public override void FadeIn()
    {
        transform.FindChild("CloseButton").GetComponent<Button>().pressed = false;
        base.FadeIn();
    }
}
