/*
 * Mission info panel on the world map. It shows the selected mission's title, text lines, a target
 * time for each star count, and the best time with the stars earned. Init creates the labels,
 * wires the three buttons and builds the fixed star rows once. ChangeMission then refills the
 * panel for a mission and rebuilds a fan mesh that links the scroll's edge to the mission node.
 * FadeIn and FadeOut extend the base fades to that mesh's material, but only while a mesh is
 * assigned. fadeExclusions and uiFadeExclusions are reset on each ChangeMission and collect the
 * items it has hidden for that mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapScroll : Menu
{
    private UITextInstance titleLabel;
    private List<UITextInstance> textLabels;
    private UITextInstance timesLabel;
    private List<UITextInstance> starLabels;
    private List<Transform> starSprites;
    private UITextInstance bestTimeLabel;
    private List<Transform> bestTimeStarSprites;
    private Transform leaderboardsButtonSprite;
    private Transform playButtonSprite;
    private Transform closeButtonSprite;

    //===
    public void Init(Button.Touch onLeaderboard, Button.Touch onPlay, Button.Touch onClose)
    {
        base.Init(false, false, false);

        // Every label is created with a fully transparent colour, so nothing shows until it is
        // faded in.
        titleLabel = CreateLabel(Vector2.zero, "Main14", string.Empty, new Color(0.0f, 0.0f, 0.0f, 0.0f), UITextAlignMode.Center);

        timesLabel = CreateLabel(new Vector2(329.0f, 167.0f), "Main12", string.Empty, new Color(0.0f, 0.0f, 0.0f, 0.0f));

        textLabels = new List<UITextInstance>();
        starLabels = new List<UITextInstance>();
        starSprites = new List<Transform>();
        bestTimeStarSprites = new List<Transform>();

        // Requires children named LeaderboardsButton, PlayButton and CloseButton.
        leaderboardsButtonSprite = transform.FindChild("LeaderboardsButton");
        Button leaderboardsButton = leaderboardsButtonSprite.GetComponent<Button>();
        leaderboardsButton.Init(false, onLeaderboard);

        playButtonSprite = transform.FindChild("PlayButton");
        Button playButton = playButtonSprite.GetComponent<Button>();
        playButton.Init(false, onPlay);

        closeButtonSprite = transform.FindChild("CloseButton");
        Button closeButton = closeButtonSprite.GetComponent<Button>();
        closeButton.Init(false, onClose);

        // Builds three rows starting at label y 155 and stepping 13. The first row (i=2) gets
        // three stars, then two, then one, so starLabels[0] is the three-star row and starSprites
        // holds 3+2+1 = 6 entries.
        float starLabelY = 155.0f;

        for (int i = 2; i >= 0; i--)
        {
            UITextInstance starLabel = CreateLabel(new Vector2(422.0f, starLabelY), "Main12", string.Empty, new Color(0.0f, 0.0f, 0.0f, 0.0f));
            starLabels.Add(starLabel);

            for (int j = i; j >= 0; j--)
            {
                // Label y grows downward while world y grows upward, so stars use -starLabelY, 6
                // lower. The first row's stars sit at y -161, at x 467, 479 and 491.
                GameObject starSprite = (GameObject)GameObject.Instantiate(Resources.Load("StarMini"), new Vector3(467.0f + j * 12, -starLabelY - 6, 1.0f), Quaternion.identity);
                starSprite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                starSprite.transform.parent = transform;
                starSprites.Add(starSprite.transform);
            }

            starLabelY += 13.0f;
        }

        bestTimeLabel = CreateLabel(new Vector2(328.0f, 201.0f), "Main12", "Best Time: ", new Color(0.0f, 0.0f, 0.0f, 0.0f));
    }

    private void CreateScrollEffect(WorldMapNodeMission worldMapMission)
    {
        // Requires a scene object named ScrollEffect.
        GameObject scrollEffect = GameObject.Find("ScrollEffect");
        // The previous mission's mesh is released before it is replaced.
        Destroy(scrollEffect.GetComponent<MeshFilter>().mesh);
        // Maps the node into this panel's label space: its offset from the camera plus 284 in x
        // and minus 175 in y. A node at the camera's centre maps to (284, -175).
        Vector3 textPosition = new Vector3(worldMapMission.transform.position.x - Camera.main.transform.position.x + 284.0f,
                                           worldMapMission.transform.position.y - Camera.main.transform.position.y - 160.0f - 15.0f,
                                           10.0f);

        // hide effect if the text is not about to go below the scroll
        if (textPosition.x > 314.0f)
        {
            // A null mesh also makes FadeIn and FadeOut skip the material fade.
            scrollEffect.GetComponent<MeshFilter>().mesh = null;
            return;
        }

        Mesh scrollEffectMesh = new Mesh();

        // Vertices 0 to 3 outline a strip about 25 units wide, at x offsets -96 to -70 from this
        // menu and y -120 to +123. Vertex 4 is the node point.
        Vector3[] vertices = new Vector3[5];
        vertices[0] = new Vector3(transform.position.x - 96.0f, transform.position.y - 120.0f, 10.0f);
        vertices[1] = new Vector3(transform.position.x -  70.0f, transform.position.y - 120.0f, 10.0f);
        vertices[2] = new Vector3(transform.position.x -  70.0f, transform.position.y + 123.0f, 10.0f);
        vertices[3] = new Vector3(transform.position.x - 95.0f, transform.position.y + 123.0f, 10.0f);
        vertices[4] = textPosition;

        // UVs
        Vector2[] uvs = new Vector2[vertices.Length];
        // Even vertices get UV (0,0) and odd ones get (1,1), so the node vertex, index 4, maps to
        // (0,0).
        for (int i = 0; i < vertices.Length; i++)
        {
            if (i % 2 == 0) uvs[i] = new Vector2(0.0f, 0.0f);
            else uvs[i] = new Vector2(1.0f, 1.0f);
        }

        // create triangles
        int[] triangles = new int[3 * (vertices.Length - 2)];

        // Builds a fan around vertex 0. With 5 vertices this gives 3 triangles: (0,4,3), (0,3,2)
        // and (0,2,1).
        int v0 = 0;
        int v1 = vertices.Length - 1;
        int v2 = vertices.Length - 2;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            triangles[i] = v0;
            triangles[i + 1] = v1;
            triangles[i + 2] = v2;

            v1--;
            v2--;
        }

        scrollEffectMesh.vertices = vertices;
        scrollEffectMesh.uv = uvs;
        scrollEffectMesh.triangles = triangles;

        scrollEffectMesh.RecalculateNormals();
        scrollEffectMesh.RecalculateBounds();
        scrollEffectMesh.Optimize();

        scrollEffectMesh.name = "ScrollEffectMesh";

        scrollEffect.GetComponent<MeshFilter>().mesh = scrollEffectMesh;
        // The material starts transparent, and FadeIn raises its alpha.
        scrollEffect.GetComponent<MeshRenderer>().material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    /// <summary>
    /// Must follow Init, which creates the labels and lists filled here.
    /// </summary>
    public void ChangeMission(WorldMapNodeMission worldMapMission)
    {
        CreateScrollEffect(worldMapMission);

        // Both exclusion lists are rebuilt for this mission below, so earlier entries are dropped.
        fadeExclusions.Clear();
        uiFadeExclusions.Clear();

        bestTimeLabel.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // A title without a line break is moved up 6, to y -36 instead of -30.
        bool isSingleLine = worldMapMission.mission.title.IndexOf("\n") < 0;

        titleLabel.text = worldMapMission.mission.title;
        titleLabel.position = new Vector2(402.0f, -30 - (isSingleLine ? 6 : 0));

        foreach (UITextInstance textLabel in textLabels)
        {
            textLabel.destroy();
        }
        textLabels.Clear();

        // Each line is placed 3 right and 12 lower than the one before: the first at (316, 65),
        // the second at (319, 77).
        float textLabelX = 32.0f;
        float textLabelY = 95.0f;
        string[] lines = worldMapMission.mission.text.Split('\n');

        foreach (string text in lines)
        {
            UITextInstance textLabel = CreateLabel(new Vector2(284.0f + textLabelX, 160.0f - textLabelY), "Main12", text, new Color(0.0f, 0.0f, 0.0f, 0.0f), UITextAlignMode.Center);
            textLabels.Add(textLabel);

            textLabelX += 3.0f;
            textLabelY -= 12.0f;
        }

        for (int i = 0; i < starLabels.Count; i++)
        {
            // Shows only the minutes and seconds parts, so 75.4 s reads 01:15 and 3700 s reads
            // 01:40, because hours are dropped.
            float time = PlayerData.SharedInstance.GetTimeForCurrentDifficulty(null, worldMapMission.mission.starTimes[i]);
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(time * 1000.0f);
            string timeString = timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
            starLabels[i].text = timeString;
        }

        // Stars from the previous mission are destroyed before any new ones are made.
        foreach (Transform starSprite in bestTimeStarSprites)
        {
            Destroy(starSprite.gameObject);
        }
        bestTimeStarSprites.Clear();

        // For Tutorial1 both text labels are emptied, and every star row is hidden and excluded so
        // it stays invisible.
        if (worldMapMission.mission.mapId == "Tutorial1")
        {
            timesLabel.text = string.Empty;
            bestTimeLabel.text = string.Empty;

            foreach (UITextInstance starLabel in starLabels)
            {
                starLabel.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                uiFadeExclusions.Add(starLabel);
            }
            foreach (Transform starSprite in starSprites)
            {
                starSprite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                fadeExclusions.Add(starSprite);
            }
        }
        else
        {
            timesLabel.text = "Target Times:";

            MissionData missionData = PlayerData.SharedInstance.GetMissionData(worldMapMission.mission);

            if (missionData != null)
            {
                // but if there is difficulty data
                DifficultyData difficultyData = PlayerData.SharedInstance.GetCurrentDifficultyData(null, missionData);

                if (difficultyData != null)
                {
                    // centering trick
                    Vector2 position = bestTimeLabel.position;

                    // At 3600 s or more the text is capped at 1H+, since the mm:ss.fff form drops
                    // hours.
                    if (difficultyData.bestTime >= 3600.0f)
                    {
                        bestTimeLabel.text = "Best Time: 1H+";
                    }
                    else
                    {
                        // For example, 83.25 s shows "Best Time: 01:23.250".
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds(difficultyData.bestTime * 1000.0f);
                        bestTimeLabel.text = "Best Time: " + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "." + timeSpan.Milliseconds.ToString("000");
                    }

                    bestTimeLabel.position = position;

                    // stars
                    for (int i = 0; i < 3; i++)
                    {
                        // Always three slots at y -207, earned stars first: with 2 stars, slots 0
                        // and 1 are StarMini and slot 2 is StarMiniInactive.
                        string prefabName = i < difficultyData.stars ? "StarMini" : "StarMiniInactive";
                        GameObject starSprite = (GameObject)GameObject.Instantiate(Resources.Load(prefabName), new Vector3(467.0f + i * 12, -207.0f, 1.0f), Quaternion.identity);
                        starSprite.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                        starSprite.transform.parent = transform;
                        bestTimeStarSprites.Add(starSprite.transform);
                    }
                }
                else
                {
                    // The mission has data but the current difficulty has none, so the label stays
                    // transparent and excluded.
                    uiFadeExclusions.Add(bestTimeLabel);
                }
            }
            else
            {
                // With no result for this difficulty, the best-time label is kept out of fades.
                uiFadeExclusions.Add(bestTimeLabel);
            }
        }
    }

    /// <summary>
    /// Also fades the scroll effect material to alpha 0.4, but only when ChangeMission left a mesh.
    /// </summary>
    public override void FadeIn()
	{
		base.FadeIn();

        GameObject scrollEffect = GameObject.Find("ScrollEffect");

        if (scrollEffect.GetComponent<MeshFilter>().mesh != null)
        {
            Run(new MaterialFadeToAnimation(scrollEffect.transform.GetComponent<MeshRenderer>().material, 0.2f, 0.4f));
        }
	}

    /// <summary>
    /// Fades the scroll effect material back to alpha 0 when a mesh is assigned.
    /// </summary>
    public override void FadeOut()
    {
        base.FadeOut();

        GameObject scrollEffect = GameObject.Find("ScrollEffect");

        if (scrollEffect.GetComponent<MeshFilter>().mesh != null)
        {
            Run(new MaterialFadeToAnimation(scrollEffect.transform.GetComponent<MeshRenderer>().material, 0.2f, 0.0f));
        }
    }
}
