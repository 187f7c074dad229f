/*
 * Checks the game data as it loads: the factions in order, and the world map's nodes in play order
 * with cutscenes between the missions. It also checks that every mission map is connected and has
 * a territory for the player and an armed enemy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void TheFactionsMissionsCutscenesAndChallengesLoadAsTheGameJoinsThem()
    {
        DataManager data = DataManager.SharedInstance;
        Assert.Equal(new[] { "Grave", "Talbot", "Boiler", "Braggatheon", "NoFaction" }, data.factions.Keys);
        Assert.True(data.factions["Grave"].defaultPlayerControlled);

        // Each node must be a mission or a cutscene, or the cast throws; cutscenes are named
        // Cutscene plus their id, so both kinds fit in one list.
        List<string> order = data.mapNodes.Select(n => n is MapNodeMission ? ((MapNodeMission)n).mapId : "Cutscene" + ((MapNodeCutscene)n).cutsceneId).ToList();
        List<string> expected = new List<string> { "Cutscene1", "Tutorial1" };
        // The expected order is Cutscene1, Tutorial1 and Map1 to Map16. Cutscene2 then goes in
        // after Map4 and Cutscene3 after Map11, and Cutscene4 ends the list: 21 nodes.
        expected.AddRange(Enumerable.Range(1, 16).Select(i => "Map" + i));
        expected.Insert(expected.IndexOf("Map4") + 1, "Cutscene2");
        expected.Insert(expected.IndexOf("Map11") + 1, "Cutscene3");
        expected.Add("Cutscene4");
        Assert.Equal(expected, order);
        Assert.All(data.missions, m => Assert.Equal(3, m.starTimes.Count));
        Assert.All(data.challenges, c => Assert.NotNull(c.mission));
    }

    [Fact]
    public void EveryPieceOfEveryMissionMapCanBeReachedByPath()
    {
        Play.Start("Main");
        foreach (MapNodeMission mission in DataManager.SharedInstance.missions)
        {
            MapLoader loader = new MapLoader();
            loader.Init(new GameObject("Parent"), mission, false, null);
            foreach (MapSegment segment in loader.map.mapSegments)
            {
                HashSet<MapPiece> reached = new HashSet<MapPiece> { segment.mapPieces[0] };
                // This is a flood fill: each round adds every piece linked to one already reached.
                // A connected segment of n pieces is covered in fewer than n rounds.
                for (int i = 0; i < segment.mapPieces.Count; i++)
                {
                    // ToList collects the neighbours first, because adding to the set while
                    // SelectMany still enumerates it would throw.
                    reached.UnionWith(reached.SelectMany(p => p.GetLinkedMapPieces()).ToList());
                }
                Assert.True(segment.mapPieces.All(reached.Contains), mission.mapId);
                // Every segment needs a piece of the player's default faction and an enemy piece
                // with armies in it.
                Assert.Contains(segment.mapPieces, p => p.faction.defaultPlayerControlled);
                Assert.Contains(segment.mapPieces, p => !p.faction.defaultPlayerControlled && p.armies.Count > 0);
            }
        }
    }
}
