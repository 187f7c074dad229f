// The host: plays the engine's part. It starts a level, runs frames, turns the commands on
// standard input into touches and lists what a person would see.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

Engine.LevelLoaded += level => Console.WriteLine("scene: " + level);
Application.LoadLevel(args.Length > 0 ? args[0] : "Intro");
Engine.Frame();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float[] numbers = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
    if (words.Length == 0)
    {
        continue;
    }
    switch (words[0])
    {
    case "wait":
        Engine.RunFrames((int)Math.Round(numbers[0] / Engine.FrameTime));
        break;
    case "tap":
        Touch(numbers[0], numbers[1], TouchPhase.Began);
        Touch(numbers[0], numbers[1], TouchPhase.Ended);
        break;
    case "drag":
        Touch(numbers[0], numbers[1], TouchPhase.Began);
        // The last step is the lift, made while the finger still moves, as a fling is.
        for (int i = 1; i < 10; i++)
        {
            Touch(numbers[0] + (numbers[2] - numbers[0]) * i / 10, numbers[1] + (numbers[3] - numbers[1]) * i / 10, TouchPhase.Moved);
        }
        Touch(numbers[2], numbers[3], TouchPhase.Ended);
        break;
    case "screen":
        Console.WriteLine("level " + Application.loadedLevelName + ", camera at " + Camera.main.transform.position.xy());
        foreach (UITextInstance text in UITextInstance.all.Where(t => t.visible))
        {
            Console.WriteLine("  text \"" + text.text.Replace("\n", "\\n") + "\" at " + text.position.xy());
        }
        foreach (GameObject o in Engine.VisibleSprites())
        {
            Console.WriteLine("  sprite " + o.name + " at " + o.transform.position.xy());
        }
        break;
    case "quit":
        return;
    default:
        Console.WriteLine("unknown command: " + words[0]);
        break;
    }
}

// A touch at a point of the 568 x 320 design screen, turned into pixels of the current screen
// as Globals.ConvertInputToScreen reads them back, for one frame that takes its real 1/60 s, as
// the world map measures a fling against the clock.
static void Touch(float x, float y, TouchPhase phase)
{
    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameTime));
    float difference = Globals.WIDTH - Globals.HEIGHT * UnityEngine.Screen.width / UnityEngine.Screen.height;
    float designX = (x - difference / 2) / (1 - difference / Globals.WIDTH);
    Engine.SetTouches(new Touch(new Vector2(designX * UnityEngine.Screen.width / Globals.WIDTH, UnityEngine.Screen.height + y * UnityEngine.Screen.height / Globals.HEIGHT), phase));
    Engine.Frame();
}
