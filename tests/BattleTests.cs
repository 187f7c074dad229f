/*
 * Plays whole battles through the input a player gives. Start points the shared MapParameters at a
 * mission and clears any challenge. It then loads the Map level, sets the difficulty and taps the
 * play button. Each test then drags or taps at screen points and polls game state with Play.Until
 * within a time limit. Piece finds a knight territory by its index, so assertions can follow who
 * owns it as fights resolve.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>Opens the mission's battle as the world map does, taps the big play button and waits for GO.</summary>
    private static Map Start(string mapId, Difficulty difficulty = Difficulty.Normal)
    {
        MapParameters.SharedInstance.mission = DataManager.SharedInstance.GetMission(mapId);
        MapParameters.SharedInstance.challenge = null;
        Play.Start("Map");
        PlayerData.SharedInstance.OnDifficultyChange(difficulty);
        // One frame has to pass before the MapController can be found; Single fails if there is
        // none or more than one.
        Engine.Frame();
        Map map = Engine.Components<MapController>().Single().map;
        Play.Tap(444, -288);
        Assert.True(Play.Until(() => map.state == Map.State.Normal, 10));
        return map;
    }

    private static MapPiece Piece(Map map, int index, int segment = 0)
    {
        // Single throws unless exactly one knight piece in the segment has this index, so a test
        // that reads a missing territory fails here.
        return map.mapSegments[segment].mapPieces.Single(p => p.index == index && p.type == "Knight");
    }

    [Fact]
    public void AWonFightTakesTheTerritoryAndTheWonMissionSavesItsResultAndReportsItsScore()
    {
        Map map = Start("Map1");
        Play.Drag(130, -200, 440, -200);
        Assert.True(Play.Until(() => Engine.Components<MenuVictory>().Any(), 20));

        // Grave is the player's faction in a plain mission, so piece 2 has changed hands.
        Assert.Equal("Grave", Piece(map, 2).faction.factionId);
        Assert.True(map.mapStats.enemiesKilled > 0);
        DifficultyData result = PlayerData.SharedInstance.GetMissionData(map.mission).difficultiesData[(int)Difficulty.Normal];
        Assert.Equal(3, result.stars);
        Assert.Equal(map.topBar.timeElapsed, result.bestTime);
        // The leaderboard gets the elapsed time in whole milliseconds, and the cast drops the
        // rest: 41.2347 s gives 41234.
        Assert.Equal((long)(map.topBar.timeElapsed * 1000), PlayGamesPlatform.Instance.bestScores["lb_map1_normal"]);
    }

    [Fact]
    public void ALostMissionOpensTheDefeatMenu()
    {
        Start("Map12", Difficulty.RedWedding);
        Play.Drag(130, -220, 300, -160);
        Assert.True(Play.Until(() => Engine.Components<MenuDefeat>().Any(), 60));
    }

    [Fact]
    public void ADragMovesAnArmyAlongPathFindersRouteTakingTheEmptyPiecesOnIt()
    {
        Map map = Start("Map8");
        Play.Drag(110, -210, 450, -210);
        Army army = map.mapSegments[0].movingArmies.Single(a => a.faction.playerControlled);
        // The army's paths run through piece 3 before piece 2, so the route crosses the empty
        // territory on its way.
        Assert.Equal(new[] { Piece(map, 3), Piece(map, 2) }, army.paths.Select(p => p.endMapPiece));
        // No second input is given: piece 3 turns to the player as the army passes over it.
        Assert.True(Play.Until(() => Piece(map, 3).faction.playerControlled, 10));
    }

    [Fact]
    public void TheComputerAttacksAWeakerNeighbour()
    {
        Map map = Start("Map13");
        Assert.True(Play.Until(() => Piece(map, 2).faction.factionId == "Talbot", 20));
    }

    [Fact]
    public void ReinforcementsArriveAlongTheirPath()
    {
        Map map = Start("Map8");
        // A reinforcement is told apart by a current path with no start piece, since it comes from
        // no territory.
        Assert.True(Play.Until(() => map.mapSegments[0].movingArmies.Any(a => a.currentPath.startMapPiece == null), 25));
        Army reinforcement = map.mapSegments[0].movingArmies.Single(a => a.currentPath.startMapPiece == null);
        Assert.Equal(("Talbot", 5), (reinforcement.faction.factionId, reinforcement.counter.value));
        Assert.Equal(Piece(map, 2), reinforcement.currentPath.endMapPiece);
        // The count is checked as at least five, so the test holds whatever piece 2 held before
        // the arrival.
        Assert.True(Play.Until(() => Piece(map, 2).armies.Any(a => a.faction.factionId == "Talbot" && a.counter.value >= 5), 15));
    }

    [Fact]
    public void AnArchersArrowHitsAnArmyInItsRange()
    {
        Map map = Start("Map4");
        Play.Drag(80, -200, 220, -200);
        // The second drag waits until the first fight is won and the piece is back in its Normal
        // state, so its troops are the player's to send on.
        Assert.True(Play.Until(() => Piece(map, 1).faction.playerControlled && Piece(map, 1).state == MapPiece.State.Normal, 20));
        Play.Drag(220, -200, 460, -230);
        Assert.True(Play.Until(() => map.mapStats.archerKills > 0, 40));
    }

    [Fact]
    public void TheSpecialStrikeHitsTheEnemyArmiesOfTheTappedTerritory()
    {
        Map map = Start("Map13");
        Assert.True(Play.Until(() => map.topBar.timeElapsed >= 20.5f, 21));
        // 20.5 s of play shows as 00:20, so the timer drops the fraction rather than rounding it.
        Assert.True(Play.Shows("00:20"));
        Play.Wait(0.5f);
        // Kills are counted from after the wait, so a rise within five is taken as the strike's.
        int before = map.mapStats.enemiesKilled;
        // The first tap picks the special strike and the second names its target territory.
        Play.Tap(171, -6);
        Play.Tap(290, -220);
        Assert.True(Play.Until(() => map.mapStats.enemiesKilled > before, 5));
    }

    [Fact]
    public void ThePauseMenusRestartReloadsTheMap()
    {
        Map map = Start("Map2");
        Play.Tap(284, -20);
        Play.Wait(1);
        // The pause menu stops the game clock.
        Assert.Equal(0f, Time.timeScale);
        Play.Tap(40, 0);
        // The old map reads as null and a MapController is found again only once the level has
        // been loaded anew; the clock is then running again.
        Assert.True(Play.Until(() => map == null && Engine.Components<MapController>().Any(), 3));
        Assert.Equal(1f, Time.timeScale);
    }
}
