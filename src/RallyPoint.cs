/*
 * Places a rally point's mast sprite and shows a flag in the faction's colour beside it. The first
 * SetFaction call simply creates the flag. Later calls lower the current flag over 0.7 s, destroy
 * it, create the new faction's flag at the low position and raise it over 0.7 s.
 */
using UnityEngine;

public class RallyPoint : AnimatedBehaviour
{
    public GameObject rallyPointMastSprite;
    public GameObject rallyPointFlagSprite;
    public Vector2 rallyPointPosition;
    public Faction faction;

    public void Init(Vector2 position, Faction faction)
    {
        base.Init();
        rallyPointPosition = position;

        // The mast sits 7 units above the position and is shifted 4 units left when x is negative.
        rallyPointMastSprite = (GameObject)Instantiate(Resources.Load("RallyPointMast"),
                                                       new Vector3(position.x + (position.x < 0 ? -4 : 0), position.y + 7, 0),
                                                       Quaternion.identity);
    }

    void CreateFlagSprite()
    {
        // The resource name is the faction id plus "RallyPointFlag". The flag sits 16 units right
        // of the mast and 23 above the rally point, the raised height SetFaction animates back to.
        rallyPointFlagSprite = (GameObject)Instantiate(Resources.Load(faction.factionId + "RallyPointFlag"),
                                                       new Vector3(rallyPointMastSprite.transform.position.x + 16, rallyPointPosition.y + 23, 0),
                                                       Quaternion.identity);
        rallyPointFlagSprite.GetComponent<SpriteRenderer>().color = faction.factionColor;
    }

    public void SetFaction(Faction faction)
    {
        // faction is assigned before the animation starts, so the flag rebuilt inside the block
        // already uses the new faction.
        this.faction = faction;
        if (rallyPointFlagSprite != null)
        {
            Run(new SequenceAnimation(new GenericAnimation[] {
                new TranslateToAnimation(rallyPointFlagSprite.transform, .7f, new Vector2(rallyPointFlagSprite.transform.position.x, rallyPointPosition.y + 2)), 
                new BlockAnimation(() =>
                {
                    Destroy(rallyPointFlagSprite);

                    CreateFlagSprite();
                    rallyPointFlagSprite.transform.position = new Vector2(rallyPointFlagSprite.transform.position.x, rallyPointPosition.y + 2);

                    Run(new TranslateToAnimation(rallyPointFlagSprite.transform, .7f, 
                                                 new Vector2(rallyPointFlagSprite.transform.position.x, rallyPointPosition.y + 23)));
                })
            }));
        }
        else
            CreateFlagSprite();
    }
}
