/*
 * Builds the victory screen. It creates one star sprite per new star earned (a challenge always
 * gets three), two difficulty badges outside challenges, and labels for the run time, the best
 * time or a new-best sprite, any challenge success text, enemies killed and troops lost. FadeIn
 * drops the banner, swings its two arms and fades in the final banner, then runs the base fade and
 * reveals the stars one by one, each star's scale animation triggering the next. Continue plays
 * the cutscene that directly follows the finished mission in the data manager's node list, else
 * returns to the world map; challenges return to the challenge list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuVictory : Menu
{
    public Font font;
    /// <summary>
    /// Holds the stars left to right; ShowStar walks this list by index.
    /// </summary>
    private List<GameObject> starSprites;

    public void Init(MapController mapController, MissionData missionData)
    {
        Init(false, false, true);
        // BannerFinal goes into fadeExclusions and gets its own 0.5 s fade to full opacity in
        // FadeIn, after both banner arms have moved.
        fadeExclusions.Add(transform.FindChild("Banner").FindChild("BannerFinal"));

        var difficultyData = PlayerData.SharedInstance.GetCurrentDifficultyData(mapController.map, missionData);
        starSprites = new List<GameObject>();
        // Outside a challenge the count comes from difficultyData.newStars. With zero stars
        // nothing is created and ShowStar(0) does nothing.
        int numStars = mapController.map.challenge == null ? difficultyData.newStars : 3;
        for (int i = 0; i < numStars; i++)
        {
            // Stars are 54 units apart on a row centred on x = 284, so the first x is 284 - 27 *
            // (n - 1). Three stars land at 230, 284 and 338, and a single star lands at 284.
            var sprite = (GameObject)Instantiate(Resources.Load("MenuVictoryStar"),
                                                 new Vector3(284 - 27 * (numStars - 1) + i * 54, -104, 5),
                                                 Quaternion.identity);
            starSprites.Add(sprite);
        }

        if (mapController.map.challenge == null)
        {
            // The resource name is built from the difficulty's enum name, so each Difficulty value
            // needs a matching sprite resource.
            var spriteName = "WorldMapDifficulty" + 
                PlayerData.SharedInstance.GetDifficulty(mapController.map).ToString();
            var leftDifficultySprite = (GameObject)Instantiate(Resources.Load(spriteName),
                                      new Vector3(182, -140, 5), 
                                      Quaternion.identity);
            leftDifficultySprite.transform.parent = transform;
            var rightDifficultySprite = (GameObject)Instantiate(Resources.Load(spriteName),
                                      new Vector3(389, -140, 5), 
                                      Quaternion.identity);
            rightDifficultySprite.transform.parent = transform;
        }

        CreateLabel(new Vector3(224, 136, 5), "Main14", "Time: " + 
                    ConvertTimeToString(mapController.map.topBar.timeElapsed), new Color(0, 0, 0, 0), UITextAlignMode.Left);

        if (mapController.map.challenge == null)
        {
            if (difficultyData.newBestTime)
            {
                var sprite = (GameObject)Instantiate(Resources.Load("MenuNewBestTime"),
                                          new Vector3(282, -170, 5),
                                          Quaternion.identity);
                // Created at alpha 0 and parented to the menu transform, unlike the star sprites.
                sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                sprite.transform.parent = transform;
            }
            else
                CreateLabel(new Vector3(222, 165, 5), "Main12", "Best time: " + ConvertTimeToString(difficultyData.bestTime),
                        new Color(0, 0, 0, 0), UITextAlignMode.Left);
        }
        else
            CreateLabel(new Vector3(182, 160, 5), "Main14", mapController.map.challenge.SuccessMessage,
                        new Color(0, 0, 0, 0), UITextAlignMode.Center);
        
        CreateLabel(new Vector3(211, 195, 5), "Main14", "Enemies killed: " + mapController.map.mapStats.enemiesKilled, 
                    new Color(0, 0, 0, 0), UITextAlignMode.Left);
        CreateLabel(new Vector3(211, 215, 5), "Main14", "Troops lost: " + mapController.map.mapStats.troopsLost, 
                    new Color(0, 0, 0, 0), UITextAlignMode.Left); 


        // The handler reads the challenge and the node list when the button is pressed.
        transform.FindChild("ContinueButton").GetComponent<Button>().Init(button =>
        {
            if (mapController.map.challenge == null)
            {
                List<MapNode> mapNodes = DataManager.SharedInstance.mapNodes;
                for (int i = 0; i < mapNodes.Count; i++)
                {
                    MapNode mapNode = mapNodes[i];
                    if (mapNode is MapNodeMission)
                    {
                        var mapNodeMission = (MapNodeMission)mapNode;
                        if (mapNodeMission.mapId == mapController.map.mission.mapId)
                        {
                            // Only the node right after the finished mission is checked, and the
                            // bounds test stops the last node from reading past the end. When that
                            // node is a cutscene its scene loads and the early return skips the
                            // world-map transition below.
                            if (i < mapNodes.Count - 1)
                            {
                                MapNode nextNode = mapNodes[i + 1];
                                if (nextNode is MapNodeCutscene)
                                {
                                    SceneTransition.sharedInstance.FadeIn(() =>
                                    {
                                        Application.LoadLevel("Cutscene" + ((MapNodeCutscene)nextNode).cutsceneId);
                                    });
                                    return;
                                }
                            }
                        }
                    }
                }

                // Reached when the mission is not in the list, is last, or is followed by a node
                // that is not a cutscene.
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    WorldMapParameters.SharedInstance.zoomIn = false;
                    Application.LoadLevel("WorldMap");
                });
            }
            else
                SceneTransition.sharedInstance.FadeIn(() =>
                {
                    Application.LoadLevel("Challenges");
                });
        });

        transform.FindChild("RestartButton").GetComponent<Button>().Init(button =>
        {
            SceneTransition.sharedInstance.FadeIn(() =>
            {
                Application.LoadLevel("Map");
            });
        });
    }

    /// <summary>
    /// Formats seconds as mm:ss.fff; for example, 75.5 s gives 01:15.500. Times of an hour or more
    /// show as 1H+ because TimeSpan.Minutes wraps at 60 and would hide the hours.
    /// </summary>
    string ConvertTimeToString(float timeElapsed)
    {
        if (timeElapsed >= 3600)
            return "1H+";
        var timeSpan = TimeSpan.FromMilliseconds(timeElapsed * 1000);
        return timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "." + timeSpan.Milliseconds.ToString("000");
    }

    /// <summary>
    /// Fades star starIndex in over 0.1 s while scaling it to 1 over 0.35 s. When the scale ends,
    /// the block calls ShowStar for the next index, so stars appear one after another until the
    /// index passes the end of the list.
    /// </summary>
    void ShowStar(int starIndex)
    {
        if (starSprites.Count > starIndex)
        {
            var starSprite = starSprites[starIndex];
            Run(new FadeToAnimation(starSprite.transform, .1f, 1));
            Run(
                new SequenceAnimation(new GenericAnimation[] {
                    new ScaleAnimation(starSprite.transform, .35f, 1),
                    new BlockAnimation(() =>
                    {
                        ShowStar(starIndex + 1);
                    })
                })
            );
        }
    }

    /// <summary>
    /// Replaces an immediate base fade with a chain. The banner moves down 134 units in 0.5 s, then
    /// both arms move diagonally outward for 1 s. Only Arm2's move is sequenced, and both take the
    /// same time. When it ends, the final banner fades in, the base fade runs and the star reveal
    /// starts.
    /// </summary>
    public override void FadeIn()
    {
        var banner = transform.FindChild("Banner");
        Run(new SequenceAnimation(new GenericAnimation[]
                                  {
            new TranslateByAnimation(banner, 0.5f, new Vector2(0, -134)), 
            new BlockAnimation(() =>
            {
                Run(new TranslateByAnimation(banner.FindChild("BannerArm1"), 1, new Vector2(-100, -100)));
                Run(new SequenceAnimation(new GenericAnimation[]
                                          {
                    new TranslateByAnimation(banner.FindChild("BannerArm2"), 1, new Vector2(100, -100)),
                    new BlockAnimation(() =>
                    {
                        Run(new FadeToAnimation(banner.FindChild("BannerFinal"), .5f, 1));
                        base.FadeIn();
                        ShowStar(0);
                    })
                }));
            })
        }));
    }
}
