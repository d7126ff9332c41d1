/*
 * Tests enemy behaviour: a guard (NewEnemy) that orbits an ellipse, chases energy and pushes the
 * player with a force field; an EnergyHunter that roams between planets and eats orbs; a
 * PlanetDweller that walks its planet and jumps across; and the frame animation of
 * EnemyParticleScript. Each scene is built from Body, which places and scales a named object,
 * turns off rigidbody gravity and gives its renderer a material named after it. The tests then
 * step the host and check positions, velocities, materials, audio counts and the
 * SpaceObject.Enemies and Player entries.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
    static GameObject Body(string name, Vector3 pos, float scale, params Type[] parts)
    {
        var go = Make(name, pos, parts);
        go.transform.localScale = Vector3.one * scale;
        // Gravity is switched off only when a Rigidbody is among the parts; the renderer's
        // material takes the object's name so tests can read it back.
        if (go.rigidbody) go.rigidbody.useGravity = false;
        if (go.renderer) go.renderer.material = new Material { name = name };
        return go;
    }

    static GameObject Planet(Vector3 pos, float scale, float gravity)
    {
        // Every planet here carries an EnergyGenerator, left as it is unless a test changes it.
        var p = Body("Planet", pos, scale, typeof(SphereCollider), typeof(MeshRenderer), typeof(Planet2D), typeof(EnergyGenerator));
        p.tag = "Planet";
        p.GetComponent<Planet2D>().Gravity = gravity;
        return p;
    }

    static GameObject Player(Vector3 pos)
    {
        var p = Body("Player", pos, 2, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Animator), typeof(SpacePlayer2D));
        p.tag = "Player";
        return p;
    }

    static GameObject Orb(Vector3 pos, bool loose = true)
    {
        var e = Body("Energy", pos, 1, typeof(SphereCollider), typeof(Energy));
        // A loose orb gets a gravity-free Rigidbody so its velocity can be asserted; a fixed orb
        // has none.
        if (loose) e.AddComponent<Rigidbody>().useGravity = false;
        e.tag = "Energy";
        e.GetComponent<Energy>().DispersalRate = 100;
        return e;
    }

    static NewEnemy Guard(Vector3 pos, Transform center)
    {
        // The force field starts inactive and the OrbitTarget marker at the guard; the clip is
        // named so Host.Played can be checked for it.
        var g = Body("Guard", pos, 1, typeof(AudioSource), typeof(NewEnemy)).GetComponent<NewEnemy>();
        g.GuardObj = center;
        g.ForceField = Body("Field", pos, 1);
        g.ForceField.SetActive(false);
        g.OrbitTarget = Body("Mark", pos, 1);
        g.sound = new AudioClip { name = "hum" };
        return g;
    }

    [Theory]
    [InlineData(false, 40)]
    [InlineData(true, -40)]
    public void GuardOrbitsItsEllipseOnceEveryTimeToOrbit(bool counterClockwise, float quarterY)
    {
        Player(new Vector3(0, 500, 0));
        var g = Guard(new Vector3(0, 0, 30), Body("Center", Vector3.zero, 1).transform);
        g.Radius = new Vector2(40, 20);
        g.OrbitRotation = 90;
        g.TimeToOrbit = 2;
        g.CounterClockwise = counterClockwise;
        Host.Step();
        // The first step puts the guard on the ellipse; with OrbitRotation 90 the radius of 20
        // lies along z and 40 along y, so it starts at z 20.
        Near(new Vector3(0, 0, 20), g.transform.position);
        // TimeToOrbit 2 spans 100 steps here: 25 steps reach the quarter at y 40, or y -40 when
        // counterclockwise, and 75 more close the ellipse.
        Host.Step(25);
        Near(new Vector3(0, quarterY, 0), g.transform.position);
        Host.Step(75);
        Near(new Vector3(0, 0, 20), g.transform.position);
        Assert.Equal(g.transform.position, g.OrbitTarget.transform.position);
    }

    [Fact]
    public void GuardStartsAtTheBearingOfAPointLeftOfTheCentre()
    {
        Player(new Vector3(0, 500, 0));
        // The guard at (0, 10, 90) lies 45 degrees up and towards -z from the centre at (0, 0,
        // 100); radius 20 on that bearing gives 20 cos 45 = 14.142, so y 14.142 and z 100 - 14.142
        // = 85.858.
        var g = Guard(new Vector3(0, 10, 90), Body("Center", new Vector3(0, 0, 100), 1).transform);
        g.Radius = new Vector2(20, 20);
        Host.Step();
        Near(new Vector3(0, 14.142f, 85.858f), g.transform.position);
    }

    [Fact]
    public void GuardChasesEnergyThenReturnsToOrbit()
    {
        Player(new Vector3(0, 500, 0));
        // No centre, radius 20 and TimeToOrbit 1000 keep the orbit nearly still, while ChaseSpeed
        // 1 takes the guard from z 20 to z 26 in six steps towards the fixed orb at z 30.
        var g = Guard(new Vector3(0, 0, 20), null);
        g.Radius = new Vector2(20, 20);
        g.TimeToOrbit = 1000;
        g.ChaseSpeed = 1;
        var orb = Orb(new Vector3(0, 0, 30), false);
        Host.Step(6);
        Near(new Vector3(0, 0, 26), g.transform.position);
        // Meanwhile the orbit marker stays on the orbit instead of following the chase.
        Assert.True(g.OrbitTarget.transform.position.z < 20.01f);
        Object.Destroy(orb);
        Host.Step(3);
        // Once the orb is gone the guard eases back, still past z 23 three steps on, and sits
        // exactly on the marker ten steps later.
        Assert.True(g.transform.position.z > 23);
        Host.Step(10);
        Assert.Equal(g.OrbitTarget.transform.position, g.transform.position);
    }

    [Fact]
    public void GuardPushesThePlayerAwayWithItsForceField()
    {
        var player = Player(new Vector3(0, 15, 0));
        // Kinematic at first, so the player stays 15 above the guard while the field switches on.
        player.rigidbody.isKinematic = true;
        var g = Guard(Vector3.zero, null);
        g.PlanetGuard = false;
        Host.Step();
        Assert.True(g.ForceField.activeSelf);
        // The field is scaled to 7.5 on each axis and the hum is played.
        Assert.Equal(Vector3.one * 7.5f, g.ForceField.transform.localScale);
        Assert.Contains(g.sound, Host.Played(g.audio));
        player.rigidbody.isKinematic = false;
        Host.Step(2);
        Assert.True(player.rigidbody.velocity.y > 0);
        // Still a single play after more steps in range, so the sound is not restarted each step.
        Assert.Single(Host.Played(g.audio));

        player.transform.position = new Vector3(0, 25, 0);
        player.rigidbody.isKinematic = true;
        // At y 25 the player is out of range: the field goes off and the audio is stopped once
        // more.
        int stops = Host.Stops(g.audio);
        Host.Step();
        Assert.False(g.ForceField.activeSelf);
        Assert.Equal(stops + 1, Host.Stops(g.audio));
    }

    static EnergyHunter Hunter(Vector3 pos)
    {
        var h = Body("Hunter", pos, 1, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(EnergyHunter), typeof(HunterHelper)).GetComponent<EnergyHunter>();
        h.IdleMat = new Material { name = "Idle" };
        h.ChaseMat = new Material { name = "Chase" };
        return h;
    }

    [Fact]
    public void HunterRoamsChasesAndEatsEnergyAtCappedSpeed()
    {
        Planet(new Vector3(0, 0, 100), 10, 1);
        var h = Hunter(Vector3.zero);
        Host.Step(30);
        // After 30 steps the hunter is in SpaceObject.Enemies and heads for the planet at z 100 at
        // a speed capped just under 15.
        Assert.Contains(h.gameObject, SpaceObject.Enemies);
        Assert.True(h.rigidbody.velocity.z > 0);
        Assert.InRange(h.rigidbody.velocity.magnitude, 14.9f, 15.001f);
        Assert.Equal("Idle", h.renderer.sharedMaterial.name);

        // An orb 20 above switches it to chasing, and the orb itself is drawn down towards the
        // hunter.
        var orb = Orb(h.transform.position + new Vector3(0, 20, 0));
        Host.Step(3);
        Assert.Equal("Chase", h.renderer.sharedMaterial.name);
        Assert.True(orb.rigidbody.velocity.y < 0);
        for (int i = 0; i < 100 && orb != null; i++) Host.Step();
        // One step after the orb is gone, the hunter shows Idle again.
        Host.Step();
        Assert.True(orb == null);
        Assert.Equal("Idle", h.renderer.sharedMaterial.name);

        Object.Destroy(h.gameObject);
        // Destroying the hunter empties Enemies after one step.
        Host.Step();
        Assert.Empty(SpaceObject.Enemies);
    }

    [Fact]
    public void HunterWithNoPlanetWaitsIdle()
    {
        var h = Hunter(Vector3.zero);
        Host.Step(3);
        // With no planet to head for, the hunter stays still.
        Assert.Equal(Vector3.zero, h.rigidbody.velocity);
    }

    [Theory]
    [InlineData(10)]
    [InlineData(0)]
    public void HunterMovesOnFromAPlanetItReachedOrTouched(float arriveDistance)
    {
        Planet(new Vector3(0, 0, 20), 4, 1);
        Planet(new Vector3(0, 0, -40), 4, 1);
        var h = Hunter(Vector3.zero);
        // ArriveDistance 10 lets it count the planet at z 20 as reached from a distance, 0 only on
        // contact; either way it must move on to the planet at z -40.
        h.ArriveDistance = arriveDistance;
        Host.Step(150);
        Assert.True(h.transform.position.z < 0);
    }

    static PlanetDweller Dweller(Vector3 pos)
    {
        var d = Body("Dweller", pos, 2, typeof(Rigidbody), typeof(SphereCollider), typeof(Animator), typeof(PlanetDweller));
        // Layer 8, plus a trigger collider of radius 3 beside the solid one.
        d.layer = 8;
        var trigger = d.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 3;
        return d.GetComponent<PlanetDweller>();
    }

    [Theory]
    [InlineData("", true)]
    [InlineData("generating", false)]
    [InlineData("untagged", false)]
    [InlineData("far", false)]
    [InlineData("left", false)]
    public void DwellerWalksItsPlanetAndJumpsAcross(string block, bool jumps)
    {
        var home = Planet(Vector3.zero, 40, 100);
        var above = Planet(new Vector3(0, 50, 0), 10, 1);
        // Home has radius 20 and gravity 100, and the dweller starts just above its resting height
        // of 21; the upper planet's centre is at y 50, its surface at 45.
        var d = Dweller(new Vector3(0, 21.01f, 0));
        Player(new Vector3(0, 0, 500)).rigidbody.isKinematic = true;
        // Each blocking case removes one condition for the jump: home alive with zero energy,
        // target not tagged Planet, JumpRange 20 too short for the gap, or the target already set
        // as prevPlanet.
        if (block == "generating") { home.GetComponent<EnergyGenerator>().Alive = true; home.GetComponent<EnergyGenerator>().PlanetEnergy = 0; }
        if (block == "untagged") above.tag = "Untagged";
        if (block == "far") d.JumpRange = 20;
        if (block == "left") d.prevPlanet = above;
        // Without a jump, five steps leave a walking speed near 1.6, four gains of 100/250 = 0.4.
        Host.Step(5);
        Assert.Contains(d.gameObject, SpaceObject.Enemies);
        Assert.True(d.transform.position.z > 0);
        // walking gains Gravity/250 per step; the jump goes up the ray and reaches the other planet
        if (!jumps) Assert.InRange(d.rigidbody.velocity.magnitude, 1.5f, 1.7f);
        // Within 6.5 of the upper planet's centre means on it: its radius of 5 plus the dweller's
        // 1.
        for (int i = 0; i < 50 && Vector3.Distance(d.transform.position, above.transform.position) > 6.5f; i++) Host.Step();
        Assert.Equal(jumps, Vector3.Distance(d.transform.position, above.transform.position) < 6.5f);
    }

    [Fact]
    public void DwellerMadeAfterThePlayerIsNotThePlayer()
    {
        Planet(Vector3.zero, 40, 100);
        // The player at y 25 is created before the dweller, and a TabletInput object is present.
        var p = Player(new Vector3(0, 25, 0));
        Dweller(new Vector3(0, -21.01f, 0));
        Make("Controls", Vector3.zero, typeof(TabletInput));
        Host.Step(40);
        // SpaceObject.Player must still name this player, and after 40 steps it rests on the
        // surface.
        Assert.Same(p, SpaceObject.Player);
        Assert.True(p.GetComponent<SpacePlayer2D>().OnPlanetSurface());
    }

    [Fact]
    public void DwellerEatsEnergyTurnsAtThePlayerAndJumpsAtLooseEnergy()
    {
        var home = Planet(Vector3.zero, 40, 100);
        var d = Dweller(new Vector3(0, 21.01f, 0));
        // A kinematic player stands on the surface 3 ahead along z.
        Player(new Vector3(0, 21, 3)).rigidbody.isKinematic = true;
        Host.Step();
        var onPlanet = Orb(new Vector3(0, 22, 0), false);
        // An orb parented to the planet just above the dweller must be eaten within one step.
        onPlanet.transform.parent = home.transform;
        Host.Step();
        Assert.True(onPlanet == null);
        Host.Step(20);
        // Twenty steps later the dweller is moving towards -z, away from the player's side.
        Assert.True(d.rigidbody.velocity.z < 0);

        // A loose orb 4 above makes it leap at over 40 within two steps.
        Orb(d.transform.position + new Vector3(0, 4, 0));
        Host.Step(2);
        Assert.True(d.rigidbody.velocity.magnitude > 40);
    }

    [Fact]
    public void ParticleShowsOneFrameAtATimeAndFlipsFacingLeft()
    {
        var p = Body("Particle", Vector3.zero, 1, typeof(EnemyParticleScript)).GetComponent<EnemyParticleScript>();
        // Three frames (things) at 0.09 per frame (SPF) over four child renderers, all hidden at
        // first.
        p.things = 3;
        p.SPF = 0.09f;
        var frames = new Renderer[4];
        for (int i = 0; i < 4; i++)
        {
            frames[i] = Body("Frame" + i, Vector3.zero, 1, typeof(MeshRenderer)).renderer;
            frames[i].transform.parent = p.transform;
            frames[i].enabled = false;
        }
        Func<string> shown = () => string.Concat(Array.ConvertAll(frames, r => r.enabled ? 1 : 0));
        Host.Step(5);
        // Five steps in only the second renderer shows; fifteen steps in, the first shows again
        // rather than the fourth, and the particle faces +x.
        Assert.Equal("0100", shown());
        Host.Step(10);
        Assert.Equal("1000", shown());
        Assert.True(p.transform.right.x > 0.99f);

        // After being turned 180 degrees about y and moved to local z 3, one step turns it back to
        // face +x and mirrors its local z to -3.
        p.transform.rotation = Quaternion.Euler(0, 180, 0);
        p.transform.localPosition = new Vector3(0, 0, 3);
        Host.Step();
        Assert.True(p.transform.right.x > 0.99f);
        Assert.Equal(-3, p.transform.localPosition.z, 3);
    }
}
