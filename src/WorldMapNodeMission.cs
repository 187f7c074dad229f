/*
 * Map node for a mission. Init shows the flag for the highest difficulty that has saved data,
 * tints it when mission data exists, and lays out star sprites for the current difficulty. Init
 * must run before SetOpacity or Show, because it fetches the flag, head and star list those
 * methods use. OnDifficultyChange can be called again later: it destroys the previous stars and
 * builds new ones from the current difficulty's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapNodeMission : WorldMapNode
{
	public MapNodeMission mission;

	private Transform flagSprite;
	private Transform headSprite;
	private List<Transform> starSprites;

    //===
	public override void SetOpacity(float opacity)
    {
		base.SetOpacity(opacity);

        flagSprite.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, opacity);

        foreach (Transform starSprite in starSprites)
        {
            starSprite.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, opacity);
        }
    }

	public void Init(MapNodeMission mission, MissionData missionData)
	{
        Init(mission);
        this.mission = mission;

        // The head child is chosen by the zone's main enemy faction id, for example id 2 gives
        // "Head2".
        headSprite = transform.FindChild("Head" + mission.zone.mainEnemyFactionId);
        Difficulty difficulty = Difficulty.Normal;

        Difficulty[] difficulties = (Difficulty[])Enum.GetValues(typeof(Difficulty));

        // Scans from the last enum value down, and the first difficulty with data wins. If none
        // has data, the loop ends on index 0, Normal.
        for (int i = difficulties.Length - 1; i >= 0; i--)
        {
            difficulty = difficulties[i];

            DifficultyData difficultyData = PlayerData.SharedInstance.GetDifficultyData(missionData, difficulty);

            if (difficultyData != null)
            {
                break;
            }
        }

        // The child name is "FlagSprite" plus the enum name, for example "FlagSpriteHard".
        flagSprite = transform.FindChild("FlagSprite" + difficulty.ToString());
        flagSprite.GetComponent<SpriteRenderer>().color = Color.white;

        // Any saved mission data tints the flag with the Grave faction colour; otherwise it stays
        // white.
        if (missionData != null)
        {
            Faction faction = DataManager.SharedInstance.factions["Grave"];
            flagSprite.GetComponent<SpriteRenderer>().color = faction.factionColor;
        }

        starSprites = new List<Transform>();

        OnDifficultyChange(missionData);

        // difficulty equals RedWedding only when RedWedding itself had data, because it is the
        // first value checked.
        if (difficulty == Difficulty.RedWedding)
        {
            headSprite.GetComponent<SpriteRenderer>().color = Color.white;
        }
	}

    // animations
    public override void Show()
    {
        Run(new FadeToAnimation(transform, 1.0f, 1.0f));

        // The blink starts only after the flag's fade step has completed.
        Run(new SequenceAnimation(flagSprite,
                    new FadeToAnimation(flagSprite, 1.0f, 1.0f),
                    new BlockAnimation(
                      delegate
                      {
                          Blink();
                      }
                    )
                 ));
    }

    //====
    public void OnDifficultyChange(MissionData missionData)
    {
        // Tutorial1 never gets stars, and returning here also leaves any existing stars untouched.
        if (mission.mapId == "Tutorial1") return;

        foreach (Transform starSprite in starSprites)
        {
            Destroy(starSprite.gameObject);
        }
        starSprites.Clear();

        // The stars follow the current difficulty, which can differ from the difficulty whose flag
        // Init chose.
        DifficultyData difficultyData = PlayerData.SharedInstance.GetCurrentDifficultyData(null, missionData);

        if (difficultyData != null)
        {
            for (int i = 0; i < difficultyData.stars; i++)
            {
                // Stars stack downward 7 units apart, to the left of the node: star i sits at
                // (x-7, y+3-7i), so the third star is at y-11. They are not parented to the node.
                GameObject starSprite = (GameObject)GameObject.Instantiate(Resources.Load("StarMini"), new Vector2(transform.position.x - 7, transform.position.y + 3 - i * 7), Quaternion.identity);
                starSprite.layer = LayerMask.NameToLayer("Default");
                starSprites.Add(starSprite.transform);
            }
        }
    }
}
