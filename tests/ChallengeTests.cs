/*
 * Plays battles under challenges and checks how each kind of challenge fails or succeeds. Start
 * sets both the mission and the challenge in MapParameters and loads the Map level, which here
 * begins without a play-button tap. AssertFailed waits for the defeat menu, then for the
 * challenge's failure message, and checks that the saved player data does not mark the challenge
 * completed. Some tests take challenges from DataManager by id; others build one with Init so the
 * test sets its values itself.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    /// <summary>Starts the battle under the challenge as the challenge screen's play button does.</summary>
    private static Map Start(Challenge challenge)
    {
        MapParameters.SharedInstance.mission = challenge.mission;
        MapParameters.SharedInstance.challenge = challenge;
        Play.Start("Map");
        Engine.Frame();
        Map map = Engine.Components<MapController>().Single().map;
        Assert.True(Play.Until(() => map.state == Map.State.Normal, 10));
        return map;
    }

    private static Challenge Get(string id)
    {
        return DataManager.SharedInstance.challenges.Single(c => c.challengeId == id);
    }

    private static void AssertFailed(Challenge challenge)
    {
        Assert.True(Play.Until(() => Engine.Components<MenuDefeat>().Any(), 60));
        Assert.True(Play.Until(() => Play.Shows(challenge.FailureMessage), 1));
        Assert.False(PlayerData.SharedInstance.CompletedChallenge(challenge.challengeId));
    }

    [Fact]
    public void TheScreenSelectsTheFirstChallengeNotCompletedAndPlayStartsTheOneTapped()
    {
        Play.Start("Challenges");
        // Marking the first challenge's data completed before the screen settles leaves ch2 as the
        // first one not completed, which the screen must select.
        PlayerData.SharedInstance.challengesData[0].completed = true;
        Play.Wait(5);
        Assert.True(Play.Shows(Get("ch2").Title));

        // x = 127 + 45 × 3 = 262, the icon whose tap must show ch3.
        Play.Tap(127 + 45 * 3, -73);
        Play.Wait(1);
        Assert.True(Play.Shows(Get("ch3").Title));
        Play.Tap(284, -263);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Map", 2));
        // Play loads the battle with the tapped challenge in MapParameters, not the preselected
        // one.
        Assert.Equal("ch3", MapParameters.SharedInstance.challenge.challengeId);
    }

    [Fact]
    public void LosingAFlagFailsTheFlagChallenge()
    {
        Start(Get("ch1"));
        // The player's own drag is what loses the flag here.
        Play.Drag(200, -150, 80, -230);
        AssertFailed(Get("ch1"));

        // Lost in a fight: the computer's stronger neighbour attacks a weakened flag.
        Map map = Start(Get("ch1"));
        MapPiece flag = map.mapSegments[0].mapPieces.Single(p => p.index == 1 && p.type == "Knight");
        // Cutting the flag's first army to one troop makes it weaker than its neighbour, whose
        // attack the test then waits for without any input.
        flag.armies[0].counter.value = 1;
        Assert.True(Play.Until(() => !flag.faction.playerControlled, 20));
        // Losing the flag in a fight puts the whole map into its Defeat state.
        Assert.Equal(Map.State.Defeat, map.state);
    }

    [Fact]
    public void TheFactionChallengeMakesItsFactionThePlayersSide()
    {
        Map map = Start(Get("ch2"));
        Play.Wait(0.5f);
        // Half a second in, the challenge's title is no longer on screen.
        Assert.False(Play.Shows(Get("ch2").Title));
        Assert.True(DataManager.SharedInstance.factions["Talbot"].playerControlled);
        Assert.False(DataManager.SharedInstance.factions["Grave"].playerControlled);
        Play.Drag(390, -220, 500, -130);
        // The drag alone sets a Talbot army moving, so the player commands Talbot troops.
        Assert.Contains(map.mapSegments[0].movingArmies, a => a.faction.factionId == "Talbot");
    }

    [Fact]
    public void LosingMoreTroopsThanTheLimitFailsTheTroopChallenge()
    {
        TroopChallenge challenge = new TroopChallenge();
        // Built by hand, so the troop limit is a known 5 on Map7 under the ch3 id.
        challenge.Init("ch3", DataManager.SharedInstance.GetMission("Map7"), Difficulty.Normal, 5);
        Map map = Start(challenge);
        // The lost-troops counter shows from the start of the battle.
        Assert.True(Play.Shows("LOST: 0"));
        Play.Drag(180, -220, 390, -220);
        AssertFailed(challenge);
        // The failure came from passing the limit: more than five troops were lost.
        Assert.True(map.mapStats.troopsLost > 5);
    }

    [Fact]
    public void WinningOrRunningOutOfTimeFailsTheDefeatChallenge()
    {
        DefeatChallenge challenge = new DefeatChallenge();
        challenge.Init("ch13", DataManager.SharedInstance.GetMission("Map1"), Difficulty.Normal, 0, 3);
        // No input is given, so the battle runs on until the challenge fails.
        Start(challenge);
        AssertFailed(challenge);

        // Init on the same object sets it up afresh. The drag that follows is the one that wins
        // Map1, and a win must fail this challenge too.
        challenge.Init("ch13", DataManager.SharedInstance.GetMission("Map1"), Difficulty.Normal, 1, 0);
        Start(challenge);
        Play.Drag(130, -200, 440, -200);
        AssertFailed(challenge);
    }

    [Fact]
    public void AnArchersHitFailsTheArcherChallenge()
    {
        Map map = Start(Get("ch24"));
        Play.Drag(80, -200, 220, -200);
        // The second drag waits until piece 1 is the player's and done fighting, as in the plain
        // archer battle.
        Assert.True(Play.Until(() => map.mapSegments[0].mapPieces[1].faction.playerControlled && map.mapSegments[0].mapPieces[1].state == MapPiece.State.Normal, 20));
        Play.Drag(220, -200, 460, -230);
        AssertFailed(Get("ch24"));
    }

    [Fact]
    public void ASucceededChallengeIsSavedAndTheLastOneReportsTheAchievement()
    {
        Challenge challenge = Get("ch22");
        string save = Play.Start("Main");
        // Every other challenge is marked completed, so ch22 is the last one left.
        foreach (ChallengeData data in PlayerData.SharedInstance.challengesData.Where(d => d.id != "ch22"))
        {
            data.completed = true;
        }
        PlayerData.SharedInstance.OnDifficultyChange(Difficulty.Normal);
        MapParameters.SharedInstance.mission = challenge.mission;
        MapParameters.SharedInstance.challenge = challenge;
        // Map is loaded with the save directory that Main returned, so the changes made above are
        // in the battle's save.
        Play.Start("Map", save);
        Engine.Frame();
        // No input is given: ch22 has to reach victory on its own within the limit.
        Assert.True(Play.Until(() => Engine.Components<MenuVictory>().Any(), 60));
        Assert.True(Play.Until(() => Play.Shows(challenge.SuccessMessage), 3));
        // Completing the last challenge reports the achievement at full progress, 100.
        Assert.Equal(100.0, PlayGamesPlatform.Instance.achievements["ach_finished_challenges"]);

        // Dropping the shared instance makes the next read load it from the save, which proves the
        // success was written.
        PlayerData.SharedInstance = null;
        Assert.True(PlayerData.SharedInstance.CompletedChallenge("ch22"));
        // On the victory menu, (364, -200) returns to the Challenges screen.
        Play.Tap(364, -200);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Challenges", 2));
    }
}
