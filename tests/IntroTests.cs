using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void TheIntroOpensTheMainMenuWhosePlayButtonTakesANewPlayerToTheFirstCutscene()
    {
        Play.Start("Intro");
        Assert.True(Play.Until(() => Application.loadedLevelName == "Main", 15));
        Play.Wait(5);

        Play.Tap(284, -216);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Cutscene1", 3));
    }
}
