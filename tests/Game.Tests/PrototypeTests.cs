/*
 * Drives the walking Player and its GameCamera and camera points, then the space prototype's
 * SpacePlayer, Planet and SpaceCam, through simulated keys, mouse input and fixed steps of the
 * GameTest host. After each step it asserts velocities, rotations and camera placements. Builders
 * make a fresh rig for each test: Walker links player and camera both ways, Scene adds trigger
 * points around the walker, and Flyer, World and Cam assemble the space rig. Several expected
 * numbers assume a 0.02 s physics step, which the asserts multiply by.
 */
using System;
using UnityEngine;
using Xunit;

public class PrototypeTests : GameTest
{
    /// <summary>
    /// Camera points on three sides of the origin where the walker stands; the camera tests expect
    /// a placed camera to face the origin, e.g. from Points[2] it looks along +z.
    /// </summary>
    static readonly Vector3[] Points = { new Vector3(0, 0, 5), new Vector3(5, 0, 0), new Vector3(0, 0, -5) };

    /// <summary>
    /// Gravity is off so only the Player's own input changes its velocity; the camera gets the
    /// player and the player gets the camera, and both links are set before the first step.
    /// </summary>
    static Player Walker(out GameCamera cam)
    {
        var go = Make("Player", Vector3.zero, typeof(Rigidbody), typeof(SphereCollider), typeof(Player));
        go.rigidbody.useGravity = false;
        var c = Make("Camera", Vector3.zero, typeof(Camera), typeof(GameCamera));
        cam = c.GetComponent<GameCamera>();
        cam.Player = go;
        go.GetComponent<Player>().Cam = c.camera;
        return go.GetComponent<Player>();
    }

    /// <summary>The walker inside three camera points, in first person.</summary>
    static GameCamera Scene()
    {
        GameCamera cam;
        Walker(out cam);
        // Each point is a trigger sphere scaled by 12, radius 6 with the default 0.5, so the
        // walker at distance 5 is inside all three.
        foreach (var pt in Points)
        {
            var t = Make("Point", pt, typeof(SphereCollider), typeof(CameraPoint));
            t.transform.localScale = Vector3.one * 12;
            t.collider.isTrigger = true;
        }
        // Three steps let the points reach the camera before any test presses keys.
        Host.Step(3);
        return cam;
    }

    static SpacePlayer Flyer(Vector3 pos)
    {
        var go = Make("Player", pos, typeof(Rigidbody), typeof(SpacePlayer));
        go.rigidbody.useGravity = false;
        return go.GetComponent<SpacePlayer>();
    }

    /// <summary>
    /// Scale sets the planet's size for the collider tests, e.g. scale 40 with a default sphere
    /// collider gives radius 20.
    /// </summary>
    static Planet World(SpacePlayer p, Vector3 pos, float gravity, float scale = 1)
    {
        var w = Make("Planet", pos, typeof(Planet)).GetComponent<Planet>();
        w.transform.localScale = Vector3.one * scale;
        w.Gravity = gravity;
        w.Player = p.gameObject;
        return w;
    }

    static SpaceCam Cam(SpacePlayer p)
    {
        var c = Make("Cam", Vector3.zero, typeof(SpaceCam)).GetComponent<SpaceCam>();
        c.transform.parent = p.transform;
        // The same offset is the starting local position and the value resets restore; its length,
        // sqrt(5²+10²) = sqrt(125), is what orbiting must keep.
        c.transform.localPosition = c.DistanceFromPlayer = new Vector3(0, 5, -10);
        c.TargetPlayer = p.gameObject;
        return c;
    }

    /// <summary>
    /// Maps Euler angles from 0..360 to -180..180 so small negative turns compare directly, e.g.
    /// 358 becomes -2.
    /// </summary>
    static float Signed(float angle) { return angle > 180 ? angle - 360 : angle; }

