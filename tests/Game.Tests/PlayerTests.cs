/*
 * Checks how SpacePlayer2D falls to, lands on, walks around and leaves planets, and how its keys,
 * pad buttons and drag aim respond. It also checks the PlayerSystemBound wrap, VelocityReader and
 * PlanetTimeCounter's landing log. Planet and Player build bare objects, OnSurface settles a
 * player on a radius-20 planet at the origin, and Touch holds one touch for some frames. Tests
 * read position, velocity, parent, Animator flags, played clips and GUI records. Frames are 0.02
 * s, which the pull and log checks build on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// The planet's radius is half its scale, from the SphereCollider's default radius of 0.5.
    /// </summary>
    static Planet2D Planet(Vector3 pos, float scale, float gravity)
    {
        var p = Make("Planet", pos, typeof(SphereCollider), typeof(Planet2D));
        p.transform.localScale = Vector3.one * scale;
        p.GetComponent<Planet2D>().Gravity = gravity;
        return p.GetComponent<Planet2D>();
    }

    /// <summary>The player with the on-screen controls.</summary>
    static SpacePlayer2D Player(Vector3 pos, float drag = 3)
    {
        var go = Make("Player", pos, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Animator), typeof(AudioSource), typeof(SpacePlayer2D));
        go.tag = "Player";
        go.transform.localScale = Vector3.one * 2;
        go.rigidbody.useGravity = false;
        go.rigidbody.mass = 10;
        go.rigidbody.drag = drag;
        var p = go.GetComponent<SpacePlayer2D>();
        p.JumpSpeed = 300;
        p.jumpNoise = new AudioClip();
        // The pad textures are named so that the drag test can check the order in which they are
        // drawn.
        var pad = Make("Controls", Vector3.zero, typeof(TabletInput)).GetComponent<TabletInput>();
        pad.JumpButton = new Texture2D(64, 64) { name = "Jump" };
        pad.SwitchButton = new Texture2D(64, 64) { name = "Switch" };
        pad.JoystickBase = new Texture2D(64, 64) { name = "Base" };
        pad.JoystickPad = new Texture2D(64, 64) { name = "Pad" };
        return p;
    }

    /// <summary>A player resting on a planet at the origin.</summary>
    static SpacePlayer2D OnSurface()
    {
        // Gravity 1000 pulls the scale-2 player at distance 21 from the origin onto the radius-20
        // planet within five frames.
        Planet(Vector3.zero, 40, 1000);
        var p = Player(new Vector3(0, 21, 1));
        Host.Step(5);
        return p;
    }

    static void Touch(float x, float y, TouchPhase phase, int frames = 1)
    {
        // Touch id 0, held for the given number of frames.
        Host.SetTouches(Host.Touch(0, x, y, phase));
        Host.Step(frames);
    }

    [Theory]
    [InlineData(100, 300, "B", 1)]
    [InlineData(100, 100, "A", 0)]
    public void PlayerBetweenPlanetsFallsToStronger(float gravityA, float gravityB, string picked, int side)
    {
        // Two radius-10 planets sit at z ±60 around the player. The stronger one, B, wins. With
        // equal gravity, A is picked and the player falls toward -z.
        Planet(new Vector3(0, 0, -60), 20, gravityA).name = "A";
        Planet(new Vector3(0, 0, 60), 20, gravityB).name = "B";
        var p = Player(Vector3.zero);
        Host.Step(20);
        Assert.Equal(picked, p.closestPlanet.name);
        Assert.Equal(side, Math.Sign(p.transform.position.z));
    }

    [Theory]
    [InlineData(80, false, false, false, 1.5625f, 0f)]
    [InlineData(80, false, true, false, 20f, 20f)]
    [InlineData(50, false, false, false, 4f, 4f)]
    [InlineData(60, true, false, false, 4f, 4f)]
    [InlineData(50, false, false, true, 12f, 12f)]
    public void PullIsCutBelowTwoUnlessClosest(float d, bool fromSurface, bool closest, bool newSystem, float active, float pull)
    {
        // Drag 0 means that after one frame the downward speed is exactly pull × 0.02. For
        // example, pull 4 gives 0.08.
        var pl = Planet(Vector3.zero, 40, 100);
        pl.GravityFromSurface = fromSurface;
        if (newSystem)
        {
            pl.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            var gen = pl.gameObject.AddComponent<EnergyGenerator>();
            gen.UseNewGravitySystem = gen.Alive = true;
            gen.PlanetEnergy = 20;
        }
        var p = Player(new Vector3(0, d, 0), 0);
        // At d 80 the active gravity of 1.5625 gives no pull. Forcing closestPlanet brings a pull
        // of 20 and keeps the planet as closest. In the other cases the planet becomes closest
        // exactly when it pulls.
        if (closest) p.closestPlanet = pl;
        Host.Step();
        Assert.Equal(active, pl.ActiveGravity, 3);
        Assert.Equal(pull * 0.02f, -p.rigidbody.velocity.y, 4);
        Assert.Equal(pull > 0 ? pl : null, p.closestPlanet);
    }

    [Fact]
    public void PlayerLandsStandsUpAndWalksRound()
    {
        var pl = Planet(Vector3.zero, 40, 1000);
        var p = Player(new Vector3(0, 75, 0), 1);
        // Starting at 75, the player falls until it reports the surface, at most 300 frames. One
        // more frame lets landing set Landed, the parent and lastVisited.
        for (int i = 0; i < 300 && !p.OnPlanetSurface(); i++) Host.Step();
        Host.Step();
        Assert.True(p.GetComponent<Animator>().GetBool("Landed"));
        Assert.Same(pl.transform, p.transform.parent);
        Assert.Same(pl, p.lastVisited);
        // Standing up means the player's up axis matches the outward radial, to two decimals.
        Assert.Equal(1, Vector3.Dot(p.transform.up, p.transform.position.normalized), 2);
        Host.Step(60);
        // Walking for 60 frames keeps the player 21 from the centre and carries it round to z 5 to
        // 7.
        Assert.Equal(21, p.transform.position.magnitude, 0);
        Assert.InRange(p.transform.position.z, 5, 7);
    }

    [Fact]
    public void AWalksTheOtherWayAndEscapeGoesBackToTheMenu()
    {
        Host.AddLevel("MainMenu", () => { });
        var p = OnSurface();
        // Holding A walks toward -z. Escape then loads MainMenu, which was registered first.
        Key(KeyCode.A, true);
        Host.Step(60);
        Assert.True(p.transform.position.z < -3);
        Key(KeyCode.Escape, true);
        Host.Step();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void TouchingAStarIsNoRespawnPoint()
    {
        // The player counts as on the star's surface, but a star is not stored as lastVisited.
        Make("Star", Vector3.zero, typeof(SphereCollider), typeof(Star)).GetComponent<Star>().Gravity = 1000;
        var p = Player(new Vector3(0, 36, 0));
        Host.Step(3);
        Assert.True(p.OnPlanetSurface());
        Assert.Null(p.lastVisited);
    }

    [Fact]
    public void LeavingAnOrbitingPlanetUnparentsAndKeepsItsVelocity()
    {
        // The planet carrying the player has a PathFollower. Moving the player 200 away unparents
        // it and swaps Landed for FellOff. The y velocity of 20 to 30 it ends with stays after it
        // leaves.
        var pl = Planet(new Vector3(0, 0, 100), 40, 1000);
        pl.gameObject.AddComponent<PathFollower>();
        var p = Player(new Vector3(0, 21, 100));
        p.transform.parent = pl.transform;
        var anim = p.GetComponent<Animator>();
        Host.Step(10);
        Assert.True(anim.GetBool("Landed"));
        p.transform.position += new Vector3(0, 0, 200);
        Host.Step();
        Assert.Null(p.transform.parent);
        Assert.True(anim.GetBool("FellOff"));
        Assert.False(anim.GetBool("Landed"));
        Assert.InRange(p.rigidbody.velocity.y, 20, 30);
    }

    [Theory]
    [InlineData(125, 1)]
    [InlineData(595, 0)]
    public void JumpButtonTouchGivesOneImpulse(float y, int jumps)
    {
        var p = OnSurface();
        // The touch at (375, 125) is on the jump button, while one at y 595 misses it. The frame
        // after Began, a jump shows as the player being past 21.3 and moving at least 0.9 outward.
        Touch(375, y, TouchPhase.Began);
        Touch(375, y, TouchPhase.Stationary);
        // a jump leaves the surface, moving mostly outward
        Assert.Equal(jumps == 1, p.transform.position.magnitude > 21.3f && Vector3.Dot(p.rigidbody.velocity.normalized, p.transform.position.normalized) > 0.9f);
        // Holding for five more frames adds no second jump sound. After release and 15 frames, a
        // new touch jumps again, for two sounds in all.
        Touch(375, y, TouchPhase.Stationary, 5);
        Assert.Equal(jumps, Host.Played(p.audio).Count);
        Assert.Equal(jumps == 1, p.GetComponent<Animator>().GetBool("Jumped"));
        Host.SetTouches();
        Host.Step(15);
        Touch(375, y, TouchPhase.Began, 2);
        Assert.Equal(2 * jumps, Host.Played(p.audio).Count);
    }

    [Fact]
    public void LiftOffOnSwitchTurnsWalkingDirection()
    {
        var p = OnSurface();
        // While (200, 350) is held, the player faces +z. It faces -z after release, so the turn
        // happens on lift-off.
        Touch(200, 350, TouchPhase.Began, 3);
        Assert.True(p.transform.forward.z > 0.9f);
        Touch(200, 350, TouchPhase.Ended);
        Host.SetTouches();
        Host.Step();
        Assert.True(p.transform.forward.z < -0.9f);
    }

    [Theory]
    [InlineData(900, 300, true)]
    [InlineData(820, 400, false)]
    public void DragAimsArmAndLongReleaseBoosts(float x, float y, bool boost)
    {
        // The same arm path PlayScene builds is attached to the ready player, with an
        // EnergyCollector of 3 whose bar is off, so the GUI records hold only the pad textures.
        var p = OnSurface();
        var body = Make("PlayerBot_Bodyv3", p.transform.position);
        body.transform.parent = p.transform;
        var root = Make("Root", p.transform.position);
        root.transform.parent = body.transform;
        var arm = Make("ArmAnchor", p.transform.position, typeof(PlayerArmControl));
        arm.transform.parent = root.transform;
        var ec = p.gameObject.AddComponent<EnergyCollector>();
        ec.DrawGUIBar = false;
        ec.CollectedEnergy = 3;
        ec.EnergyObj = Host.MakePrefab(new GameObject("Orb"));
        Touch(800, 400, TouchPhase.Began);
        Touch(x, y, TouchPhase.Moved);
        var drawn = Host.Gui.Select(r => r.Texture.name).ToList();
        // The pad knob is drawn only for the long drag to (900, 300). The short one to (820, 400)
        // omits it, and the other textures are drawn as Base, Switch, Jump.
        Assert.Equal(new[] { "Base", "Switch", "Jump" }, drawn.Where(n => n != "Pad"));
        Assert.Equal(boost, drawn.Contains("Pad"));
        Touch(x, y, TouchPhase.Ended);
        // The arm points along (0, y − 400, x − 800): screen x maps to world z and screen y to
        // world y.
        Assert.Equal(1, Vector3.Dot(arm.transform.forward, new Vector3(0, y - 400, x - 800).normalized), 3);
        Host.SetTouches();
        Host.Step();
        // Only the long drag boosts, spending one of the three units.
        Assert.Equal(boost ? 2 : 3, ec.CollectedEnergy);
    }

    [Fact]
    public void GPutsPlayerBackOnLastVisitedPlanet()
    {
        var p = OnSurface();
        // The player is moved 300 away and given speed before G is held.
        p.transform.position = new Vector3(0, 0, 300);
        p.rigidbody.velocity = new Vector3(0, 9, 9);
        Key(KeyCode.G, true);
        Host.Step();
        // After G the player is 21 from lastVisited, on the x = 0 plane, at rest and parented to
        // that planet.
        Assert.Equal(21, (p.transform.position - p.lastVisited.transform.position).magnitude, 3);
        Assert.Equal(0, p.transform.position.x);
        Assert.Equal(Vector3.zero, p.rigidbody.velocity);
        Assert.Same(p.lastVisited.transform, p.transform.parent);
    }

    [Fact]
    public void KeypadEnterOrStartTogglesPause()
    {
        Player(Vector3.zero);
        // KeypadEnter held for two frames pauses. After it is released, the XboxStart button
        // resumes.
        Key(KeyCode.KeypadEnter, true);
        Host.Step(2);
        Assert.Equal(0, Time.timeScale);
        Key(KeyCode.KeypadEnter, false);
        Host.SetButton("XboxStart", true);
        Host.Step();
        Assert.Equal(1, Time.timeScale);
    }

    [Theory]
    [InlineData(30, 120, -30, -80)]
    [InlineData(30, -120, -30, 80)]
    [InlineData(70, 40, -30, -40)]
    [InlineData(-70, 40, 30, -40)]
    public void SystemBoundWrapsToTheOtherSideMirrored(float y, float z, float y2, float z2)
    {
        // Bounds are z ±100 and y ±50. Crossing one shifts that axis by its span and negates the
        // other. For example, (30, 120) goes to (−30, −80), because 120 − 200 = −80, and (70, 40)
        // goes to (−30, −40).
        var b = Make("Ship", new Vector3(0, y, z), typeof(PlayerSystemBound)).GetComponent<PlayerSystemBound>();
        b.LeftBoundMarker = Make("L", new Vector3(0, 0, -100)).transform;
        b.RightBoundMarker = Make("R", new Vector3(0, 0, 100)).transform;
        b.UpBoundMarker = Make("U", new Vector3(0, 50, 0)).transform;
        b.DownBoundMarker = Make("D", new Vector3(0, -50, 0)).transform;
        Host.Step();
        Assert.Equal(new Vector3(0, y2, z2), b.transform.position);
        // The right marker's y scale becomes the 100 vertical span, and the down marker's z scale
        // the 200 horizontal span.
        Assert.Equal(100, b.RightBoundMarker.localScale.y);
        Assert.Equal(200, b.DownBoundMarker.localScale.z);
    }

    [Fact]
    public void VelocityReaderGivesStepDisplacementInZY()
    {
        var go = Make("V", Vector3.zero, typeof(Rigidbody), typeof(VelocityReader));
        go.rigidbody.useGravity = false;
        go.rigidbody.velocity = new Vector3(50, 5, 10);
        Host.Step(3);
        // Velocity (50, 5, 10) gives a per-step displacement of (z × 0.02, y × 0.02) = (0.2, 0.1).
        // The x part is dropped.
        Assert.Equal(new Vector2(0.2f, 0.1f), go.GetComponent<VelocityReader>().Velocity);
    }

    [Fact]
    public void FlightTimeIsLoggedOnLanding()
    {
        Planet(Vector3.zero, 40, 1000);
        var p = Player(new Vector3(0, 40, 0), 1);
        p.gameObject.AddComponent<PlanetTimeCounter>();
        // Console output is captured so the test can read PlanetTimeCounter's log.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        int n = 0;
        for (; n < 300 && !p.OnPlanetSurface(); n++) Host.Step();
        string inFlight = log.ToString();
        Host.Step(3);
        // The console is restored before the asserts, so a failing assert cannot leave it
        // redirected.
        Console.SetOut(console);
        Assert.Equal("", inFlight);
        // Nothing is logged in flight. After landing, the logged value equals the flight frames n
        // × 0.02 s.
        Assert.Equal(n * 0.02, double.Parse(log.ToString()), 3);
    }
}
