/*
 * Every interval seconds, while the map is in its normal state, spawns an army for one faction at
 * the start of a fixed path and sends it along that path. A warning sprite at the path's end rally
 * point blinks during the last 4 s before each spawn. The sprite fades out when the army appears
 * or the map ends. Difficulty and whether the faction is player controlled shift the army size by
 * 20%.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reinforcements : MapObject
{
    private Faction faction;
    private Path path;
    private float timeSinceLastReinforcements;
    private float interval;
    private int armySize;
    private Transform warningSprite;

    public void Init(Faction faction, MapSegment mapSegment, Path path, float interval, int armySize)
    {
        Init(mapSegment);

        this.faction = faction;
        this.path = path;
        this.interval = interval;
        this.armySize = armySize;

        warningSprite = transform.FindChild("WarningSprite");
        warningSprite.GetComponent<SpriteRenderer>().color = new Color(faction.factionColor.r, faction.factionColor.g, faction.factionColor.b, 0);
        // The warning sprite is placed 2 units above the path's end rally point, in the faction's
        // colour at alpha 0.
        warningSprite.position = new Vector2(path.endMapPiece.rallyPoint.rallyPointPosition.x, path.endMapPiece.rallyPoint.rallyPointPosition.y + 2);
    }

    public override void MapEnded()
    {
        base.MapEnded();

        warningSprite.GetComponent<Animator>().SetInteger("State", (int)WarningAnimationState.Inactive);
        Run(new FadeToAnimation(warningSprite, 0.5f, 0));
        canEndMap = true;
    }

    protected override void Update()
    {
        base.Update();
        // The timer only advances in Map.State.Normal, so any other map state stops both spawning
        // and the warning.
        if (mapSegment.map.state != Map.State.Normal)
            return;

        timeSinceLastReinforcements += Time.deltaTime;
        if (timeSinceLastReinforcements >= interval)
        {
            warningSprite.GetComponent<Animator>().SetInteger("State", (int)WarningAnimationState.Inactive);
            Run(new FadeToAnimation(warningSprite, 0.5f, 0));

            // On Normal, player factions get 20% more and others 20% less; on RedWedding the
            // reverse, and other difficulties keep armySize. The 20% is truncated: armySize 12
            // gives 12 + 2 = 14 or 12 - 2 = 10.
            int modifiedArmySize = armySize;
            Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty(mapSegment.map);
            if (difficulty == Difficulty.Normal)
            {
                if (faction.playerControlled)
                    modifiedArmySize += (int)(modifiedArmySize * 0.2f);
                else
                    modifiedArmySize -= (int)(modifiedArmySize * 0.2f);
            }
            else if (difficulty == Difficulty.RedWedding)
            {
                if (faction.playerControlled)
                    modifiedArmySize -= (int)(modifiedArmySize * 0.2f);
                else
                    modifiedArmySize += (int)(modifiedArmySize * 0.2f);
            }

            var armyGameObject = (GameObject)Instantiate(Resources.Load(faction.factionId + "Army"), Vector3.zero, Quaternion.identity);
            var army = armyGameObject.GetComponent<Army>();
            army.Init(faction, path.points[0], modifiedArmySize);
            mapSegment.movingArmies.Add(army);

            var paths = new List<Path>();
            paths.Add(path);
            army.MoveToMapPiece(paths);

            // Reset to 0 rather than reduced by interval, so any time past the interval in this
            // frame is dropped.
            timeSinceLastReinforcements = 0;
        }
        else if (timeSinceLastReinforcements >= interval - 4 && 
                 warningSprite.GetComponent<Animator>().GetInteger("State") == (int)WarningAnimationState.Inactive)
            warningSprite.GetComponent<Animator>().SetInteger("State", (int)WarningAnimationState.Blinking);
    }

    enum WarningAnimationState
    {
        Inactive,
        Blinking 
    }
}