    /// <summary>
    /// The walker faces yaw 90, so its forward is world +x: W and S give ±5 on x, Q and E ±5 on z,
    /// and A and D turn it 5 degrees in one step without moving it.
    /// </summary>
    [Theory]
    [InlineData(KeyCode.W, 5, 0, 90)]
    [InlineData(KeyCode.S, -5, 0, 90)]
    [InlineData(KeyCode.Q, 0, 5, 90)]
    [InlineData(KeyCode.E, 0, -5, 90)]
    [InlineData(KeyCode.A, 0, 0, 85)]
    [InlineData(KeyCode.D, 0, 0, 95)]
    public void PlayerKeysMoveAlongItsOwnAxesAndTurn(KeyCode key, float vx, float vz, float yaw)
    {
        var p = Walker(out _);
        p.transform.rotation = Quaternion.Euler(0, 90, 0);
        Key(key, true);
        Host.Step();
        Assert.Equal(new Vector3(vx, 0, vz), p.rigidbody.velocity);
        Assert.Equal(yaw, p.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void PlayerJumpsOncePerPressAndThrustStopsAtCap()
    {
        var p = Walker(out _);
        // Holding Space for three steps lifts y velocity to 10 and sets scene gravity to 30 times
        // normal; a release and a fresh press leave y at 10.
        Key(KeyCode.Space, true);
        Host.Step(3);
        Assert.Equal(new Vector3(0, -9.81f * 30, 0), Physics.gravity);
        Assert.Equal(10, p.rigidbody.velocity.y);
        Key(KeyCode.Space, false);
        Host.Step();
        Press(KeyCode.Space);
        Assert.Equal(10, p.rigidbody.velocity.y);
        // A second Player must leave gravity at 30 times normal rather than scaling it again.
        Make("Second", Vector3.zero, typeof(Rigidbody), typeof(Player));
        Host.Step();
        Assert.Equal(new Vector3(0, -9.81f * 30, 0), Physics.gravity);
        // The test expects z velocity 100 after W is held for 30 steps.
        Key(KeyCode.W, true);
        Host.Step(30);
        Assert.Equal(100, p.rigidbody.velocity.z);
    }

    [Fact]
    public void CameraPointsRegisterOnceAndBSwitchesPerspective()
    {
        // The camera starts as a child of the player at FirstPersonPos; B detaches it and puts it
        // on Points[2] facing the player, and a second B reattaches it.
        var cam = Scene();
        Assert.Equal("Player", cam.transform.parent.name);
        Assert.Equal(cam.FirstPersonPos, cam.transform.localPosition);
        Press(KeyCode.B);
        Host.Step(5);
        Assert.Null(cam.transform.parent);
        Assert.Equal(Points[2], cam.transform.position);
        Assert.Equal(Vector3.forward, cam.transform.forward);
        Press(KeyCode.B);
        Assert.Equal("Player", cam.transform.parent.name);
        Assert.Equal(cam.FirstPersonPos, cam.transform.localPosition);
    }

    [Fact]
    public void Keypad0AndReturnStepThroughPositionsOnRelease()
    {
        // Holding Return leaves the camera on Points[2]; on release it moves forward, wrapping to
        // Points[0]. Keypad0 presses go the other way, 0 to 2 to 1, where the camera faces -x
        // toward the origin.
        var cam = Scene();
        Press(KeyCode.B);
        Key(KeyCode.Return, true);
        Host.Step();
        Assert.Equal(Points[2], cam.transform.position);
        Key(KeyCode.Return, false);
        Host.Step();
        Assert.Equal(Points[0], cam.transform.position);
        Press(KeyCode.Keypad0);
        Assert.Equal(Points[2], cam.transform.position);
        Press(KeyCode.Keypad0);
        Assert.Equal(Points[1], cam.transform.position);
        Assert.Equal(-Vector3.right, cam.transform.forward);
    }

    [Fact]
    public void ArrowsTurnTheCameraAndRightShiftResets()
    {
        // In first person the arrows leave the local rotation alone; after B, one step with left
        // and up held gives -2 pitch and -2 yaw after Signed, and RightShift zeroes both.
        var cam = Scene();
        Key(KeyCode.LeftArrow, true);
        Host.Step();
        Assert.Equal(Vector3.zero, cam.transform.localEulerAngles);
        Key(KeyCode.LeftArrow, false);
        Press(KeyCode.B);
        Key(KeyCode.LeftArrow, true);
        Key(KeyCode.UpArrow, true);
        Host.Step();
        Assert.Equal(new Vector3(-2, -2, 0), new Vector3(Signed(cam.transform.eulerAngles.x), Signed(cam.transform.eulerAngles.y), 0));
        Key(KeyCode.RightShift, true);
        Host.Step();
        Assert.Equal(Vector3.zero, cam.transform.eulerAngles);
    }

    /// <summary>
    /// The asserted y velocity is one 0.02 s step of pull toward the planet below, for either sign
    /// of gravity. The pulls 0.625 at d=40 and 0.4 at d=50 both equal 10·100/d²; the weaker one
    /// acts, and the planet stays closestPlanet, only when it was already closest.
    /// </summary>
    [Theory]
    [InlineData(10, 40, false, 0.625f)]
    [InlineData(-10, 40, false, 0.625f)]
    [InlineData(10, 50, false, 0f)]
    [InlineData(10, 50, true, 0.4f)]
    public void PlanetPullsAboveHalfOrWhenClosest(float gravity, float d, bool closest, float pull)
    {
        var p = Flyer(new Vector3(0, d, 0));
        var w = World(p, Vector3.zero, gravity);
        if (closest) p.closestPlanet = w;
        Host.Step();
        Assert.Equal(-pull * 0.02f, p.rigidbody.velocity.y, 5);
        Assert.Equal(pull > 0 ? w : null, p.closestPlanet);
    }

    [Theory]
    [InlineData(10, 30, "B")]
    [InlineData(10, 10, "A")]
    public void SpacePlayerKeepsTheStrongerPlanet(float gravityA, float gravityB, string picked)
    {
        // Planets sit 30 units either side; gravity 30 beats 10 so B is kept, while at equal
        // gravity A, created first, is kept.
        var p = Flyer(Vector3.zero);
        World(p, new Vector3(0, 0, -30), gravityA).name = "A";
        World(p, new Vector3(0, 0, 30), gravityB).name = "B";
        Host.Step(5);
        Assert.Equal(picked, p.closestPlanet.name);
    }

    [Fact]
    public void SpacePlayerThrustsJumpsOnceFacesMotionAndStopsOnC()
    {
        // A W press gives z velocity 5 at once and three steps of Space add y 10; the flyer turns
        // to face its velocity, and C zeroes velocity but keeps the last facing.
        var p = Flyer(Vector3.zero);
        Press(KeyCode.W);
        Assert.Equal(new Vector3(0, 0, 5), p.rigidbody.velocity);
        Key(KeyCode.Space, true);
        Host.Step(3);
        Assert.Equal(new Vector3(0, 10, 5), p.rigidbody.velocity);
        Assert.Equal(p.rigidbody.velocity.normalized, p.transform.forward);
        Key(KeyCode.C, true);
        Host.Step();
        Assert.Equal(Vector3.zero, p.rigidbody.velocity);
        Assert.Equal(new Vector3(0, 10, 5).normalized, p.transform.forward);
    }

    [Fact]
    public void SpacePlayerJumpsOffAPlanetWhereItsUpHasAWorldYPart()
    {
        // The start is sqrt(12.6²+16.8²) = 21 from a planet of radius 20, so the flyer's up has a
        // world y part of 0.6; after ten steps under gravity 100, Space must carry it more than a
        // unit further out.
        var p = Flyer(new Vector3(0, 12.6f, -16.8f));
        p.gameObject.AddComponent<SphereCollider>();
        World(p, Vector3.zero, 100, 40).gameObject.AddComponent<SphereCollider>();
        Host.Step(10);
        float before = p.transform.position.magnitude;
        Key(KeyCode.Space, true);
        Host.Step(12);
        Assert.True(p.transform.position.magnitude > before + 1);
    }

    [Theory]
    [InlineData(KeyCode.D, 15)]
    [InlineData(KeyCode.A, -15)]
    public void NearItsPlanetSpacePlayerStandsUpAndADTurnIt(KeyCode key, float turn)
    {
        // Thirty units from the planet on -z, two steps turn the flyer's up to (0,0,-1), away from
        // the planet; A and D then rotate forward -15 or +15 degrees about that up over three
        // steps, with up unchanged.
        var p = Flyer(new Vector3(0, 0, -30));
        World(p, Vector3.zero, 10, 40);
        Host.Step(2);
        var up = new Vector3(0, 0, -1);
        Assert.Equal(up, p.transform.up);
        var forward = p.transform.forward;
        Key(key, true);
        Host.Step(3);
        Assert.Equal(up, p.transform.up);
        Assert.Equal(Quaternion.AngleAxis(turn, up) * forward, p.transform.forward);
    }

    [Theory]
    [InlineData(KeyCode.Equals, 20)]
    [InlineData(KeyCode.KeypadMinus, 1)]
    public void PlusAndMinusChangeSpeedWithinLimits(KeyCode key, float speed)
    {
        // Thirty held steps push Speed to 20 for Equals and down to 1 for KeypadMinus.
        var p = Flyer(Vector3.zero);
        Key(key, true);
        Host.Step(30);
        Assert.Equal(speed, p.Speed);
    }

    [Theory]
    [InlineData(false, 0, -9.5f)]
    [InlineData(true, -5, -0.5f)]
    public void SpaceCamZoomsOutInFlightAndBackInOnAPlanet(bool onPlanet, float start, float end)
    {
        // Forty steps move mZoom from start to end; setting mZoom directly does not move the
        // camera, so local z changes by end - start from -10, e.g. in flight -10 + (-9.5 - 0) =
        // -19.5.
        var p = Flyer(Vector3.zero);
        if (onPlanet) World(p, new Vector3(0, -30, 0), 10, 40);
        var c = Cam(p);
        c.MaxAutoZoomDistance = 10;
        c.mZoom = start;
        Host.Step(40);
        Assert.Equal(end, c.mZoom, 3);
        Assert.Equal(end - start - 10, c.transform.localPosition.z, 3);
    }

    [Theory]
    [InlineData(1200, 360, 2.036f, 0)]
    [InlineData(80, 360, -2.036f, 0)]
    [InlineData(640, 700, 0, -0.618f)]
    public void MouseBeyondBufferOrbitsCameraRoundPlayer(float x, float y, float yaw, float pitch)
    {
        // MaxAutoZoomDistance 0 leaves only the mouse acting; a cursor near the side or bottom
        // edge orbits the camera in one step, keeping distance sqrt(125), with left and right
        // mirrored.
        var c = Cam(Flyer(Vector3.zero));
        c.MaxAutoZoomDistance = 0;
        Host.SetMouse(new Vector3(x, y, 0), false);
        Host.Step();
        Assert.Equal(Math.Sqrt(125), c.transform.position.magnitude, 3);
        Assert.Equal(yaw, Signed(c.transform.eulerAngles.y), 2);
        Assert.Equal(pitch, Signed(c.transform.eulerAngles.x), 2);
    }

    [Fact]
    public void WheelZoomsAndRightShiftResetsSpaceCam()
    {
        // With the cursor inside the buffer the wheel moves the camera in 0.5 on z; RightShift,
        // even with the cursor far right, resets mZoom, position and pitch.
        var c = Cam(Flyer(Vector3.zero));
        c.MaxAutoZoomDistance = 0;
        Host.SetMouse(new Vector3(700, 400, 0), false);
        Host.SetAxis("Mouse ScrollWheel", 1);
        Host.Step();
        Assert.Equal(new Vector3(0, 5, -9.5f), c.transform.localPosition);
        Host.SetMouse(new Vector3(1200, 360, 0), false);
        Host.SetAxis("Mouse ScrollWheel", 0);
        Key(KeyCode.RightShift, true);
        Host.Step();
        Assert.Equal(0, c.mZoom);
        Assert.Equal(c.DistanceFromPlayer, c.transform.localPosition);
        Assert.Equal(38.336f, c.transform.localEulerAngles.x, 2);
    }

    [Fact]
    public void SpaceCamResetsItselfAfterTimeUntilAutoCamIdleSteps()
    {
        // One step at the right edge moves the camera off its rest; with the cursor back at centre
        // it stays moved for TimeUntilAutoCam steps and is reset on the next.
        var c = Cam(Flyer(Vector3.zero));
        c.MaxAutoZoomDistance = 0;
        Host.SetMouse(new Vector3(1200, 360, 0), false);
        Host.Step();
        Host.SetMouse(new Vector3(640, 360, 0), false);
        Host.Step(c.TimeUntilAutoCam);
        Assert.NotEqual(c.DistanceFromPlayer, c.transform.localPosition);
        Host.Step();
        Assert.Equal(c.DistanceFromPlayer, c.transform.localPosition);
        Assert.Equal(38.336f, c.transform.localEulerAngles.x, 2);
    }
}
