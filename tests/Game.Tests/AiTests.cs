/*
 * Tests unit state machines and the player, building scenes of planets, rocks and energy orbs and
 * then stepping the host and pressing keys. A unit reports its state through the material on a
 * marker object: Unit fills GUIMats with one material per StateType, named after it, so State()
 * gives the current state as a string. The machine is built either from a unit XML file
 * (StateMachineCreator) or in code (StateMachineInit). Other tests cover the player's walking,
 * jumping and hand-over to AI, planet parenting, level changes on Escape and R, and enemies that
 * freeze the player.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AiTests : GameTest
{
    /// <summary>A unit with a status marker whose GUIMats are named after StateType.</summary>
    static GameObject Unit(Vector3 pos, params Type[] parts)
    {
        // Every unit gets a Rigidbody and a SphereCollider with gravity off, so only forces from
        // the code under test move it.
        var u = Make("Unit", pos, typeof(Rigidbody), typeof(SphereCollider));
        u.rigidbody.useGravity = false;
        foreach (var t in parts) u.AddComponent(t);
        // Every caller passes StateMachine among the parts; without it m is null and the next line
        // throws.
        var m = u.GetComponent<StateMachine>();
        m.GUIState = Make("Marker", pos, typeof(MeshRenderer));
        // Materials are added in the order Enum.GetValues returns, so each name lines up with its
        // StateType, which lets State() compare plain strings.
        foreach (StateType s in Enum.GetValues(typeof(StateType))) m.GUIMats.Add(new Material { name = s.ToString() });
        return u;
    }

    /// <summary>
    /// The name only reflects the machine once it has put a material on the marker, so the tests
    /// step the host before asking.
    /// </summary>
    static string State(GameObject u) { return u.GetComponent<StateMachine>().GUIState.renderer.sharedMaterial.name; }

    /// <summary>The state-machine player from the shipped unit file; planets pull it through its (disabled) SpacePlayer2D.</summary>
    static GameObject Player(Vector3 pos, float mass = 10, float drag = 0)
    {
        var u = Unit(pos, typeof(OnPlanetIndicator), typeof(SpacePlayer2D), typeof(StateMachine), typeof(StateMachineCreator));
        // Scale 2 gives the player a radius of 1 with the default 0.5 collider radius, which the
        // height ranges below rely on.
        u.transform.localScale = Vector3.one * 2;
        u.rigidbody.mass = mass;
        u.rigidbody.drag = drag;
        u.GetComponent<SpacePlayer2D>().enabled = false;
        u.GetComponent<StateMachineCreator>().Filename = "Units/Player.xml";
        return u;
    }

    static GameObject Planet(Vector3 pos, float scale, float gravity, int surfaceEnergy = -1)
    {
        var p = Make("Planet", pos, typeof(SphereCollider), typeof(MeshRenderer), typeof(Planet2D));
        p.transform.localScale = Vector3.one * scale;
        p.tag = "Planet";
        p.layer = 15;
        p.renderer.material = new Material();
        p.GetComponent<Planet2D>().Gravity = gravity;
        // A surfaceEnergy below zero, the default, leaves the planet without an EnergyGenerator;
        // zero or more adds one with that surface energy.
        if (surfaceEnergy >= 0) p.AddComponent<EnergyGenerator>().ChangeSurfaceEnergy(surfaceEnergy);
        return p;
    }

    static GameObject Rock(Vector3 pos)
    {
        // Tagged Planet but with no Planet2D or renderer, the rock acts as the obstacle in the
        // state tests below.
        var r = Make("Rock", pos, typeof(SphereCollider));
        r.transform.localScale = Vector3.one * 4;
        r.tag = "Planet";
        return r;
    }

    static GameObject Orb(Vector3 pos)
    {
        var e = Make("Energy", pos, typeof(SphereCollider), typeof(Energy));
        e.tag = "Energy";
        e.GetComponent<Energy>().DispersalRate = 100;
        return e;
    }

    /// <summary>
    /// Measured centre to centre, so a radius-1 unit resting on a radius-20 planet reads about 21.
    /// </summary>
    static float Height(GameObject u, GameObject planet) { return Vector3.Distance(u.transform.position, planet.transform.position); }

    [Fact]
    public void BuiltInUnitMovesBetweenItsFourStates()
    {
        var u = Unit(Vector3.zero, typeof(StateMachine), typeof(StateMachineCreator));
        u.transform.rotation = Quaternion.Euler(0, 90, 0);
        Host.Step();
        Assert.Equal("PLANET_SEEK", State(u));
        // With nothing to seek, PLANET_SEEK must leave the unit's +x facing unchanged.
        Assert.Equal(Quaternion.Euler(0, 90, 0), u.transform.rotation);

        // The rock at z 15 lies on the line to the orb at z 30, so the unit first collects and
        // then switches to avoidance; removing the rock returns it to collection.
        var rock = Rock(new Vector3(0, 0, 15));
        var orb = Orb(new Vector3(0, 0, 30));
        Host.Step();
        Assert.Equal("ENERGY_COLLECT", State(u));
        Host.Step(2);
        Assert.Equal("OBSTACLE_AVOID", State(u));
        Object.Destroy(rock);
        Host.Step(2);
        Assert.Equal("ENERGY_COLLECT", State(u));

        Object.Destroy(orb);
        // The planet at z 200 has no generator and the one at z -60 has surface energy 10, so the
        // unit seeks the rich one and must arrive within 300 steps, shown as ENERGY_COLLECT within
        // 35 of its centre.
        Planet(new Vector3(0, 0, 200), 10, 1);
        var rich = Planet(new Vector3(0, 0, -60), 10, 1, 10);
        Host.Step();
        Assert.Equal("BOUNTY_SEEK", State(u));
        for (int i = 0; i < 300 && State(u) == "BOUNTY_SEEK"; i++) Host.Step();
        Assert.Equal("ENERGY_COLLECT", State(u));
        Assert.True(Height(u, rich) <= 35);
    }

    [Fact]
    public void ShippedUnitFileStartsUnderPlayerControlAndTSwitchesToAi()
    {
        var u = Player(Vector3.zero);
        Host.Step();
        Assert.Equal("PLAYER_CONTROL", State(u));
        // Each T press toggles between the two states at once, with no step in between.
        Press(KeyCode.T);
        Assert.Equal("AI_PLAYER", State(u));
        Press(KeyCode.T);
        Assert.Equal("PLAYER_CONTROL", State(u));
    }

    [Fact]
    public void UnitFileReadsAttributesNestedTransitionsAndLaterStatesReplaceEarlier()
    {
        string file = Path.GetTempFileName();
        // Initial state 5 has type 2, shown as PLANET_SEEK, and a nested transition of type 1 to
        // id 9. Two states share id 9 and the later one (type 3) must replace the type-0 one, so
        // the orb leads to BOUNTY_SEEK.
        File.WriteAllText(file, "<unit initialState=\"5\" x=\"0\" y=\"0\"><state type=\"0\" id=\"9\"></state>"
            + "<state type=\"2\" id=\"5\"><transition><type>1</type><id>9</id></transition></state>"
            + "<state type=\"3\" id=\"9\"></state></unit>");
        var u = Unit(Vector3.zero, typeof(StateMachine), typeof(StateMachineCreator));
        u.GetComponent<StateMachineCreator>().Filename = file;
        Host.Step();
        Assert.Equal("PLANET_SEEK", State(u));
        Orb(new Vector3(0, 0, 30));
        Host.Step();
        Assert.Equal("BOUNTY_SEEK", State(u));
    }

    [Fact]
    public void StateMachineInitRunsItsThreeStates()
    {
        // Same rock-and-orb scene as the built-in unit, but the states come from StateMachineInit
        // instead of a file.
        var u = Unit(Vector3.zero, typeof(StateMachine), typeof(StateMachineInit));
        Rock(new Vector3(0, 0, 15));
        Orb(new Vector3(0, 0, 30));
        Host.Step();
        Assert.Equal("ENERGY_COLLECT", State(u));
        Host.Step(2);
        Assert.Equal("OBSTACLE_AVOID", State(u));
    }

    [Fact]
    public void UnitsGoBackToPlanetSeekingWhenTheirOrbDisperses()
    {
        Planet(new Vector3(0, 0, 100), 4, 1);
        Planet(new Vector3(0, 0, 150), 4, 1);
        // One unit per builder: StateMachineCreator at y -30 and StateMachineInit at y 30 (60k -
        // 30), so their paths stay apart.
        var us = new[] { typeof(StateMachineCreator), typeof(StateMachineInit) }.Select((t, k) => Unit(new Vector3(0, 60 * k - 30, 0), typeof(StateMachine), t)).ToArray();
        // Each orb sits 10 behind its unit, and a DispersalRate of 0.1 lets it disperse during the
        // 60 steps.
        foreach (var u in us) Orb(u.transform.position + new Vector3(0, 0, -10)).GetComponent<Energy>().DispersalRate = 0.1f;
        var seen = new[] { "", "" };
        for (int i = 0; i < 60; i++)
        {
            Host.Step();
            // A state is appended only when it differs from the last one recorded, so seen holds
            // the sequence of changes, each followed by a space.
            for (int k = 0; k < 2; k++) if (!seen[k].EndsWith(State(us[k]) + " ")) seen[k] += State(us[k]) + " ";
        }
        foreach (var k in new[] { 0, 1 })
        {
            // Exactly one change is expected: collecting, then seeking the planets ahead at +z.
            Assert.Equal("ENERGY_COLLECT PLANET_SEEK ", seen[k]);
            Assert.True(us[k].rigidbody.velocity.z > 0);
        }
    }

    [Fact]
    public void PlanetSeekSkipsThePlanetItJustReached()
    {
        Planet(Vector3.zero, 4, 1);
        Planet(new Vector3(0, 0, 60), 4, 1);
        // Starting at z 10 beside the planet at the origin, the unit must head for the one at z 60
        // instead.
        var u = Unit(new Vector3(0, 0, 10), typeof(StateMachine), typeof(StateMachineCreator));
        Host.Step(10);
        Assert.True(u.rigidbody.velocity.z > 0);
    }

    [Fact]
    public void PlayerWalksJumpsAndHandsOverToAi()
    {
        var planet = Planet(Vector3.zero, 40, 50, 0);
        // The planet has radius 20, gravity 50 and zero surface energy; the player starts 0.5
        // above its resting height of 21 and settles within 20 steps.
        var u = Player(new Vector3(0, 21.5f, 0));
        Host.Step(20);
        Key(KeyCode.D, true);
        Host.Step(25);
        Key(KeyCode.D, false);
        // Holding D for 25 steps must walk the player towards +z while keeping it on the surface.
        Assert.True(u.transform.position.z > 0.5f);
        Assert.InRange(Height(u, planet), 20.9f, 21.1f);

        Key(KeyCode.Space, true);
        Host.Step(10);
        Key(KeyCode.Space, false);
        Assert.True(Height(u, planet) > 21.5f);

        // Sixty steps let it land before the hand-over; the AI must then move it along the
        // surface.
        Host.Step(60);
        Press(KeyCode.T);
        Assert.Equal("AI_PLAYER", State(u));
        float z = u.transform.position.z;
        Host.Step(20);
        Assert.NotEqual(z, u.transform.position.z);
        Assert.InRange(Height(u, planet), 20.9f, 21.1f);
    }

    [Fact]
    public void PlayerFlyingOffItsPlanetLeavesIt()
    {
        var planet = Planet(Vector3.zero, 40, 50, 0);
        var u = Player(new Vector3(0, 21.5f, 0));
        Host.Step(20);
        // Landing parents the player to the planet's transform; moving it 20 above the surface
        // clears that parent within one step.
        Assert.Same(planet.transform, u.transform.parent);
        u.transform.position = new Vector3(0, 40, 0);
        Host.Step();
        Assert.Null(u.transform.parent);
    }

    [Theory]
    [InlineData(KeyCode.R, "Play", 2)]
    [InlineData(KeyCode.Escape, "MainMenu", 1)]
    public void EscapeGoesBackToMenuAndRReloads(KeyCode key, string level, int lastLevel)
    {
        Host.AddLevel("Play", () => Player(Vector3.zero));
        Host.AddLevel("MainMenu", () => { });
        Host.LoadFirstLevel();
        // LastLevel is set after the first level loads; R keeps it at 2, while Escape to the menu
        // leaves it at 1.
        PlayerPrefs.SetInt(MenuGUI.LastLevel, 2);
        Host.Step();
        var old = GameObject.Find("Unit");
        Key(key, true);
        Host.Step();
        // old == null uses the engine's null check for destroyed objects, so the unit from the old
        // level must be gone.
        Assert.True(old == null);
        Assert.Equal(level, Application.loadedLevelName);
        Assert.Equal(lastLevel, PlayerPrefs.GetInt(MenuGUI.LastLevel, 0));
    }

    [Fact]
    public void AiJumpsToARicherPlanetOverheadAndLands()
    {
        Planet(Vector3.zero, 40, 50, 0);
        var rich = Planet(new Vector3(0, 50, 0), 10, 20, 5);
        // Player mass 1 and drag 5; the planet overhead at y 50 has radius 5 and surface energy 5,
        // against zero on the home planet.
        var u = Player(new Vector3(0, 21.5f, 0), 1, 5);
        Host.Step(10);
        Press(KeyCode.T);
        for (int i = 0; i < 20 && State(u) != "AI_JUMP"; i++) Host.Step();
        Assert.Equal("AI_JUMP", State(u));
        for (int i = 0; i < 200 && State(u) == "AI_JUMP"; i++) Host.Step();
        Assert.Equal("AI_PLAYER", State(u));
        // Below 7 from its centre means the player ended on the rich planet, whose surface plus
        // the player's radius lies at 6.
        Assert.True(Height(u, rich) < 7);
    }

    [Theory]
    [InlineData(false, "PLAYER_CONTROL")]
    [InlineData(true, "AI_PLAYER")]
    public void NearEnemyFreezesUntilGoneThenReturns(bool ai, string back)
    {
        var u = Player(Vector3.zero);
        Host.Step();
        if (ai) Press(KeyCode.T);
        var enemy = Make("Enemy", new Vector3(0, 10, 0), typeof(Rigidbody), typeof(HunterHelper));
        enemy.rigidbody.useGravity = false;
        Host.Step(3);
        Assert.Equal("DERP_AROUND", State(u));
        // Near the enemy the player is frozen: its velocity is exactly zero.
        Assert.Equal(Vector3.zero, u.rigidbody.velocity);
        Object.Destroy(enemy);
        Host.Step(2);
        // Destroying the enemy restores the earlier state: player control, or AI after T.
        Assert.Equal(back, State(u));
    }

    [Fact]
    public void PlanetPullsEnemiesAndTellsTheirIndicator()
    {
        var planet = Planet(Vector3.zero, 40, 100);
        var enemy = Make("Enemy", new Vector3(0, 30, 0), typeof(Rigidbody), typeof(SphereCollider), typeof(OnPlanetIndicator), typeof(HunterHelper));
        enemy.transform.localScale = Vector3.one * 2;
        enemy.rigidbody.useGravity = false;
        var indicator = enemy.GetComponent<OnPlanetIndicator>();
        Host.Step();
        // One step assigns the planet to the indicator before the enemy has reached it.
        Assert.Same(planet.GetComponent<Planet2D>(), indicator.getPlanet());
        Assert.False(indicator.OnPlanet());
        Host.Step(100);
        Assert.True(indicator.OnPlanet());
        Assert.True(indicator.OnPlanetSurface());
        // At 23.5 the radius-1 enemy has a 1.5 gap above the radius-20 surface: still on the
        // planet, but no longer on its surface.
        enemy.transform.position = new Vector3(0, 23.5f, 0);
        Host.Step();
        Assert.True(indicator.OnPlanet());
        Assert.False(indicator.OnPlanetSurface());
    }
}
