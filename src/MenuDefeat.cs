/*
 * Builds the defeat screen for a finished map, showing the challenge's failure message when the
 * map has a challenge. Restart fades out and reloads the map scene. Quit fades out to the world
 * map, or to the challenge list when a challenge is set.
 */
using UnityEngine;

public class MenuDefeat : Menu
{
    public Font font;

    public void Init(MapController mapController)
    {
        Init(false, false, true);

        if (mapController.map.challenge != null)
        {
            CreateLabel(new Vector3(222, 137, 5), "Main14", mapController.map.challenge.FailureMessage, 
                        new Color(0f, 0f, 0f, 0f), UITextAlignMode.Left);
        }

        transform.FindChild("RestartButton").GetComponent<Button>().Init(button =>
        {
            SceneTransition.sharedInstance.FadeIn(() =>
            {
                Application.LoadLevel("Map");
            });
        });

        transform.FindChild("QuitButton").GetComponent<Button>().Init(button =>
        {
            // The challenge is read when Quit is pressed, not when Init runs.
            if (mapController.map.challenge == null)
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    Application.LoadLevel("WorldMap");
                });
            else
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    Application.LoadLevel("Challenges");
                });
        });
    }
}
