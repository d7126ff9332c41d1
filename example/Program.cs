// The start: builds three levels from the game's real classes on the stand-in host and plays them as a user would.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Gives each GUI field a 64 by 64 texture that carries nothing but a name, so fields that need
    /// art can be set without loading any files.
    /// </summary>
    static Texture2D Art(string name) { return new Texture2D(64, 64) { name = name }; }
    static Material Mat(string name) { return new Material { name = name }; }

    /// <summary>
    /// Creates a named object at a world position with the same scale on all three axes, then adds
    /// each component type in the order given.
    /// </summary>
    static GameObject Make(string name, Vector3 position, float scale, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = Vector3.one * scale;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Tags the camera MainCamera, the tag that Unity's Camera.main looks up.
    /// </summary>
    static GameObject MainCamera(Vector3 position, params Type[] components)
    {
        var cam = Make("Main Camera", position, 1, components);
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(0, -90, 0); // looks down -x: screen right is +z, up is +y
        return cam;
    }

    static void Title()
    {
        // The title level is only this camera with TitleScreen and its logo; Main clicks it to
        // move on.
        MainCamera(new Vector3(50, 0, 0), typeof(Camera), typeof(TitleScreen)).GetComponent<TitleScreen>().Asset = Art("Logo");
    }

    static void Menu()
    {
        // Sun button, planet and foliage become prefabs, so they stay out of the frame loop and
        // Find, and only the copies Instantiate makes are live.
        var sun = Host.MakePrefab(Make("SunButton", Vector3.zero, 10, typeof(MeshRenderer)));
        var planet = Host.MakePrefab(Make("ClickPlanet", Vector3.zero, 5, typeof(MeshRenderer), typeof(LevelNameHolder)));
        var foliage = Host.MakePrefab(Make("Foliage", Vector3.zero, 1, typeof(MeshRenderer)));
        var cam = MainCamera(new Vector3(0, 0, -10), typeof(Camera), typeof(MenuGUI));
        cam.transform.rotation = Quaternion.identity; // the ring lies in the x/y plane, so the menu's camera looks along +z
        var menu = cam.GetComponent<MenuGUI>();
        menu.SunButton = sun;
        menu.ClickPlanet = planet;
        // Levels and LevelNames are given in the same order, one display name for each level.
        menu.Levels = new List<string> { "Level1", "Title" };
        menu.LevelNames = new List<string> { "First Light", "Title Screen" };
        menu.PlanetMaterials = new List<Material> { Mat("Planet") };
        menu.PlanetFoliage = new List<GameObject> { foliage };
        menu.BKG = Make("Background", Vector3.zero, 100);
        menu.LeftButton = Art("Left");
        menu.RightButton = Art("Right");
        Make("Help", Vector3.zero, 1, typeof(HelpMenu)).GetComponent<HelpMenu>().Credits = Art("Credits");
        Make("TimeOut", Vector3.zero, 1, typeof(TimeOutMenu)).GetComponent<TimeOutMenu>().Slideshow = new List<Texture2D> { Art("Slide") };
    }

    static void Level()
    {
        // The orb is tagged and its Rigidbody set up before it becomes a prefab, so the copies
        // made from it carry the tag and the setting.
        var energy = Make("Energy", Vector3.zero, 1, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Energy));
        energy.tag = "Energy";
        energy.rigidbody.useGravity = false;
        Host.MakePrefab(energy);

        // Engine gravity is switched off on the player, orbs and robot; what moves them is left to
        // the game's scripts, such as Planet2D, whose Gravity is set below.
        var player = Make("Player", new Vector3(0, 30, 0), 2, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Animator), typeof(AudioSource), typeof(SpacePlayer2D), typeof(EnergyCollector));
        player.tag = "Player";
        player.rigidbody.useGravity = false;
        player.rigidbody.mass = 10;
        player.rigidbody.drag = 3;
        player.GetComponent<SpacePlayer2D>().JumpSpeed = 300;
        // The body, Root and ArmAnchor chain is nested under the player in that order, with the
        // arm anchor half a unit above the player's centre.
        var body = Make("PlayerBot_Bodyv3", player.transform.position, 1);
        body.transform.parent = player.transform;
        var root = Make("Root", player.transform.position, 1);
        root.transform.parent = body.transform;
        var arm = Make("ArmAnchor", player.transform.position + new Vector3(0, 0.5f, 0), 1, typeof(PlayerArmControl));
        arm.transform.parent = root.transform;
        var collector = player.GetComponent<EnergyCollector>();
        collector.EnergyObj = energy;
        collector.CollectedEnergy = 3;
        collector.BoostForce = 500;
        collector.EmptyBar = Art("EmptyBar");
        collector.BarFiller = Art("BarFiller");
        collector.bing = new AudioClip { name = "bing" };

        // The camera sits 50 units out on +x at the player's height of 30; an orthographicSize of
        // 60 makes the view 120 units tall.
        var cam = MainCamera(new Vector3(50, 30, 0), typeof(Camera), typeof(AudioSource), typeof(SpaceCamera2D));
        cam.camera.orthographicSize = 60;
        cam.GetComponent<SpaceCamera2D>().FollowObject = player;

        var input = Make("Controls", Vector3.zero, 1, typeof(TabletInput)).GetComponent<TabletInput>();
        input.JumpButton = Art("Jump");
        input.SwitchButton = Art("Switch");

        // The planet is 40 units across at the origin, tagged Planet and put on layer 15; the
        // player starts 30 units above its centre.
        var planet = Make("Planet", Vector3.zero, 40, typeof(SphereCollider), typeof(MeshRenderer), typeof(Planet2D), typeof(EnergyGenerator));
        planet.tag = "Planet";
        planet.layer = 15;
        planet.renderer.material = Mat("Planet");
        planet.GetComponent<Planet2D>().Gravity = 100;
        var generator = planet.GetComponent<EnergyGenerator>();
        generator.Alive = true;
        generator.EnergyOrb = energy;
        generator.TimeToGenerate = 2;
        generator.PlanetEnergy = 20;

        var star = Make("Star", new Vector3(0, 0, 200), 1, typeof(SphereCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Star));
        star.renderer.material = Mat("Star");
        // ParentSun is pointed at the Star object, not at the Sun.
        var piece = Make("StarPiece", new Vector3(0, 0, -60), 4, typeof(SphereCollider), typeof(AudioSource), typeof(StarPiece));
        piece.GetComponent<StarPiece>().ParentSun = star;
        Make("Mesh", piece.transform.position, 1, typeof(MeshRenderer)).transform.parent = piece.transform;

        var sun = Make("Sun", new Vector3(0, 0, 600), 50, typeof(SphereCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Sun2D));
        sun.renderer.material = Mat("Sun");

        var robot = Make("Robot", new Vector3(0, 0, -120), 2, typeof(Rigidbody), typeof(SphereCollider), typeof(OnPlanetIndicator), typeof(StateMachine), typeof(StateMachineCreator));
        robot.rigidbody.useGravity = false;
        robot.GetComponent<StateMachineCreator>().Filename = "Units/Player.xml"; // the shipped unit file
        var machine = robot.GetComponent<StateMachine>();
        machine.GUIState = Make("Status", robot.transform.position, 1, typeof(MeshRenderer));
        // One material per StateType, in enum order and named after the state; Report reads the
        // robot's current state from the name of GUIState's material.
        foreach (StateType state in Enum.GetValues(typeof(StateType))) machine.GUIMats.Add(Mat(state.ToString()));

        var pause = Make("Pause", Vector3.zero, 1, typeof(PauseMenu)).GetComponent<PauseMenu>();
        pause.PauseButton = Art("Pause");
    }

    /// <summary>
    /// Before a level with a player exists, this prints only the level name and GUI labels.
    /// Otherwise it looks up Sun and Robot by name, which only Level1 builds.
    /// </summary>
    static void Report(string what)
    {
        var player = SpaceObject.Player;
        var gui = new List<string>();
        foreach (var r in Host.Gui) if (r.Text != null) gui.Add(r.Text);
        if (player == null) { Console.WriteLine("frame {0} {1}: level {2}, GUI labels [{3}]", Host.Frame, what, Application.loadedLevelName, string.Join(", ", gui)); return; }
        var sun = GameObject.Find("Sun").GetComponent<Sun2D>();
        var robot = GameObject.Find("Robot").GetComponent<StateMachine>().GUIState.renderer.sharedMaterial.name;
        Console.WriteLine("frame {0} {1}: player at {2}, on surface {3}, CollectedEnergy {4}, energy orbs {5}, sun CurrentEnergy {6}, robot state {7}, GUI labels [{8}]",
            Host.Frame, what, player.transform.position, SpaceObject.PlayerScript.OnPlanetSurface(),
            player.GetComponent<EnergyCollector>().CollectedEnergy, SpaceObject.Energies.Count, sun.CurrentEnergy, robot, string.Join(", ", gui));
    }

    /// <summary>
    /// Steps the given number of frames. It prints each level change as it happens and reports
    /// whenever Host.Frame reaches a multiple of 50, for example frames 50, 100 and 150 while
    /// falling to the planet.
    /// </summary>
    static void Play(int frames, string what)
    {
        string level = Application.loadedLevelName;
        for (int i = 0; i < frames; i++)
        {
            Host.Step();
            if (Application.loadedLevelName != level) { Console.WriteLine("frame {0}: loaded level {1}", Host.Frame, Application.loadedLevelName); level = Application.loadedLevelName; }
            if (Host.Frame % 50 == 0) Report(what);
        }
    }

    static void Main()
    {
        // AddLevel order is the build order, so LoadFirstLevel starts on Title, and MainMenu has
        // index 1.
        Host.AddLevel("Title", Title);
        Host.AddLevel("MainMenu", Menu);
        Host.AddLevel("Level1", Level);
        Host.LoadFirstLevel();
        Console.WriteLine("loaded level {0}", Application.loadedLevelName);
        Play(5, "title");

        // 640, 360 is the centre of a 1280 by 720 screen. The button is released one frame later,
        // so the click is down for a single frame.
        Host.SetMouse(new Vector3(640, 360, 0), true);   // click the title
        Play(1, "click");
        Host.SetMouse(new Vector3(640, 360, 0), false);
        Play(10, "menu");
        Report("menu");
        foreach (var r in Host.Gui) if (r.Text != null) Console.WriteLine("  menu label {0} in {1}", r.Text, r.Rect);

        // Each key is held for exactly one Play(1) frame, so the game sees a single press.
        Host.SetKey(KeyCode.Space, true);                  // Space on the menu starts the selected level
        Play(1, "space");
        Host.SetKey(KeyCode.Space, false);
        Play(149, "falling to the planet");

        Host.SetTouches(Host.Touch(0, 375, 125, TouchPhase.Began));   // tap the on-screen Jump button
        Play(1, "jump");
        // SetTouches() with no touches clears the list; otherwise the last touch would be seen
        // again every frame.
        Host.SetTouches();
        Play(99, "jumped");

        // Finger 1 runs Began, Moved and Ended on three frames in a row, moving from (800, 400) to
        // (900, 300).
        Host.SetTouches(Host.Touch(1, 800, 400, TouchPhase.Began));   // drag away from the player and let go: a boost
        Play(1, "aim");
        Host.SetTouches(Host.Touch(1, 900, 300, TouchPhase.Moved));
        Play(1, "aim");
        Host.SetTouches(Host.Touch(1, 900, 300, TouchPhase.Ended));
        Play(1, "boost");
        Host.SetTouches();
        Play(47, "boosted");

        Host.SetKey(KeyCode.T, true);                    // T hands the state-machine robot over to its AI
        Play(1, "T");
        Host.SetKey(KeyCode.T, false);
        // The run ends at frame 416: 5, 1, 10, 1, 149, 1, 99, 3, 47, 1 and 99 frames.
        Play(99, "robot on AI");
        Report("end");
        // Exceptions from the game's scripts do not stop the run; they are only counted here.
        if (Host.Errors.Count > 0) Console.WriteLine("{0} script errors", Host.Errors.Count);
    }
}
