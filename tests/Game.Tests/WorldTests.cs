/*
 * Checks the space game's level props: nebulae that transport, boost, slow or pull rigidbodies, a
 * rebound obstacle, PathFollower orbits and point paths held by conditions, tutorial prompt zones,
 * the HelperBot that tracks and throws the player, and the Rotate prop. Builders make gravity-free
 * tagged bodies and sphere zones whose radius is half their scale. Every assert reads positions or
 * velocities after a count of 0.02 s host steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    /// <summary>
    /// Gravity off and a preset velocity, so only the zones change how the body moves; the tag is
    /// also its name.
    /// </summary>
    static GameObject Body(string tag, Vector3 pos, Vector3 vel)
    {
        var go = Make(tag, pos, typeof(Rigidbody), typeof(SphereCollider));
        go.tag = tag;
        go.rigidbody.useGravity = false;
        go.rigidbody.velocity = vel;
        return go;
    }

    /// <summary>
    /// Default sphere collider, so radius is half the scale, e.g. scale 10 gives 5; trigger false
    /// makes a solid zone the body touches instead of entering.
    /// </summary>
    static T Zone<T>(Vector3 pos, float scale, bool trigger = true) where T : Component
    {
        var go = Make(typeof(T).Name, pos, typeof(SphereCollider), typeof(T));
        go.transform.localScale = Vector3.one * scale;
        go.collider.isTrigger = trigger;
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Ten across, radius 5; the given tags go into InteractionTags.
    /// </summary>
    static Nebula Neb(NebulaType type, Vector3 pos, params string[] tags)
    {
        var n = Zone<Nebula>(pos, 10);
        n.Type = type;
        n.InteractionTags.AddRange(tags);
        return n;
    }

    /// <summary>
    /// Point on a circle of radius r about (0,5,10) in the y-z plane, at deg from +z toward +y;
    /// e.g. OnRing(90,80) is (0,85,10), and OnRing(0,0) is the centre the bot tests measure from.
    /// </summary>
    static Vector3 OnRing(float deg, float r)
    {
        float a = deg * Mathf.Deg2Rad;
        return new Vector3(0, 5 + r * Mathf.Sin(a), 10 + r * Mathf.Cos(a));
    }

    [Fact]
    public void TransportMovesOnceAndRestoresTrail()
    {
        // The ship enters a, lands at b and must not bounce back; right after the jump its trail
        // time is 0, restored to 5 within 20 steps, in which it moves 20·0.02·10 = 4 units to z
        // 104.
        var a = Neb(NebulaType.Transport, Vector3.zero, "Player");
        var b = Neb(NebulaType.Transport, new Vector3(0, 40, 100), "Player");
        a.Transport_DestinationNebula = b.gameObject;
        b.Transport_DestinationNebula = a.gameObject;
        var ship = Body("Player", new Vector3(3, 0, -8), new Vector3(0, 0, 10));
        var trail = ship.AddComponent<TrailRenderer>();
        for (int i = 0; i < 100 && ship.transform.position.z < 50; i++) Host.Step();
        Near(new Vector3(0, 40, 100), ship.transform.position);
        Assert.Equal(0, trail.time);
        Host.Step(20);
        Assert.Equal(5, trail.time);
        Near(new Vector3(0, 40, 104), ship.transform.position);
    }

    [Theory]
    [InlineData(4f, false, 10f)]
    [InlineData(8f, true, 16f)]
    public void SpeedBoostMultipliesVelocityAndOnlyATaggedBodyUsesItUp(float speed, bool once, float expected)
    {
        // An untagged body crosses the nebula first without using it up; the Player body's z
        // velocity then ends at the expected value, and with OneTimeUse the nebula is destroyed.
        var n = Neb(NebulaType.SpeedBoost, Vector3.zero, "Player");
        n.OneTimeUse = once;
        Body("Untagged", new Vector3(3, 0, -5), new Vector3(0, 0, 50));
        var ship = Body("Player", new Vector3(0, 0, -10), new Vector3(0, 0, speed));
        Host.Step(150);
        Assert.Equal(expected, ship.rigidbody.velocity.z, 3);
        Assert.Equal(once, n == null);
    }

    [Theory]
    [InlineData("Player", 0.9f, 1f)]
    [InlineData("Energy", 20f, 20f)]
    public void GelatinSlowsUntilNearlyStopped(string tag, float min, float max)
    {
        // Both tags are listed, yet the Player body is slowed to about 1 from 20 in 60 steps while
        // the Energy body keeps 20.
        Neb(NebulaType.Gelatin, Vector3.zero, "Player", "Energy");
        var ship = Body(tag, new Vector3(0, 0, -5), new Vector3(0, 0, 20));
        Host.Step(60);
        Assert.InRange(ship.rigidbody.velocity.magnitude, min, max);
    }

    [Fact]
    public void GelatinGoesOnSlowingWhenABodyInsideIsDestroyed()
    {
        // Destroying one body inside must not stop the slowing of the other, which drops to 9..10
        // within five more steps.
        Neb(NebulaType.Gelatin, Vector3.zero, "Player");
        var gone = Body("Player", new Vector3(0, 2, 0), new Vector3(0, 0, 20));
        var ship = Body("Player", new Vector3(0, -2, 0), new Vector3(0, 0, 20));
        Host.Step();
        UnityEngine.Object.Destroy(gone);
        Host.Step(5);
        Assert.InRange(ship.rigidbody.velocity.magnitude, 9, 10);
    }

    [Fact]
    public void EnergyMagnetPullsEnergyAndSlowsWhatIsInside()
    {
        // The Player body inside is slowed below 0.5 while an Energy object 50 away on +z is
        // pulled back faster than 12.
        Neb(NebulaType.EnergyMagnet, Vector3.zero, "Player");
        var ship = Body("Player", new Vector3(0, 0, 2), new Vector3(0, 0, 3));
        var orb = Body("Energy", new Vector3(0, 0, 50), Vector3.zero);
        orb.AddComponent<Energy>();
        Host.Step(30);
        Assert.True(ship.rigidbody.velocity.magnitude < 0.5f);
        Assert.True(orb.rigidbody.velocity.z < -12, orb.rigidbody.velocity.ToString());
    }

    [Fact]
    public void ObstacleReboundPushesBackAgainstVelocity()
    {
        // Solid obstacle; the ship arrives moving +z and down, and after 13 steps must move along
        // -z.
        var rock = Zone<Obstacle>(Vector3.zero, 10, false);
        rock.Type = ObstacleType.Rebound;
        rock.InteractionTags.Add("Player");
        var ship = Body("Player", new Vector3(0, 7, -3), new Vector3(0, -10, 5));
        Host.Step(13);
        Assert.True(ship.rigidbody.velocity.z < -0.5f, ship.rigidbody.velocity.ToString());
    }

    [Fact]
    public void EllipseOrbitsCentreFromPlacedBearing()
    {
        // Orbit radii 40 and 20 about the origin, turned 90 degrees, 2 s = 100 steps per orbit;
        // placed at (0,30,0) it reads (0,40,0) after one step and (0,-40,0) half an orbit later.
        // Scaling the anchor to 11 widens the orbit to radius 50 there, and GetVel must equal the
        // last step's displacement.
        var anchor = Make("Anchor", Vector3.zero);
        var p = Make("Planet", new Vector3(0, 30, 0), typeof(PathFollower)).GetComponent<PathFollower>();
        p.CenterObj = Make("Sun", Vector3.zero).transform;
        p.Radius = new Vector2(40, 20);
        p.OrbitRotation = 90;
        p.TimeToOrbit = 2;
        p.OrbitSizeAnchor = anchor;
        Host.Step(1);
        Near(new Vector3(0, 40, 0), p.transform.position);
        Host.Step(50);
        Near(new Vector3(0, -40, 0), p.transform.position);
        anchor.transform.localScale = Vector3.one * 11;
        var before = p.transform.position;
        Host.Step(1);
        Assert.Equal(50, p.transform.position.magnitude, 0);
        Near(p.transform.position - before, p.GetVel(), 0.001f);
    }

    [Theory]
    [InlineData(true, 6f, 3f)]
    [InlineData(false, 20f, 10f)]
    public void PointPathTurnsAtTheEnd(bool loop, float y, float z)
    {
        // Path 0 → (0,0,10) → (0,20,10); after 15 steps it is near (0,10,10) on the second leg.
        // Twelve steps later a looping path is heading back to the start, (0,6,3) lying on the
        // line from (0,20,10) to 0, while a non-looping one is at the last point.
        var p = Make("Moon", Vector3.zero, typeof(PathFollower)).GetComponent<PathFollower>();
        p.EllipticalPath = false;
        p.Loop = loop;
        p.TimeToOrbit = 0.2f;
        p.Path = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 10), new Vector3(0, 20, 10) };
        Host.Step(15);
        Near(new Vector3(0, 10, 10), p.transform.position, 1.1f);
        Host.Step(12);
        Near(new Vector3(0, y, z), p.transform.position, 1.1f);
    }

    [Fact]
    public void ConditionHoldsPathUntilMet()
    {
        // Both movers have Go false; only the StarPieceCondition one, after OnCollectStarPiece for
        // its TargetSun, starts its one-second, 10-unit path, covering 10·0.02·10 = 2 units in ten
        // steps; the plain Condition never moves.
        var sun = Make("Sun", Vector3.zero);
        Func<Type, PathFollower> mover = t =>
        {
            var p = Make("Mover", Vector3.zero, typeof(PathFollower), t).GetComponent<PathFollower>();
            p.EllipticalPath = p.Go = false;
            p.TimeToOrbit = 1;
            p.Path = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 10) };
            return p;
        };
        var plain = mover(typeof(Condition));
        var star = mover(typeof(StarPieceCondition));
        star.GetComponent<StarPieceCondition>().TargetSun = sun;
        Host.Step(10);
        Assert.Equal(0, star.transform.position.z);
        star.SendMessage("OnCollectStarPiece", new CollectionInfo { Sun = sun, Collected = 1 }, SendMessageOptions.DontRequireReceiver);
        Host.Step(10);
        Assert.Equal(2, star.transform.position.z, 1);
        Assert.Equal(0, plain.transform.position.z);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TutorialZoneShowsPromptWhilePlayerInside(bool trigger)
    {
        // With a trigger the player stands inside at z -3; with a solid zone it rests at -5.5, its
        // 0.5 radius against the radius-5 surface. Only "Jump!", index 1, is drawn, at y 24; after
        // the player leaves, it goes within 45 steps and DestroyAfterReading removes the zone 15
        // steps later.
        var dir = Make("Tutorial", Vector3.zero, typeof(TutorialDirector)).GetComponent<TutorialDirector>();
        dir.TextPrompts = new[] { "Walk", "Jump!" };
        var zone = Zone<TutorialTrigger>(Vector3.zero, 10, trigger);
        zone.messageIndex = 1;
        zone.Tutorial = dir.gameObject;
        zone.DestroyAfterReading = true;
        var player = Body("Player", new Vector3(0, 0, trigger ? -3 : -5.5f), Vector3.zero);
        Host.Step(2);
        var label = Assert.Single(Host.Gui);
        Assert.Equal("Jump!", label.Text);
        Assert.Equal(24, label.Rect.y);
        player.rigidbody.velocity = new Vector3(0, 0, -50);
        Host.Step(45);
        Assert.Empty(Host.Gui);
        Assert.True(zone);
        Host.Step(15);
        Assert.False(zone);
    }

    [Fact]
    public void PromptsAdvanceOnlyFromTheShownOne()
    {
        // Zones 8 apart overlap; the walking player sees A first and B only after A, one label at
        // a time.
        var dir = Make("Tutorial", Vector3.zero, typeof(TutorialDirector)).GetComponent<TutorialDirector>();
        dir.TextPrompts = new[] { "A", "B" };
        for (int i = 0; i < 2; i++)
        {
            var zone = Zone<TutorialTrigger>(new Vector3(0, 0, 8 * i), 10);
            zone.messageIndex = i;
            zone.Tutorial = dir.gameObject;
        }
        Body("Player", new Vector3(0, 0, -2), new Vector3(0, 0, 5));
        Host.Step(60);
        Assert.Equal("A", Assert.Single(Host.Gui).Text);
        Host.Step(30);
        Assert.Equal("B", Assert.Single(Host.Gui).Text);
    }

    static GameObject Player(Vector3 pos)
    {
        // SpacePlayer2D is added but disabled so the body stays where the test puts it.
        var p = Body("Player", pos, Vector3.zero);
        p.AddComponent<SpacePlayer2D>().enabled = false;
        return p;
    }

    static HelperBot Bot()
    {
        // The tests expect the bot on radius 50 about OnRing(0,0) with these system settings.
        var bot = Make("Bot", Vector3.zero, typeof(SphereCollider), typeof(HelperBot)).GetComponent<HelperBot>();
        bot.transform.localScale = Vector3.one * 10;
        bot.SystemSize = new Vector2(50, 50);
        bot.SystemCenter = new Vector2(10, 5);
        return bot;
    }

    [Theory]
    [InlineData(30f, 90f, 45f)]
    [InlineData(150f, 90f, 135f)]
    [InlineData(10f, 260f, -5f)]
    public void HelperBotFollowsPlayerBearingTheShortWay(float from, float to, float expected)
    {
        // The bot first takes the player's bearing on its ring, then turns toward the new bearing
        // the shorter way: 10 to 260 goes down through 0 to -5, since 260 is -100. It faces away
        // from the centre.
        var player = Player(OnRing(from, 80));
        var bot = Bot();
        Host.Step(1);
        Near(OnRing(from, 50), bot.transform.position, 0.5f);
        player.transform.position = OnRing(to, 80);
        Host.Step(50);
        Near(OnRing(expected, 50), bot.transform.position, 0.5f);
        Near((bot.transform.position - OnRing(0, 0)).normalized, bot.transform.forward);
    }

    [Fact]
    public void HelperBotOnAnEllipseReachesThePlayersBearingAndStays()
    {
        // On a 200 by 150 system the bot's direction from the centre reaches bearing 60 and holds
        // there after 200 steps.
        var player = Player(OnRing(22, 300));
        var bot = Bot();
        bot.SystemSize = new Vector2(200, 150);
        Host.Step(1);
        player.transform.position = OnRing(60, 300);
        Host.Step(200);
        Near(OnRing(60, 1) - OnRing(0, 0), (bot.transform.position - OnRing(0, 0)).normalized, 0.01f);
    }

    [Fact]
    public void HelperBotThrowsTouchingPlayerTowardItsPlanet()
    {
        // With its planet disabled and set as closest, the player at bearing 45 moving (0,7,-7)
        // must be thrown toward the planet within three steps; the trigger component is removed
        // but its GameObject remains.
        var planet = Make("Planet", OnRing(0, 0), typeof(Planet2D)).GetComponent<Planet2D>();
        planet.enabled = false;
        var player = Player(OnRing(45, 45));
        player.rigidbody.velocity = new Vector3(0, 7, -7);
        player.GetComponent<SpacePlayer2D>().closestPlanet = planet;
        var zone = Zone<HelperBotTrigger>(player.transform.position, 4);
        zone.Helper = Bot();
        Host.Step(3);
        Near((OnRing(0, 0) - player.transform.position).normalized, player.rigidbody.velocity.normalized, 0.1f);
        Assert.False(zone);
        Assert.NotNull(GameObject.Find("HelperBotTrigger"));
    }

    [Fact]
    public void HelperBotTriggerBringsInItsBotOnThePlayersEntryOnly()
    {
        // An untagged body inside leaves the inactive bot off; moving the player into the zone
        // activates the bot at the zone's bearing, 30, on its ring.
        var zone = Zone<HelperBotTrigger>(OnRing(30, 80), 8);
        var bot = zone.Helper = Bot();
        bot.gameObject.SetActive(false);
        Body("Untagged", OnRing(30, 79), Vector3.zero);
        var player = Player(OnRing(0, 80));
        Host.Step(2);
        Assert.False(bot.gameObject.activeSelf);
        player.transform.position = OnRing(30, 82);
        Host.Step(2);
        Assert.True(bot.gameObject.activeSelf);
        Near(OnRing(30, 50), bot.transform.position, 0.5f);
    }

    [Theory]
    [InlineData(-1f, 5f, 16f)]
    [InlineData(30f, 30f, 30f)]
    public void RotateSpinsAboutAxis(float max, float lo, float hi)
    {
        // Spin about world up keeps up fixed; with Max -1 the angle turned after 50 steps lies
        // between 5 and 16 degrees, with Max 30 it is 30.
        var r = Make("Prop", Vector3.zero, typeof(Rotate)).GetComponent<Rotate>();
        r.Axis = Vector3.up;
        r.Max = max;
        Host.Step(50);
        Near(Vector3.up, r.transform.up);
        float deg = Mathf.Acos(Vector3.Dot(Vector3.forward, r.transform.forward)) * Mathf.Rad2Deg;
        Assert.InRange(deg, lo - 0.1f, hi + 0.1f);
    }

    [Fact]
    public void InactivePropWaitsThenTurnsOnceActivated()
    {
        // While inactive the prop does not turn; with Axis left unset, ten active steps tilt its
        // up away from world up.
        var r = Make("Prop", Vector3.zero, typeof(Rotate)).GetComponent<Rotate>();
        r.Max = 20;
        r.gameObject.SetActive(false);
        Host.Step(10);
        Near(Vector3.up, r.transform.up);
        r.gameObject.SetActive(true);
        Host.Step(10);
        Assert.True(Vector3.Dot(Vector3.up, r.transform.up) < 0.999f);
    }
}
