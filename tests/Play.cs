using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Drives the game as the host does: a fresh save, level loads, frames and touches.</summary>
public static class Play
{
    /// <summary>Starts the level with a fresh save folder (or the one given) and a signed-in player.</summary>
    public static string Start(string level, string saveDir = null)
    {
        saveDir = UseSave(saveDir);
        GooglePlayGames.PlayGamesPlatform.Activate();
        Time.timeScale = 1f;
        UnityEngine.Screen.SetResolution(568, 320, true);
        Application.LoadLevel(level);
        Engine.Frame();
        return saveDir;
    }

    /// <summary>Points the game at a save folder, a fresh one unless given, with nothing read from it yet.</summary>
    public static string UseSave(string saveDir = null)
    {
        saveDir = saveDir ?? Directory.CreateTempSubdirectory("save").FullName;
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        PlayerData.SharedInstance = null;
        return saveDir;
    }

    public static void Wait(float seconds)
    {
        Engine.RunFrames((int)Math.Round(seconds / Engine.FrameTime));
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !condition(); i++)
        {
            Engine.Frame();
        }
        return condition();
    }

    /// <summary>Whether a visible text says exactly this.</summary>
    public static bool Shows(string text)
    {
        return UITextInstance.all.Any(t => t.visible && t.text == text);
    }

    public static void Tap(float x, float y)
    {
        Touch(x, y, TouchPhase.Began);
        Touch(x, y, TouchPhase.Ended);
    }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Touch(x1, y1, TouchPhase.Began);
        for (int i = 1; i < 10; i++)
        {
            Touch(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10, TouchPhase.Moved);
        }
        Touch(x2, y2, TouchPhase.Ended);
    }

    /// <summary>A touch at a design-screen point (the screen is 568 x 320 pixels here) for one frame.</summary>
    private static void Touch(float x, float y, TouchPhase phase)
    {
        Engine.SetTouches(new Touch(new Vector2(x, 320 + y), phase));
        Engine.Frame();
    }
}
