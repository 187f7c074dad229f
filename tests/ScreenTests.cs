/*
 * Drives the screens outside the battle: the menus, settings, credits, world map and cutscenes. It
 * loads levels, taps screen points and waits out frames, then checks where each screen leads and
 * what it saves. Played writes mission results into the shared save before a screen reads them,
 * and Find and NodeStars look objects up in the scene. TapWorld and Choose turn world positions
 * and difficulty icons into taps, and TapUntil taps through cutscene lines. Tests that change
 * shared mission data put it back in a finally block.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The screens around the battle, played through level loads, taps and frames.</summary>
public class ScreenTests
{
    private static Vector3 Find(string name) { return Engine.SceneObjects.First(o => o.name == name).transform.position; }

    /// <summary>
    /// Only StarMini clones with no parent are counted.
    /// </summary>
    private static int NodeStars() { return Engine.SceneObjects.Count(o => o.name == "StarMini(Clone)" && o.transform.parent == null); }

    /// <summary>Gives the first missions a Normal result of two stars and saves.</summary>
    private static void Played(int missions)
    {
        for (int i = 0; i < missions; i++)
        {
            MissionData missionData = new MissionData();
            missionData.Init();
            // 83.25 s is what the scroll later shows as Best Time: 01:23.250.
            missionData.difficultiesData[0] = new DifficultyData { stars = 2, bestTime = 83.25f };
            PlayerData.SharedInstance.missionsData[i] = missionData;
        }
        // Setting the difficulty is the call that writes the save here.
        PlayerData.SharedInstance.OnDifficultyChange(Difficulty.Normal);
    }

    /// <summary>Taps a world point where the world map's camera shows it.</summary>
    private static void TapWorld(Vector3 point)
    {
        Vector3 camera = Camera.main.transform.position;
        // The camera's point lands at tap (284, -160). A world point at (150, 20) with the camera
        // at (100, 50) is tapped at (334, -190).
        Play.Tap(point.x - camera.x + 284, point.y - camera.y - 160);
    }

    private static void TapUntil(Func<bool> done)
    {
        // Taps up to 60 times, 0.3 s apart, and stops as soon as done holds. It never fails by
        // itself, so callers assert afterwards.
        for (int i = 0; i < 60 && !done(); i++)
        {
            Play.Tap(284, -160);
            Play.Wait(0.3f);
        }
    }

    [Fact]
    public void PlayFromTheMainMenuGoesToTheCutsceneOrTheWorldMapAsTheSaveSays()
    {
        Play.Start("Main");
        Play.Wait(1);
        Play.Tap(284, -216);
        // A fresh save has no mission played, so play opens the first cutscene.
        Assert.True(Play.Until(() => Application.loadedLevelName == "Cutscene1", 3));

        Play.Start("Main");
        Played(1);
        Play.Wait(1);
        Play.Tap(284, -216);
        // With one result saved, play goes to the world map instead.
        Assert.True(Play.Until(() => Application.loadedLevelName == "WorldMap", 3));

        Play.Start("Main");
        Played(DataManager.SharedInstance.missions.Count);
        Play.Wait(1);
        // With every mission played, the lower button at (284, -280) leads to the challenges.
        Play.Tap(284, -280);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Challenges", 3));
    }

    [Fact]
    public void SettingsTogglesAreSavedAndResetAsksBeforeWipingTheSave()
    {
        Play.Start("Settings");
        Play.Wait(2);
        Play.Tap(140, -62);
        Play.Tap(205, -62);
        PlayerData.SharedInstance = null;
        // Both toggles read back from the reloaded save as 0.
        Assert.Equal((0f, 0f), (PlayerData.SharedInstance.effectsVolume, PlayerData.SharedInstance.musicVolume));
        Assert.False(MusicManager.SharedInstance.audioSource.isPlaying);
        Play.Tap(205, -62);
        // Tapping the music toggle again starts the music at once.
        Assert.True(MusicManager.SharedInstance.audioSource.isPlaying);

        Play.Tap(40, 0);
        Play.Tap(284, -134);
        Play.Wait(1);
        // (80, 0) turns the reset down, so the reloaded save still has effects at 0.
        Play.Tap(80, 0);
        Play.Wait(1);
        PlayerData.SharedInstance = null;
        Assert.Equal(0f, PlayerData.SharedInstance.effectsVolume);

        Play.Tap(284, -134);
        Play.Wait(1);
        // (40, 0) accepts the reset, and the effects volume is back to its default of 1.
        Play.Tap(40, 0);
        Play.Wait(1);
        Assert.Equal(1f, PlayerData.SharedInstance.effectsVolume);
    }

    [Fact]
    public void TheCreditsRollUpAndReturnToTheSettings()
    {
        Play.Start("Credits");
        Play.Wait(1);
        // The last visible text holding Testers is followed, and its position is read again after
        // ten seconds.
        UITextInstance credits = UITextInstance.all.Last(t => t.visible && t.text.Contains("Testers"));
        float start = credits.position.y;
        Play.Wait(10);
        // Ten seconds must move it more than 200 units up, and the roll ends by returning to
        // Settings.
        Assert.True(credits.position.y > start + 200);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Settings", 40));
    }

    [Fact]
    public void TappingAMissionOpensItsScrollWithItsTimesAndPlayLoadsTheBattleWithIt()
    {
        Play.Start("WorldMap");
        WorldMapParameters.SharedInstance.zoomIn = false;
        Played(2);
        Play.Wait(4);
        Vector3 map1 = Engine.Components<WorldMapNodeMission>().First(n => n.mission.mapId == "Map1").transform.position;
        Material effect = GameObject.Find("ScrollEffect").GetComponent<MeshRenderer>().material;

        TapWorld(map1);
        Play.Wait(0.5f);
        // Map1's scroll shows its title, its three star times and the saved best of 83.25 s, with
        // the effect behind it at alpha 0.4.
        Assert.True(new[] { "Boiler Border", "00:12", "00:24", "00:36", "Best Time: 01:23.250" }.All(Play.Shows));
        Assert.Equal(0.4f, effect.color.a, 3);
        // (554, -130) closes the scroll, and the effect fades back to 0.
        Play.Tap(554, -130);
        Play.Wait(0.5f);
        Assert.False(Play.Shows("Boiler Border"));
        Assert.Equal(0f, effect.color.a, 3);

        TapWorld(map1);
        Play.Wait(0.5f);
        // This time (514, -130) and then (100, -300) start the mission, which MapParameters must
        // then hold.
        Play.Tap(514, -130);
        Play.Wait(0.3f);
        Play.Tap(100, -300);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Map", 3));
        Assert.Equal("Map1", MapParameters.SharedInstance.mission.mapId);
    }

    [Fact]
    public void ADifficultyChoiceIsSavedAndTheNodesStarsAndTheScrollFollowIt()
    {
        Play.Start("WorldMap");
        WorldMapParameters.SharedInstance.zoomIn = true;
        Played(2);
        Play.Wait(1.5f);
        // With the two Normal results saved, two node stars are shown.
        Assert.Equal(2, NodeStars());

        // During the flyover.
        Choose("DifficultyHard");
        PlayerData.SharedInstance = null;
        // The choice is saved, and with no Hard results no node stars show.
        Assert.Equal((Difficulty.Hard, 0), (PlayerData.SharedInstance.GetDifficulty(), NodeStars()));
        Choose("DifficultyNormal");
        Assert.Equal(2, NodeStars());

        // With the picker open and a mission's scroll shown.
        Play.Wait(5);
        // The picker is opened before the scroll, so the difficulty change must reach a scroll
        // already shown.
        Play.Tap(Find("DifficultyButton").x, Find("DifficultyButton").y);
        Play.Wait(0.5f);
        TapWorld(Engine.Components<WorldMapNodeMission>().First(n => n.mission.mapId == "Map1").transform.position);
        Play.Wait(0.5f);
        Assert.True(Play.Shows("00:12") && Play.Shows("Best Time: 01:23.250"));
        Play.Tap(Find("DifficultyHard").x, Find("DifficultyHard").y);
        Play.Wait(0.5f);
        // Under Hard, 00:20 replaces 00:12 and the Normal best time is gone.
        Assert.True(Play.Shows("00:20") && !Play.Shows("Best Time: 01:23.250"));
        Assert.Equal(0, NodeStars());
    }

    private static void Choose(string icon)
    {
        // Positions are read from the scene each time, with half-second waits for the picker to
        // open and close.
        Play.Tap(Find("DifficultyButton").x, Find("DifficultyButton").y);
        Play.Wait(0.5f);
        Play.Tap(Find(icon).x, Find(icon).y);
        Play.Wait(0.5f);
    }

    [Fact]
    public void EachCutsceneEndsOnTheLevelItsCodeNames()
    {
        foreach (string cutscene in new[] { "Cutscene1", "Cutscene3", "Cutscene4" })
        {
            Play.Start(cutscene);
            TapUntil(() => Application.loadedLevelName != cutscene);
            // Cutscene4 ends on the main menu; the others end on the world map.
            Assert.Equal(cutscene == "Cutscene4" ? "Main" : "WorldMap", Application.loadedLevelName);
        }

        Play.Start("Cutscene2");
        TapUntil(() => Play.Shows("Swipe to spin\nthe wheel."));
        // Cutscene2 waits for a downward swipe on the wheel before it goes on.
        Play.Drag(300, -60, 300, -250);
        Cutscene2SpinningWheel wheel = Engine.Components<Cutscene2SpinningWheel>().Single();
        // The wheel must come to rest and show the description it landed on.
        Assert.True(Play.Until(() => wheel.speed == 0 && Play.Shows(wheel.GetSelectedDescription()), 10));
        TapUntil(() => Application.loadedLevelName == "WorldMap");
        Assert.Equal("WorldMap", Application.loadedLevelName);
    }

    [Fact]
    public void SkippingThroughTheCutscenesLeavesTheirActorsAsTheirStepsSay()
    {
        Play.Start("Cutscene2");
        AnimationKnight chlamydei = GameObject.Find("ChlamydeiLambasterKnight").GetComponent<AnimationKnight>();
        // Five taps run the steps up to the one that cuts the knight's walk short.
        for (int i = 0; i < 5; i++)
        {
            Play.Tap(284, -160);
        }
        Play.Wait(0.1f);
        // Tapping ahead must leave the knight standing, not walking.
        Assert.Equal(Knight.AnimationState.Standing, chlamydei.GetAnimationState());

        TapUntil(() => Play.Shows("Swipe to spin\nthe wheel."));
        Play.Drag(300, -60, 300, -250);
        Cutscene2SpinningWheel wheel = Engine.Components<Cutscene2SpinningWheel>().Single();
        Assert.True(Play.Until(() => wheel.speed == 0, 10));
        Play.Tap(284, -160);
        Play.Wait(1);
        // After the wheel stops, one tap takes the wheel and its overlay out of view.
        Assert.DoesNotContain(Engine.VisibleSprites(), o => o.name == "SpinningWheel" || o.name == "Overlay");

        Play.Start("Cutscene4");
        AnimationKnight stiffis = GameObject.Find("StiffisBatarangheonKnight").GetComponent<AnimationKnight>();
        TapUntil(() => Play.Shows("GRRRRRRR..."));
        Assert.True(Play.Until(() => Play.Shows("Let's go home.\nYour mother is waiting."), 15));
        // Tapping through Cutscene4 still leaves this knight dead by the last line.
        Assert.Equal(Knight.AnimationState.Dead, stiffis.GetAnimationState());
    }

    [Fact]
    public void ANewMissionByTheMapsEdgeIsScrolledToAndShown()
    {
        MapNodeMission tutorial = DataManager.SharedInstance.missions[0];
        Vector2 position = tutorial.position;
        // The tutorial node is moved near the map's edge. The shared mission data is put back in
        // finally, so later tests are not affected.
        tutorial.position = new Vector2(150f, -220f);
        try
        {
            Play.Start("WorldMap");
            WorldMapParameters.SharedInstance.zoomIn = false;
            Engine.Frame();
            WorldMapNode node = Engine.Components<WorldMapNodeMission>().Single(n => n.mission == tutorial);
            // The node becomes visible, alpha above 0, once the map has scrolled to it.
            Assert.True(Play.Until(() => node.GetComponent<SpriteRenderer>().color.a > 0f, 5));
        }
        finally { tutorial.position = position; }
    }

    [Fact]
    public void TheShipDocksAtItsWaypointsThroughLongFrames()
    {
        Play.Start("WorldMap");
        Engine.Frame();
        // Single fails unless exactly one ship is on the map.
        WorldMapShip ship = Engine.Components<WorldMapShip>().Single();
        Transform sprite = ship.transform.FindChild("WorldMapShip1(Clone)");
        // The ship waits two seconds of the clock at its first port.
        System.Threading.Thread.Sleep(2100);
        // Frames of 0.2 s, over which the ship sails 2 units.
        Time.timeScale = 12f;
        // Unity's Vector3 == allows only a tiny tolerance, so the ship must end on the waypoint
        // itself even though one 2-unit step could overshoot it.
        Assert.True(Play.Until(() => sprite.position == (Vector3)ship.path[1], 60));
    }
}
