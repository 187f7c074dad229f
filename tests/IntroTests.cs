/*
 * Runs the game from its intro level. It must reach the main menu and write a save file, and a new
 * player's play tap must open the first cutscene.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void TheIntroOpensTheMainMenuWhosePlayButtonTakesANewPlayerToTheFirstCutscene()
    {
        string save = Play.Start("Intro");
        Assert.True(Play.Until(() => Application.loadedLevelName == "Main", 15));
        Assert.True(File.Exists(save + "/PlayerData.gd"));
        Play.Wait(5);

        Play.Tap(284, -216);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Cutscene1", 3));
    }
}
