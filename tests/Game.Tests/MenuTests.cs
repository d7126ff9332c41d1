/*
 * Drives the main menu's ring of level planets, the help, pause and idle-time-out menus through
 * keys, clicks, taps and stick axes, and checks the selection, the placement, the drawn GUI and
 * which level loads. Menu builds the camera with MenuGUI, its prefabs and n levels. Button,
 * Selected and AtTop read the ring back from the ClickPlanet clones. PlayerPrefs entries
 * (LastLevel, NumLevels, PlayVideo) carry the saved selection between levels, and the tests both
 * seed and check them. GUI positions assume a 1280×720 screen, whose centre (640, 360) holds the
 * Start! label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Materials and foliage prefabs alternate by index: even levels get Rock and Trees, odd ones
    /// Ice and Reeds. Levels holds the scene names ("L0"...) that get loaded, and LevelNames holds
    /// the labels drawn.
    /// </summary>
    static void Menu(int levels)
    {
        var cam = Make("Main Camera", new Vector3(0, 0, -10), typeof(Camera), typeof(MenuGUI));
        cam.tag = "MainCamera";
        var m = cam.GetComponent<MenuGUI>();
        m.SunButton = Host.MakePrefab(Make("SunButton", Vector3.zero, typeof(MeshRenderer)));
        m.ClickPlanet = Host.MakePrefab(Make("ClickPlanet", Vector3.zero, typeof(MeshRenderer), typeof(LevelNameHolder)));
        m.PlanetMaterials = new List<Material> { new Material { name = "Rock" }, new Material { name = "Ice" } };
        m.PlanetFoliage = new List<GameObject> { Host.MakePrefab(new GameObject("Trees")), Host.MakePrefab(new GameObject("Reeds")) };
        for (int k = 0; k < levels; k++)
        {
            m.Levels.Add("L" + k);
            m.LevelNames.Add("World " + k);
        }
        m.BKG = new GameObject("BKG");
    }

    /// <summary>
    /// All level buttons share one parent, and the child at index k is level k's button.
    /// </summary>
    static GameObject Button(int k) { return GameObject.Find("ClickPlanet(Clone)").transform.parent.GetChild(k).gameObject; }

    /// <summary>
    /// The selected button is the only one whose foliage is active, and the loop returns its index.
    /// </summary>
    static int Selected()
    {
        int k = 0;
        while (!Button(k).GetComponent<LevelNameHolder>().Foliage.activeSelf) k++;
        return k;
    }

    static void AtTop(int k)
    {
        // A button is at the top when it sits 50 units above the sun button, the ring's radius.
        var d = Button(k).transform.position - GameObject.Find("SunButton(Clone)").transform.position - new Vector3(0, 50, 0);
        Assert.True(d.magnitude < 0.01f, "button " + k + " off top by " + d);
    }

    static bool Drawn(string text, float x, float y)
    {
        // A label matches when the centre of its GUI rect lies within 0.01 of (x, y).
        return Host.Gui.Any(r => r.Text == text && Math.Abs(r.Rect.x + r.Rect.width / 2 - x) < 0.01f && Math.Abs(r.Rect.y + r.Rect.height / 2 - y) < 0.01f);
    }

    static bool Shows(string text) { return Host.Gui.Any(r => r.Text == text); }

    /// <summary>
    /// The touch lasts one Began frame. It is cleared without a further step, so the caller's next
    /// step sees no touch.
    /// </summary>
    static void Tap(float x, float y)
    {
        Host.SetTouches(Host.Touch(0, x, y, TouchPhase.Began));
        Host.Step();
        Host.SetTouches();
    }

    [Fact]
    public void RingHasAButtonPerLevelWithTheSavedOneOnTop()
    {
        // With LastLevel 2, button k sits at angle 90 − (k − 2) × 72 degrees, 50 from the sun.
        // Level 2 is at 90° (top), level 3 at 18° and level 0 at 234°. Only the selected button
        // has intensity 0 and active foliage.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, 2);
        Menu(5);
        Host.Step();
        Assert.Equal(5, PlayerPrefs.GetInt(MenuGUI.NumLevels));
        var sun = GameObject.Find("SunButton(Clone)").transform.position;
        for (int k = 0; k < 5; k++)
        {
            var b = Button(k);
            float a = (90 - (k - 2) * 72) * Mathf.Deg2Rad;
            Assert.True((sun + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * 50 - b.transform.position).magnitude < 0.01f);
            Assert.StartsWith(k % 2 == 0 ? "Rock" : "Ice", b.renderer.sharedMaterial.name);
            Assert.Equal(k == 2 ? 0 : 1, b.renderer.sharedMaterial.GetFloat("_Intensity"));
            var foliage = b.GetComponent<LevelNameHolder>().Foliage;
            Assert.Equal(k % 2 == 0 ? "Trees(Clone)" : "Reeds(Clone)", foliage.name);
            Assert.Equal(k == 2, foliage.activeSelf);
            Assert.Equal("L" + k, b.GetComponent<LevelNameHolder>().LevelName);
            var p = Camera.main.WorldToScreenPoint(b.transform.position);
            // The label is drawn at the button's screen point with y flipped (720 − y), because
            // GUI rects count y down from the top.
            Assert.True(Drawn("World " + k, p.x, 720 - p.y));
        }
        Assert.True(Drawn("Start!", 640, 360));
        Assert.True(Drawn("World 2", 640, 360));
    }

    [Fact]
    public void ArrowsAndKeysTurnTheRingOneGap()
    {
        // Holding D over the first five frames leaves level 0 selected. The next press moves the
        // selection to 1. A right click at (1150, 360) made shortly after does not move it again,
        // and a left click at (130, 360) brings it back to 0 once the ring has settled.
        Menu(3);
        Key(KeyCode.D, true);
        Host.Step(5);
        Assert.Equal(0, Selected());
        Key(KeyCode.D, false);
        Host.Step();
        Key(KeyCode.D, true);
        Host.Step();
        Key(KeyCode.D, false);
        Assert.Equal(1, Selected());
        Host.Step(10);
        Click(1150, 360);
        Assert.Equal(1, Selected());
        Host.Step(15);
        AtTop(1);
        Click(130, 360);
        Assert.Equal(0, Selected());
        Host.Step(30);
        AtTop(0);
    }

    [Theory]
    [InlineData(0, "left", 2)]
    [InlineData(2, "right", 0)]
    [InlineData(0, "A", 2)]
    [InlineData(2, "D", 0)]
    public void SelectionWrapsAtBothEnds(int last, string input, int expected)
    {
        // From LastLevel 0, left or A wraps to the last of three levels. From 2, right or D wraps
        // to 0, and the ring turns until that button is on top.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, last);
        Menu(3);
        Host.Step(3);
        if (input == "left") Click(130, 360);
        else if (input == "right") Click(1150, 360);
        else
        {
            // The key name in the data, "A" or "D", is parsed to its KeyCode.
            var key = (KeyCode)Enum.Parse(typeof(KeyCode), input);
            Key(key, true);
            Host.Step();
            Key(key, false);
        }
        Host.Step(30);
        Assert.Equal(expected, Selected());
        AtTop(expected);
    }

    [Fact]
    public void StickMovesWithinARowAndNeverWraps()
    {
        // With four levels and level 1 selected, holding the stick right for 40 frames keeps 1,
        // and holding it left then moves to 0.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, 1);
        Menu(4);
        Host.Step(3);
        Host.SetAxis("XboxLeftAnalogHorizontal", 1);
        Host.Step(40);
        Assert.Equal(1, Selected());
        Host.SetAxis("XboxLeftAnalogHorizontal", -1);
        Host.Step(40);
        Assert.Equal(0, Selected());
    }

    [Theory]
    [InlineData(1, "XboxLeftAnalogHorizontal", 1, 1)]
    [InlineData(0, "XboxLeftAnalogVertical", -1, 2)]
    public void StickLeavesTheSelectedPlanetUnderStart(int last, string axis, float v, int expected)
    {
        // The menu is built as a loaded level, so pressing Space can load the chosen one. For last
        // 1, A first moves to 0 and the horizontal stick brings it back to 1. For last 0, A stays
        // up and a downward vertical stick selects 2.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, last);
        Host.AddLevel("MainMenu", () => Menu(3));
        Host.AddLevel("L" + expected, () => { });
        Host.LoadFirstLevel();
        Host.Step(3);
        Key(KeyCode.A, last > 0);
        Host.Step();
        Key(KeyCode.A, false);
        Host.Step(30);
        Host.SetAxis(axis, v);
        Host.Step(30);
        Assert.Equal(expected, Selected());
        AtTop(expected);
        Key(KeyCode.Space, true);
        Host.Step();
        Assert.Equal("L" + expected, Application.loadedLevelName);
    }

    [Theory]
    [InlineData("space", 0, 0, "L0", 1)]
    [InlineData("click", 90, 1, "L1", 2)]
    [InlineData("tap", 0, 2, "L2", 2)]
    [InlineData("click", 110, 1, "MainMenu", 1)]
    public void StartLoadsTheSelectedLevel(string how, float dx, int last, string level, int saved)
    {
        // Space, a click 90 px right of centre and a tap at the centre all load the selected
        // level, and LastLevel ends at the listed value. A click 110 px right misses the Start!
        // button, so the menu stays and LastLevel keeps 1.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, last);
        Host.AddLevel("MainMenu", () => Menu(3));
        for (int k = 0; k < 3; k++) Host.AddLevel("L" + k, () => { });
        Host.LoadFirstLevel();
        Host.Step(3);
        // PlayVideo is set to 1 so the test can see that loading a level clears it, while a missed
        // click leaves it at 1.
        PlayerPrefs.SetInt(TimeOutMenu.PlayVideo, 1);
        if (how == "space") { Key(KeyCode.Space, true); Host.Step(); }
        else if (how == "click") Click(640 + dx, 360);
        else Tap(640, 360);
        Assert.Equal(level, Application.loadedLevelName);
        Assert.Equal(saved, PlayerPrefs.GetInt(MenuGUI.LastLevel));
        Assert.Equal(level == "MainMenu" ? 1 : 0, PlayerPrefs.GetInt(TimeOutMenu.PlayVideo));
    }

    [Fact]
    public void HelpButtonTogglesCreditsAndPressElsewhereCloses()
    {
        Menu(3);
        // Clicking or tapping the help point (1240, 40) opens the credits texture and hides
        // Start!, and doing it again closes it. A tap or a click elsewhere, here (300, 600), also
        // closes it.
        var credits = new Texture2D(64, 64);
        Make("Help", Vector3.zero, typeof(HelpMenu)).GetComponent<HelpMenu>().Credits = credits;
        Host.Step(3);
        Func<bool> open = () => Host.Gui.Any(r => r.Texture == credits);
        Click(1240, 40);
        Host.Step();
        Assert.True(open());
        Assert.False(Shows("Start!"));
        Click(1240, 40);
        Assert.False(open());
        Tap(1240, 40);
        Assert.True(open());
        Tap(300, 600);
        Assert.False(open());
        Click(1240, 40);
        Host.Step();
        Click(300, 600);
        Host.Step();
        Assert.False(open());
        Assert.True(Shows("Start!"));
    }

    [Theory]
    [InlineData(-1, "L1", 2, 2, 1)]
    [InlineData(0, "L1", 2, 2, 1)]
    [InlineData(1, "L1", 2, 2, 2)]
    [InlineData(2, "MainMenu", 2, 1, 1)]
    [InlineData(2, "MainMenu", 0, 0, 1)]
    public void PauseMenuResumesRestartsOrStepsBackToMenu(int row, string level, int last, int saved, int loads)
    {
        // built counts how often L1's setup runs, i.e. how many times L1 has been loaded. Clicking
        // (1240, 570) pauses with timeScale 0 and shows Resume.
        int built = 0;
        PlayerPrefs.SetInt(MenuGUI.LastLevel, last);
        Host.AddLevel("L1", () => { built++; Make("Pause", Vector3.zero, typeof(PauseMenu)); });
        Host.AddLevel("MainMenu", () => { });
        Host.LoadFirstLevel();
        Host.Step(2);
        Click(1240, 570);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shows("Resume"));
        Host.Step();
        // Row -1 clicks the pause point again to resume. Rows 0 to 2 click the centred buttons at
        // y 556, 360 and 164: resume, reload L1 (built becomes 2), or go to MainMenu. Going to
        // MainMenu lowers LastLevel from 2 to 1 and leaves 0 at 0. Every case restores timeScale 1
        // and hides Resume.
        if (row < 0) Click(1240, 570);
        else Click(640, new[] { 556f, 360f, 164f }[row]);
        Host.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shows("Resume"));
        Assert.Equal(level, Application.loadedLevelName);
        Assert.Equal(saved, PlayerPrefs.GetInt(MenuGUI.LastLevel));
        Assert.Equal(loads, built);
    }

    [Theory]
    [InlineData(false, 9, 12)]
    [InlineData(true, 2, 4)]
    public void IdleTimeOutGoesToMenuSlideshowUntilAKey(bool paused, int min, int max)
    {
        // Both levels get a TimeOutMenu with short limits and a two-slide show. Left idle in L1,
        // with or without the pause menu open, the game goes to MainMenu within the frame ranges
        // in the data. LastLevel is reset to 0 and time runs again.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, 2);
        var s0 = new Texture2D(64, 64);
        var s1 = new Texture2D(64, 64);
        Action timeOut = () =>
        {
            var t = Make("TimeOut", Vector3.zero, typeof(TimeOutMenu)).GetComponent<TimeOutMenu>();
            t.MenuTimeUntilTimeOut = 0.1f;
            t.InGameTimeUntilTimeOut = 0.4f;
            t.TimePer = 0.1f;
            t.Slideshow = new List<Texture2D> { s0, s1 };
        };
        Host.AddLevel("L1", () => { timeOut(); Make("Pause", Vector3.zero, typeof(PauseMenu)); });
        Host.AddLevel("MainMenu", () => { Menu(3); timeOut(); });
        Host.LoadFirstLevel();
        if (paused) Click(1240, 570);
        int frames = 0;
        while (Application.loadedLevelName == "L1" && frames < 30) { Host.Step(); frames++; }
        Assert.InRange(frames, min, max);
        Assert.Equal(0, PlayerPrefs.GetInt(MenuGUI.LastLevel));
        Assert.Equal(1, Time.timeScale);
        Host.Step();
        var slides = Host.Gui.Where(r => r.Texture == s0 || r.Texture == s1).ToList();
        // On the first menu frame only s0 is drawn, and Start! is hidden.
        Assert.Equal(s0, Assert.Single(slides).Texture);
        Assert.False(Shows("Start!"));
        Host.Step(8);
        slides = Host.Gui.Where(r => r.Texture == s0 || r.Texture == s1).ToList();
        // Eight frames later, s1 is drawn first and s0 over it, with its alpha between 0.5 and
        // 0.99. Pressing W ends the show and brings Start! back.
        Assert.Equal(new Texture[] { s1, s0 }, slides.Select(r => r.Texture));
        Assert.InRange(slides[1].Color.a, 0.5f, 0.99f);
        Key(KeyCode.W, true);
        Host.Step(2);
        Key(KeyCode.W, false);
        Host.Step();
        Assert.DoesNotContain(Host.Gui, r => r.Texture == s0 || r.Texture == s1);
        Assert.True(Shows("Start!"));
    }

    [Fact]
    public void KeyForOneFrameEndsTheMenuSlideshowForGood()
    {
        var slide = new Texture2D(64, 64);
        Host.AddLevel("MainMenu", () =>
        {
            Menu(3);
            Make("Help", Vector3.zero, typeof(HelpMenu));
            var t = Make("TimeOut", Vector3.zero, typeof(TimeOutMenu)).GetComponent<TimeOutMenu>();
            t.MenuTimeUntilTimeOut = 0.3f;
            t.Slideshow = new List<Texture2D> { slide, new Texture2D(64, 64) };
        });
        Host.LoadFirstLevel();
        // Up to 30 frames are stepped, until HelpMenu.Paused shows the slideshow has started.
        for (int i = 0; i < 30 && !HelpMenu.Paused; i++) Host.Step();
        Host.Step();
        Assert.Contains(Host.Gui, r => r.Texture == slide);
        Assert.False(Shows("Start!"));
        Key(KeyCode.W, true);
        Host.Step();
        Key(KeyCode.W, false);
        Host.Step(5);
        // A single-frame W press ends the show, and PlayVideo is 0, with Start! shown again after
        // five frames.
        Assert.Equal(0, PlayerPrefs.GetInt(TimeOutMenu.PlayVideo));
        Assert.DoesNotContain(Host.Gui, r => r.Texture == slide);
        Assert.True(Shows("Start!"));
    }
}
