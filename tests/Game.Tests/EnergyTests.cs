/*
 * Builds play-level scenes from game objects and checks how energy moves between the player,
 * thrown and planet-made orbs, planets, a nebula and suns, plus the win and level-exit paths that
 * follow. PlayScene's helpers assemble each piece with the fields the play level sets. Each test
 * places pieces, advances frames with Host.Step and asserts on energy counts, scales, glow, played
 * clips and the GUI records Host keeps. Shared static state such as SpaceObject.Energies and
 * PlayerPrefs links objects within a test, and GameTest clears most of it before each one.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene pieces shared by the energy and star tests.</summary>
public abstract class PlayScene : GameTest
{
    /// <summary>
    /// An empty MainMenu level is registered so that a win or a sun-ended level has a level to
    /// load, and Application.loadedLevelName can then read "MainMenu".
    /// </summary>
    protected PlayScene() { Host.AddLevel("MainMenu", () => { }); }

    /// <summary>
    /// Uniform scale matters for colliders: with a SphereCollider's default radius of 0.5, scale 40
    /// gives a planet of radius 20, so a scale-2 player, of radius 1, centred 21 away rests on its
    /// surface.
    /// </summary>
    protected static GameObject Obj(string name, Vector3 p, float scale, params Type[] c)
    {
        var g = Make(name, p, c);
        g.transform.localScale = Vector3.one * scale;
        return g;
    }

    protected static AudioClip Clip(string n) { return new AudioClip { name = n }; }

    protected static GameObject Cam(params Type[] extra)
    {
        // Turning -90 degrees about y points the camera along -x from x=50, toward the z-y plane
        // where the tests place everything. The extra component types are appended to the camera's
        // own list.
        var c = Obj("Main Camera", new Vector3(50, 0, 0), 1, new[] { typeof(Camera), typeof(AudioSource) }.Concat(extra).ToArray());
        c.tag = "MainCamera";
        c.transform.rotation = Quaternion.Euler(0, -90, 0);
        // Half the view height is 60 world units, so a planet at y=500 is outside the view.
        c.camera.orthographicSize = 60;
        return c;
    }

    /// <summary>
    /// Each call builds a fresh orb template and turns it into a prefab, so the player, the
    /// generators and Shot each get their own. Gravity is off so the orb moves only by scripted
    /// forces.
    /// </summary>
    protected static GameObject Orb()
    {
        var o = Obj("Energy", Vector3.zero, 1, typeof(Rigidbody), typeof(SphereCollider), typeof(Energy));
        o.rigidbody.useGravity = false;
        return Host.MakePrefab(o);
    }

    protected static GameObject Shot(Vector3 p, int value, bool player)
    {
        // A copy of the orb prefab is instantiated and given its value before SetPlayer marks it
        // as player-thrown. Planet tests tell player orbs from others through that mark.
        var e = (Energy)UnityEngine.Object.Instantiate(Orb().GetComponent<Energy>());
        e.transform.position = p;
        e.SetValue(value);
        if (player) e.SetPlayer();
        return e.gameObject;
    }

    /// <summary>The player as the play level has it: body, arm anchor, energy store and the touch controls.</summary>
    protected static EnergyCollector Player(Vector3 p, int energy)
    {
        // Scale 2 gives the player's sphere a radius of 1. Mass and drag are the play-level values
        // the boost and fall numbers below depend on.
        var pl = Obj("Player", p, 2, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Animator), typeof(AudioSource), typeof(SpacePlayer2D), typeof(EnergyCollector));
        pl.tag = "Player";
        pl.rigidbody.useGravity = false;
        pl.rigidbody.mass = 10;
        pl.rigidbody.drag = 3;
        Transform t = pl.transform;
        // The loop builds the chain Player/PlayerBot_Bodyv3/Root/ArmAnchor by parenting each new
        // child to the previous one. The boost test finds the arm by that full path. All three sit
        // at the same point, 0.5 above the player.
        foreach (var n in new[] { "PlayerBot_Bodyv3", "Root", "ArmAnchor" })
        {
            var g = Obj(n, p + new Vector3(0, 0.5f, 0), 1);
            g.transform.parent = t;
            t = g.transform;
        }
        var ec = pl.GetComponent<EnergyCollector>();
        // The starting energy is set directly. The boost and refill tests count up and down from
        // it.
        ec.CollectedEnergy = energy;
        ec.EnergyObj = Orb();
        ec.EmptyBar = new Texture2D(300, 60) { name = "EmptyBar" };
        ec.BarFiller = new Texture2D(64, 64) { name = "BarFiller" };
        ec.bing = Clip("bing");
        ec.woohoo = Clip("woohoo");
        // The touch controls are a separate scene object, not part of the player.
        Make("Controls", Vector3.zero, typeof(TabletInput));
        return ec;
    }

    protected static EnergyGenerator Planet(Vector3 p, bool alive, params Type[] extra)
    {
        // Scale 40 makes the planet's radius 20. Extra component types, such as
        // ChargedPlanetCondition or PathFollower, are appended after the four every planet gets.
        var g = Obj("Planet", p, 40, new[] { typeof(SphereCollider), typeof(MeshRenderer), typeof(Planet2D), typeof(EnergyGenerator) }.Concat(extra).ToArray());
        g.renderer.material = new Material { name = "Planet" };
        g.GetComponent<Planet2D>().Gravity = 100;
        var gen = g.GetComponent<EnergyGenerator>();
        gen.Alive = alive;
        return gen;
    }

    /// <summary>A drag on the open screen and its release: a boost away from the drag.</summary>
    protected static void Drag(float x0, float y0, float x1, float y1)
    {
        // Each phase gets its own frame, with touch id 1. Clearing the touches and stepping two
        // more frames lets the release take effect before the caller asserts.
        Host.SetTouches(Host.Touch(1, x0, y0, TouchPhase.Began));
        Host.Step();
        Host.SetTouches(Host.Touch(1, x1, y1, TouchPhase.Moved));
        Host.Step();
        Host.SetTouches(Host.Touch(1, x1, y1, TouchPhase.Ended));
        Host.Step();
        Host.SetTouches();
        Host.Step(2);
    }

    /// <summary>
    /// Glow is read from the material's "_Intensity" float, the value the planet and sun tests
    /// compare.
    /// </summary>
    protected static float Glow(Component c) { return c.renderer.material.GetFloat("_Intensity"); }
    /// <summary>
    /// The property reads and writes the PlayerPrefs entry under MenuGUI.LastLevel, the saved level
    /// index the sun test changes.
    /// </summary>
    protected static int LastLevel { get { return PlayerPrefs.GetInt(MenuGUI.LastLevel); } set { PlayerPrefs.SetInt(MenuGUI.LastLevel, value); } }
}

public class EnergyTests : PlayScene
{
    /// <summary>
    /// Suns are scale 10 with a goal of 20. In the drain test their local scale reads 10 × energy /
    /// 20: 5 at energy 10 and 4.5 at 9.
    /// </summary>
    static Sun2D Sun(Vector3 p, float start, float shrink)
    {
        var s = Obj("Sun", p, 10, typeof(SphereCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Sun2D)).GetComponent<Sun2D>();
        s.renderer.material = new Material();
        s.StartEnergy = start;
        s.GoalEnergy = 20;
        s.ShrinkTime = shrink;
        s.SunTexture = new Texture2D(8, 8);
        s.woohoo = Clip("woohoo");
        return s;
    }

    /// <summary>
    /// One drag with a single unit spends it, pushes the player opposite the drag (right and down
    /// on screen gives -z and +y, no x), and throws 20 unit-scale orbs that all lie behind the arm
    /// along the new velocity. A second drag with no energy adds no orbs and plays no further clip.
    /// </summary>
    [Fact]
    public void BoostSpendsUnitPushesAndThrowsOrbsBehind()
    {
        var ec = Player(new Vector3(0, 30, 0), 1);
        Host.Step();
        Drag(800, 400, 900, 300);
        var v = ec.rigidbody.velocity;
        Assert.Equal(0, ec.CollectedEnergy);
        Assert.True(v.z < 0 && v.y > 0 && v.x == 0);
        Assert.Equal(20, SpaceObject.Energies.Count);
        var arm = GameObject.Find("Player/PlayerBot_Bodyv3/Root/ArmAnchor").transform.position;
        Assert.All(SpaceObject.Energies, e => Assert.True(Vector3.Dot(e.transform.position - arm, v) < 0 && e.transform.lossyScale.x == 1));
        Assert.Single(Host.Played(ec.audio));

        Drag(800, 400, 900, 300);
        Assert.Equal(20, SpaceObject.Energies.Count);
        Assert.Single(Host.Played(ec.audio));
    }

    /// <summary>
    /// The cases show that a live planet refills the player to 3 within five frames, and a dead one
    /// does so only when ChargeOnAll is set.
    /// </summary>
    [Theory]
    [InlineData(true, false, 3)]
    [InlineData(false, false, 0)]
    [InlineData(false, true, 3)]
    public void TouchingAGeneratingPlanetRefills(bool alive, bool chargeOnAll, int energy)
    {
        var gen = Planet(Vector3.zero, alive);
        gen.PlanetEnergy = 20;
        // At y 21 the scale-2 player touches the radius-20 planet at the origin.
        var ec = Player(new Vector3(0, 21, 0), 0);
        ec.ChargeOnAll = chargeOnAll;
        Host.Step(5);
        Assert.Equal(energy, ec.CollectedEnergy);
    }

    [Fact]
    public void VampireNebulaDrainsThroughGetEnergyDownToZero()
    {
        var ec = Player(Vector3.zero, 2);
        // The trigger nebula of scale 20 encloses the player. The Vampire type acts only on
        // objects whose tag is in InteractionTags.
        var n = Obj("Nebula", Vector3.zero, 20, typeof(SphereCollider), typeof(Nebula)).GetComponent<Nebula>();
        n.collider.isTrigger = true;
        n.Type = NebulaType.Vampire;
        n.InteractionTags.Add("Player");
        // After 16 frames one of the two units is gone. Fifty more empty the store and it stops at
        // 0, without a pickup sound.
        Host.Step(16);
        Assert.Equal(1, ec.CollectedEnergy);
        Host.Step(50);
        Assert.Equal(0, ec.CollectedEnergy);
        Assert.Empty(Host.Played(ec.audio));
    }

    /// <summary>
    /// Five units fill five slots of a bar split into MaxEnergy 6 slots. Holding Alpha1 for a frame
    /// raises the count to 8 and brings the win.
    /// </summary>
    [Fact]
    public void EnergyGoalWinsAndBarHasOneSlotPerUnit()
    {
        // The camera is built so the test can check that its AudioSource is muted.
        var cam = Cam();
        var ec = Player(new Vector3(0, 30, 0), 5);
        ec.MaxEnergy = 6;
        ec.EnergyGoal = true;
        ec.WinEnergy = 5;
        Host.Step(2);
        var fill = Host.Gui.Where(r => r.Texture == ec.BarFiller).Select(r => r.Rect).ToList();
        Assert.Equal(5, fill.Count);
        // The bar is 200 wide from x=10, so each of the 6 slots is 200/6 ≈ 33.33 wide. Slot 4
        // therefore starts at 10 + 4 × 33.33 ≈ 143.33, with y 10 and height 40.
        Assert.Equal(new Rect(10 + 4 * 200f / 6, 10, 200f / 6, 40), fill[4]);
        // While the store holds 5 and WinEnergy is 5, no victory text has been drawn in these
        // first two frames.
        Assert.DoesNotContain(Host.Gui, r => r.Text == "VICTORY!");
        Assert.True(cam.audio.mute);

        Key(KeyCode.Alpha1, true);
        Host.Step();
        Assert.Equal(8, ec.CollectedEnergy);
        Assert.Contains(Host.Gui, r => r.Text == "VICTORY!");
        WinsThenLoadsMenu(ec.audio, ec.woohoo, 135);
    }

    /// <summary>The victory sound plays once and MainMenu loads 3 s after the win, not before.</summary>
    static void WinsThenLoadsMenu(AudioSource source, AudioClip woohoo, int stepsBefore)
    {
        // Frames are 0.02 s each, as the flight-time test shows, so 3 s is 150 frames. Callers
        // pick stepsBefore so this check lands short of that after the win. For example, the
        // energy goal wins on frame 3, and 3 + 135 = 138 frames is still before the load.
        Host.Step(stepsBefore);
        Assert.Equal(woohoo, Host.Played(source).Single());
        Assert.Null(Application.loadedLevelName);
        // Twenty more frames pass the 150-frame mark, and MainMenu, registered by PlayScene, is
        // now loaded.
        Host.Step(20);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    /// <summary>
    /// The orb's scale is value / 10 (the spawn test gives 0.7 for 7), so value 2 starts at 0.2. It
    /// drops to 0.1 by frame 40 and the orb is gone by frame 80. lossyScale is checked so the
    /// parent's scale of 4 would show if it leaked in.
    /// </summary>
    [Fact]
    public void OrbShrinksEveryDispersalRateWhateverItsParent()
    {
        var orb = Shot(Vector3.zero, 2, false);
        orb.transform.parent = Obj("Parent", Vector3.zero, 4).transform;
        Host.Step(30);
        Assert.Equal(0.2f, orb.transform.lossyScale.x, 4);
        Host.Step(10);
        Assert.Equal(0.1f, orb.transform.lossyScale.x, 4);
        Host.Step(40);
        // Unity's bool conversion of an Object is false once it is destroyed.
        Assert.False(orb);
    }

    [Theory]
    [InlineData(typeof(Sun2D))]
    [InlineData(typeof(Star))]
    [InlineData(typeof(Planet2D))]
    [InlineData(typeof(EnergyGenerator))]
    public void OrbHittingABodyIsDestroyedAndFeedsASun(Type body)
    {
        // Scale 10 gives the body a radius of 5, so an orb at z 4.6 starts touching it. The theory
        // runs once for each body type.
        var b = Obj("Body", Vector3.zero, 10, typeof(SphereCollider), typeof(MeshRenderer), typeof(AudioSource), body);
        b.renderer.material = new Material();
        var orb = Shot(new Vector3(0, 0, 4.6f), 7, false);
        Host.Step(2);
        Assert.False(orb);
        var sun = b.GetComponent<Sun2D>();
        // Only bodies that have a Sun2D or an EnergyGenerator get an energy check. The others only
        // need the orb destroyed.
        if (sun) Assert.Equal(807, sun.CurrentEnergy);
        var gen = b.GetComponent<EnergyGenerator>();
        if (gen) Assert.Equal(1, gen.getSurfaceEnergy());
    }

    [Fact]
    public void SharedListKeepsAtMostMaxEnergies()
    {
        // The three orbs of value 5 sit at y 0, 10 and 20. With MaxEnergies 2, one frame leaves
        // the shared list holding only the last two, in creation order.
        var orbs = Enumerable.Range(0, 3).Select(i => Shot(new Vector3(0, 10 * i, 0), 5, false)).ToList();
        orbs.ForEach(o => o.GetComponent<Energy>().MaxEnergies = 2);
        Host.Step();
        Assert.Equal(orbs.Skip(1), SpaceObject.Energies.Select(e => e.gameObject));
        // The orb dropped from the list is not destroyed.
        Assert.All(orbs, o => Assert.True(o));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AlivePlanetSpawnsOrbsAtItsSurfaceUnlessConstrained(bool constrain)
    {
        var gen = Planet(Vector3.zero, true);
        gen.EnergyOrb = Orb();
        // A 0.1 s interval is five 0.02 s frames, so six steps produce one orb. EnergyProduced 7
        // gives it scale 0.7.
        gen.TimeToGenerate = 0.1f;
        gen.EnergyProduced = 7;
        gen.ConstrainSurfaceEnergy = constrain;
        // MaxSurfaceEnergy 0 lets no orb appear when ConstrainSurfaceEnergy is on. Without the
        // constraint the limit is not applied.
        gen.MaxSurfaceEnergy = 0;
        Host.Step(6);
        Assert.Equal(constrain, gen.transform.childCount == 0);
        if (constrain) return;
        var orb = gen.transform.GetChild(0);
        // The orb sits at distance 21 from the centre, one unit above the radius-20 surface.
        Assert.Equal(21, orb.position.magnitude, 1);
        Assert.Equal(0.7f, orb.lossyScale.x, 4);
    }

    [Fact]
    public void GlowFollowsEnergyAndDeadPlanetFlashesAfterACharge()
    {
        // The live planet's glow is 0.27 at energy 10, and the dead planet's is 1. A player orb of
        // 5 landing 0.1 above the dead planet at y 100 takes its energy to -5 and its glow to 0,
        // and 40 frames later the glow is back at 1.
        var live = Planet(Vector3.zero, true);
        live.PlanetEnergy = 10;
        var dead = Planet(new Vector3(0, 100, 0), false);
        Host.Step();
        Assert.Equal(0.27f, Glow(live), 4);
        Assert.Equal(1, Glow(dead));
        Shot(new Vector3(0, 120.1f, 0), 5, true);
        Host.Step(2);
        Assert.Equal(-5, dead.PlanetEnergy);
        Assert.Equal(0, Glow(dead));
        Host.Step(40);
        Assert.Equal(1, Glow(dead));
    }

    [Fact]
    public void BoostOrbsChargeADeadPlanetWhichThenRefillsThePlayer()
    {
        // Dragging straight down at screen x 640 boosts the player up from the planet's top and
        // throws the 20 boost orbs back onto it. The dead planet reaches 20, its
        // ChargedPlanetCondition is met, and 50 frames later it has refilled the emptied player to
        // 3.
        var gen = Planet(Vector3.zero, false, typeof(ChargedPlanetCondition));
        var ec = Player(new Vector3(0, 21, 0), 1);
        Host.Step();
        Drag(640, 300, 640, 200);
        Assert.Equal(20, gen.PlanetEnergy);
        Assert.True(gen.GetComponent<ChargedPlanetCondition>().isMet());
        Assert.Equal(0, ec.CollectedEnergy);
        Host.Step(50);
        Assert.Equal(3, ec.CollectedEnergy);
    }

    [Theory]
    [InlineData(false, false, 10, -10)]
    [InlineData(true, false, 5, -5)]
    [InlineData(true, false, 10, 20)]
    [InlineData(true, true, 10, 5)]
    public void OldSystemChargesOnlyFromPlayerOrbsBelowZero(bool player, bool alive, int value, int energy)
    {
        // The planet starts at 5. The cases: a non-player orb of 10 on a dead planet gives -10,
        // and a player orb of 5 gives -5. A player orb of 10 on a dead planet gives 20, while on a
        // live planet the energy stays 5.
        var gen = Planet(new Vector3(0, 0, 100), alive, typeof(PathFollower), typeof(ChargedPlanetCondition));
        gen.PlanetEnergy = 5;
        gen.OrbitIfCharged = true;
        Host.Step();
        Shot(new Vector3(0, 20.2f, 100), value, player);
        Host.Step(2);
        Assert.Equal(energy, gen.PlanetEnergy);
        // OrbitIfCharged ties the PathFollower to energy above zero. The condition is met only at
        // exactly 20.
        Assert.Equal(energy > 0, gen.GetComponent<PathFollower>().enabled);
        Assert.Equal(energy == 20, gen.GetComponent<ChargedPlanetCondition>().isMet());
    }

    [Theory]
    [InlineData(5, -5, 0)]
    [InlineData(10, 0, 1)]
    [InlineData(30, 20, 2)]
    [InlineData(40, 30, 3)]
    public void NewSystemAddsFreelyAndSetsGravityLevel(int value, int energy, int level)
    {
        var gen = Planet(Vector3.zero, false);
        gen.UseNewGravitySystem = true;
        var p = gen.GetComponent<Planet2D>();
        // Each LV gravity is ten times the one before. Multiplying ActiveGravity by 4.41 and
        // rounding its log10 gives 1 to 4, i.e. level + 1. For example, value 30 leaves energy 20,
        // which selects LV2Grav 1000.
        p.LV0Grav = 10;
        p.LV1Grav = 100;
        p.LV2Grav = 1000;
        p.LV3Grav = 10000;
        var ec = Player(new Vector3(0, 21, 0), 0);
        Host.Step();
        // The orb touches the surface at the bottom, opposite the player on top.
        Shot(new Vector3(0, -20.1f, 0), value, true);
        Host.Step(5);
        Assert.Equal(energy, gen.PlanetEnergy);
        // The player on top is refilled to 3 exactly when the planet's energy is not negative. In
        // the first case, at -5, it stays at 0.
        Assert.Equal(energy >= 0 ? 3 : 0, ec.CollectedEnergy);
        Assert.Equal(level + 1, Math.Round(Math.Log10(p.ActiveGravity * 4.41)));
    }

    [Fact]
    public void MadeAliveWhenChargedAndFoliageGrowsOneAtATimeOrSnapsOffScreen()
    {
        Cam();
        // Three dead planets with foliage: at the origin, in view; at z 500 and y 500, far outside
        // the camera's 60-unit half height. Only the first two are then charged with player orbs
        // of 10.
        var gens = new[] { Vector3.zero, new Vector3(0, 0, 500), new Vector3(0, 500, 0) }.Select(p =>
        {
            var g = Planet(p, false, typeof(ChargedPlanetCondition));
            g.Foliage = Obj("Foliage", p, 40, typeof(MeshRenderer));
            g.Foliage.transform.parent = g.transform;
            return g;
        }).ToArray();
        Host.Step();
        Shot(new Vector3(0, 20.2f, 0), 10, true);
        Shot(new Vector3(0, 20.2f, 500), 10, true);
        Host.Step();
        // OnMakeAlive is sent to all three, but only the two charged planets become alive and show
        // their foliage.
        foreach (var g in gens) g.SendMessage("OnMakeAlive", SendMessageOptions.DontRequireReceiver);
        Host.Step();
        Assert.Equal(new[] { true, true, false }, gens.Select(g => g.Alive));
        Assert.Equal(new[] { true, true, false }, gens.Select(g => g.Foliage.renderer.enabled));
        Assert.Equal(20, gens[0].PlanetEnergy);
        // One frame after that, the origin planet's foliage is at 0.1 while the charged one at z
        // 500 is still at 0. Eleven frames later both are at full scale 1, and the uncharged
        // planet stays at 0.
        Assert.Equal(new[] { 0.1f, 0, 0 }, gens.Select(g => (float)Math.Round(g.Foliage.transform.localScale.x, 4)));
        Host.Step(11);
        Assert.Equal(new[] { 1f, 1, 0 }, gens.Select(g => g.Foliage.transform.localScale.x));
    }

    [Fact]
    public void PlanetOrbTouchingThePlayerFliesToTheHudButBoostOrbsDoNot()
    {
        Cam();
        var ec = Player(new Vector3(0, 30, 0), 1);
        // The orb prefab gets an EnergyGUI prefab. A collected planet orb then spawns a clone of
        // it, which the test finds as "Gui(Clone)".
        ec.EnergyObj.GetComponent<Energy>().energyGUI = Host.MakePrefab(Make("Gui", Vector3.zero, typeof(EnergyGUI))).GetComponent<EnergyGUI>();
        var gen = Planet(new Vector3(0, 0, 300), true);
        gen.EnergyOrb = ec.EnergyObj;
        gen.EnergyProduced = 2;
        gen.TimeToGenerate = 0.1f;
        Host.Step(6);
        var orb = gen.transform.GetChild(0);
        // The value-2 orb has radius 0.1. Placed 1.05 from the centre of the radius-1 player, it
        // overlaps it.
        orb.position = ec.transform.position + new Vector3(0, 0, 1.05f);
        Host.Step(2);
        var gui = GameObject.Find("Gui(Clone)");
        Assert.False(orb);
        // The pickup is not counted at once: the count stays 1 while the GUI clone moves, and
        // reads 3 (1 + 2) after 20 frames, once the clone is gone.
        Assert.Equal(1, ec.CollectedEnergy);
        Assert.True(gui.transform.position.z < -5);
        Host.Step(20);
        Assert.False(gui);
        Assert.Equal(3, ec.CollectedEnergy);
        Drag(800, 400, 900, 300);
        // A unit-scale boost orb placed 1.4 from the player overlaps it. Thirty frames later the
        // count is only the 2 left after the boost, so boost orbs are not collected.
        ec.transform.position = SpaceObject.Energies.First(e => e.transform.lossyScale.x == 1).transform.position + new Vector3(0, 1.4f, 0);
        Host.Step(30);
        Assert.Equal(2, ec.CollectedEnergy);
        // The sequence plays two bing clips in all.
        Assert.Equal(new[] { ec.bing, ec.bing }, Host.Played(ec.audio));
    }

    [Fact]
    public void SunDrainsAndItsSizeGravityGlowAndIconFollowItsEnergy()
    {
        // With start 10 and shrink time 0.09 s, five 0.02 s frames take the sun to 9. Gravity then
        // reads 100 × 9/20 = 45, and the icon's width 85 × 9/20.
        var sun = Sun(Vector3.zero, 10, 0.09f);
        sun.Gravity = 100;
        sun.MinGravity = 30;
        Host.Step();
        Assert.Equal(5, sun.transform.localScale.x, 4);
        Host.Step(4);
        Assert.Equal(9, sun.CurrentEnergy);
        Assert.Equal(45, sun.Gravity, 3);
        Assert.Equal(0.5f, Glow(sun), 4);
        Assert.Contains(Host.Gui, r => r.Texture == sun.SunTexture && Math.Abs(r.Rect.width - 85 * 9 / 20f) < 1e-3);
        Host.Step(2);
        // The size catches up two frames later: 10 × 9/20 = 4.5.
        Assert.Equal(4.5f, sun.transform.localScale.x, 4);
        Host.Step(20);
        Assert.Equal(5, sun.CurrentEnergy);
        // At energy 5, 100 × 5/20 would be 25, but gravity stops at MinGravity 30.
        Assert.Equal(30, sun.Gravity);
    }

    [Fact]
    public void PlayerTouchingAWinPlanetIsVictory()
    {
        var cam = Cam();
        // The win planet needs its own AudioSource, because WinsThenLoadsMenu listens on it for
        // the woohoo clip.
        var win = Planet(Vector3.zero, true, typeof(AudioSource)).GetComponent<Planet2D>();
        win.WinPlanet = true;
        win.woohoo = Clip("woohoo");
        Player(new Vector3(0, 21, 0), 0);
        Host.Step(5);
        Assert.Contains(Host.Gui, r => r.Text == "VICTORY!");
        // Host.Stops counts one stop on the camera's music.
        Assert.Equal(1, Host.Stops(cam.audio));
        WinsThenLoadsMenu(win.audio, win.woohoo, 140);
    }

    [Fact]
    public void SunReachingGoalIsVictory()
    {
        var cam = Cam();
        // Starting at the goal of 20, the sun wins within ten frames, and the camera music is
        // muted.
        var sun = Sun(Vector3.zero, 20, 0.09f);
        Host.Step(10);
        Assert.Equal(20, sun.CurrentEnergy);
        Assert.Contains(Host.Gui, r => r.Text == "VICTORY!");
        Assert.True(cam.audio.mute);
        WinsThenLoadsMenu(sun.audio, sun.woohoo, 130);
    }

    /// <summary>
    /// Without a last-visited planet, the sun, whether by touch or by draining from 1, lowers
    /// LastLevel from 3 to 2 and loads MainMenu. With one, LastLevel stays 3, nothing loads, and
    /// the player ends 21 from that planet's centre.
    /// </summary>
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void SunEndsTheLevelOrSendsThePlayerBack(bool touch, bool lastPlanet)
    {
        LastLevel = 3;
        Sun(Vector3.zero, touch ? 10 : 1, 0.01f);
        // At y 3 the player is inside the scale-10 sun. At y 100 it is far from it.
        var ec = Player(new Vector3(0, touch ? 3 : 100, 0), 0);
        var planet = Planet(new Vector3(0, 0, 300), true).GetComponent<Planet2D>();
        if (lastPlanet) ec.GetComponent<SpacePlayer2D>().lastVisited = planet;
        Host.Step();
        Assert.Equal(lastPlanet ? 3 : 2, LastLevel);
        Assert.Equal(lastPlanet ? null : "MainMenu", Application.loadedLevelName);
        if (lastPlanet) Assert.Equal(21, (planet.transform.position - ec.transform.position).magnitude, 3);
    }
}
