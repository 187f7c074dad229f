// Stand-in for the game's editor art: the scenes, the prefab references and the animation clips.
// Scenes hold their controller, SceneTransition and MusicManager; the rest of their layout is
// blank, but for what the code relies on: the buttons that slide in from under the screen's
// corners, the world map's scroll, whose buttons start hidden as the pause and reset menus' do,
// and the world map's clouds and ship. Prefabs get the children and clip lists that the code reads;
// clips play for a fixed time and then send their animation events.
using System.Linq;
using UnityEngine;

public static class Assets
{
    /// <summary>How long a clip plays before its events are sent.</summary>
    public const float ClipLength = 0.5f;

    public static void BuildScene(string level)
    {
        new GameObject(level + "Controller").AddComponent(typeof(Assets).Assembly.GetType(level + "Controller"));
        new GameObject("SceneTransition").AddComponent<SceneTransition>();
        new GameObject("MusicManager").AddComponent<MusicManager>();
        if (level == "Main" || level == "Settings" || level == "Credits" || level == "Challenges" || level == "WorldMap")
        {
            // Under the bottom right corner, from where BottomRightButton slides it in.
            GameObject.Find(level == "Main" ? "SettingsButton" : "BackButton").transform.position = new Vector3(536f, -358f, 0f);
        }
        if (level == "Map")
        {
            HideMenu("MenuPause", "RestartButton", "QuitButton", "CloseButton");
        }
        if (level == "WorldMap")
        {
            // Laid out in screen space like the buttons, over the part of the screen that the
            // controller leaves to the scroll's buttons.
            GameObject.Find("Scroll").transform.position = new Vector3(434f, -130f, 0f);
            HideMenu("Scroll", "LeaderboardsButton", "PlayButton", "CloseButton");
            // Under the bottom left corner, from where WorldMapDifficultyButton slides it in.
            GameObject.Find("DifficultyButton").transform.position = new Vector3(32f, -358f, 0f);
            // What the editor placed on the map and nothing creates in code: a cloud and a ship.
            WorldMapClouds clouds = new GameObject("WorldMapClouds").AddComponent<WorldMapClouds>();
            clouds.typeIndex = 1;
            clouds.position = new Vector2(700f, -300f);
            clouds.movementX = 120;
            WorldMapShip ship = new GameObject("WorldMapShip").AddComponent<WorldMapShip>();
            ship.typeIndex = 1;
            ship.path = new[] { new Vector2(1400f, -1000f), new Vector2(1600f, -1080f), new Vector2(1900f, -1050f) };
        }
        if (level == "Settings")
        {
            HideMenu("MenuReset", "YesButton", "NoButton", "CloseButton");
        }
    }

    /// <summary>A menu that starts hidden: its buttons are transparent, so they take no touches.</summary>
    private static void HideMenu(string menu, params string[] buttons)
    {
        foreach (string button in buttons)
        {
            GameObject.Find(menu).transform.FindChild(button).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        }
    }

    /// <summary>Fills the prefab references of a component that the art sets.</summary>
    public static void OnComponentAdded(Component component)
    {
        if (component is Army)
        {
            Army army = (Army)component;
            GameObject knight = new GameObject("Knight");
            knight.transform.parent = army.transform;
            army.knight = knight.AddComponent<Knight>();
            army.knightMovingAudioClips = Clips(3);
            army.victoryPlayerAudioClips = Clips(3);
            army.victoryEnemyAudioClips = Clips(3);
        }
        else if (component is Map)
        {
            ((Map)component).mapVictoryAudioClips = Clips(2);
        }
        else if (component is AnimationKnight)
        {
            ((AnimationKnight)component).dialogueClips = Clips(9);
        }
    }

    /// <summary>The events of the clip that a parameter's new value plays, or null when it plays none.</summary>
    public static string[] ClipMessages(Animator animator, string parameter, int value)
    {
        if (parameter == "State" && Holds<Knight>(animator) && value == (int)Knight.AnimationState.Attacking)
        {
            return new[] { "OnBeforeAttackEvent", "OnAfterAttackEvent" };
        }
        if (parameter == "State" && Holds<Knight>(animator) && value == (int)Knight.AnimationState.Dying)
        {
            return new[] { "OnDeathEvent" };
        }
        if (parameter == "State" && Holds<Archer>(animator) && value == (int)Archer.ArcherAnimationState.Defeated)
        {
            return new[] { "OnDefeat" };
        }
        return null;
    }

    private static bool Holds<T>(Component component)
    {
        return component.gameObject.components.OfType<T>().Any();
    }

    private static AudioClip[] Clips(int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = new AudioClip();
        }
        return clips;
    }
}
