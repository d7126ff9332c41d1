/*
 * Plays the star-piece loop on a PlayScene: the player body flies into StarPiece triggers, each
 * Star counts its pieces and grows, and StarPieceCondition objects watch their own sun. The
 * SpaceCamera2D follows the body, flies over to a sun after a collection, wakes planets whose
 * conditions are met, and finally shows victory and loads MainMenu. The constructor builds one
 * camera and body per test, and helpers add suns, pieces and conditions. Asserts read the host's
 * GUI calls, played audio and loaded level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StarTests : PlayScene
{
    readonly SpaceCamera2D cam;
    readonly GameObject body;

    public StarTests()
    {
        // ZoomOutLevel 100 is the orthographic size the fly-over test expects while the camera is
        // at a sun.
        cam = Cam(typeof(SpaceCamera2D)).GetComponent<SpaceCamera2D>();
        cam.ZoomOutLevel = 100;
        cam.Sungrowing = Clip("grow");
        cam.woohoo = Clip("woohoo");
        // Tagged Player and without gravity, so only the velocity each test sets moves it.
        body = Obj("Player", Vector3.zero, 2, typeof(Rigidbody), typeof(SphereCollider));
        body.tag = "Player";
        body.rigidbody.useGravity = false;
        cam.FollowObject = body;
    }

    static Star Sun(Vector3 p, int pieces)
    {
        // SunShardGUI is 320 wide; after one piece the first test expects it drawn with texture
        // coordinates from 0.2 and 0.2 wide.
        var s = Obj("Star", p, 1, typeof(SphereCollider), typeof(MeshRenderer), typeof(Star)).GetComponent<Star>();
        s.NumStarPieces = pieces;
        s.SunShardGUI = new Texture2D(320, 64);
        return s;
    }

    static StarPiece Piece(Star sun, Vector3 p)
    {
        // A solid collider plus a second trigger sphere of radius 50 and a child mesh;
        // collectingNoise is what the one-shot audio must play.
        var g = Obj("StarPiece", p, 4, typeof(SphereCollider), typeof(AudioSource), typeof(StarPiece));
        var trigger = g.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 50;
        Obj("Mesh", p, 1, typeof(MeshRenderer)).transform.parent = g.transform;
        var piece = g.GetComponent<StarPiece>();
        piece.ParentSun = sun.gameObject;
        piece.collectingNoise = Clip("collect");
        piece.ShineGUI = new Texture2D(8, 8);
        return piece;
    }

    static StarPieceCondition Condition(GameObject on, Star sun, int required)
    {
        var c = on.AddComponent<StarPieceCondition>();
        c.TargetSun = sun.gameObject;
        c.RequiredStarPieces = required;
        return c;
    }

    [Fact]
    public void CollectingPiecesGrowsTheStarTellsConditionsAndWins()
    {
        // After two steps the nearer piece is collected: its object is destroyed, so Unity's bool
        // check is false, its sound plays once, the star grows and the condition needing one piece
        // is met. Victory waits for the second piece 30 units ahead, reached at velocity 20 within
        // the next 70 steps.
        var star = Sun(new Vector3(0, 0, 300), 2);
        var cond = Condition(new GameObject("Cond"), star, 1);
        var first = Piece(star, new Vector3(0, 0, -2.5f));
        Piece(star, new Vector3(0, 0, 30));
        body.rigidbody.velocity = new Vector3(0, 0, 20);
        Host.Step(2);
        Assert.Equal(first.collectingNoise, Host.Played(GameObject.Find("One shot audio").audio).Single());
        Assert.False(first);
        Assert.Equal(1, star.mCollectedPieces);
        Assert.True(cond.isMet());
        Assert.False(star.CheckVictory());
        Assert.Equal(70.2f, star.transform.localScale.x, 3);
        Assert.Contains(Host.Gui, r => r.Texture == star.SunShardGUI && r.TexCoords.Equals(new Rect(0.2f, 0, 0.2f, 1)));
        Host.Step(70);
        Assert.Equal(2, star.mCollectedPieces);
        Assert.True(star.CheckVictory());
        Assert.Null(GameObject.Find("StarPiece"));
        Host.Step(60);
        Assert.Equal(90, star.transform.localScale.x, 3);
    }

    [Fact]
    public void ConditionIsMetOnlyByItsOwnSunReachingRequiredAndStaysMet()
    {
        // b's three pieces do not count toward a's requirement of 2; only a's second piece meets
        // it, and more pieces on b leave it met.
        Star a = Sun(new Vector3(0, 0, 300), 5), b = Sun(new Vector3(0, 0, -300), 5);
        var cond = Condition(new GameObject("Cond"), a, 2);
        Host.Step();
        b.AddStarPiece(3);
        a.AddStarPiece(1);
        Assert.False(cond.isMet());
        a.AddStarPiece(1);
        b.AddStarPiece(1);
        Assert.True(cond.isMet());
    }

    [Fact]
    public void CameraFliesToTheSunMakesPlanetsAliveAndComesBack()
    {
        // The camera sits 50 along x from the body, at (50,20,0); after a collection it flies to
        // the sun plus ZoomOffset, y+5 and z+10, giving (50,105,310) at size 100. Of planets
        // needing 1 and 2 pieces only the first wakes, with energy 20, and the grow sound plays
        // once before the camera returns at size 60.
        body.transform.position = new Vector3(0, 20, 0);
        var star = Sun(new Vector3(0, 100, 300), 3);
        star.ZoomOffset = new Vector2(10, 5);
        Piece(star, new Vector3(0, 20, 2.5f));
        var gens = new[] { 1, 2 }.Select(n =>
        {
            var g = Planet(new Vector3(0, -300, 100 * n), false);
            Condition(g.gameObject, star, n);
            return g;
        }).ToArray();
        Host.Step();
        Assert.Equal(new Vector3(50, 20, 0), cam.transform.position);
        Host.Step(10);
        Assert.True(cam.camera.orthographicSize > 60 && cam.transform.position.z > 10);
        Host.Step(90);
        Assert.Equal(new Vector3(50, 105, 310), cam.transform.position);
        Assert.Equal(100, cam.camera.orthographicSize);
        Assert.False(gens[0].Alive);
        Host.Step(150);
        Assert.Equal(new[] { true, false }, gens.Select(g => g.Alive));
        Assert.Equal(20, gens[0].PlanetEnergy);
        Assert.Equal(cam.Sungrowing, Host.Played(cam.audio).Single());
        Host.Step(260);
        Assert.Equal(body.transform.position + new Vector3(50, 0, 0), cam.transform.position);
        Assert.Equal(60, cam.camera.orthographicSize);
    }

    [Fact]
    public void PieceCollectedDuringAFlyOverStillWakesItsPlanets()
    {
        // Collecting from a starts a fly-over; b's piece arrives 260 steps into it, and its planet
        // must still wake.
        Star a = Sun(new Vector3(0, 0, 300), 3), b = Sun(new Vector3(0, 0, -300), 3);
        var gen = Planet(new Vector3(0, -300, 0), false);
        Condition(gen.gameObject, b, 1);
        Host.Step();
        a.AddStarPiece(1);
        Host.Step(260);
        b.AddStarPiece(1);
        Host.Step(400);
        Assert.True(gen.Alive);
    }

    [Fact]
    public void CameraShowsVictoryOnceEverySunWins()
    {
        // Each sun needs one piece; a's is collected at once and b's about a second later, and
        // VICTORY is drawn only once both are done. Then woohoo plays, camera audio stops once,
        // and MainMenu loads 60 steps later.
        Star a = Sun(new Vector3(0, 0, 300), 1), b = Sun(new Vector3(0, 0, -300), 1);
        Piece(a, new Vector3(0, 0, -2.5f));
        Piece(b, new Vector3(0, 0, 20));
        body.rigidbody.velocity = new Vector3(0, 0, 20);
        Host.Step(5);
        Assert.True(a.CheckVictory());
        Assert.DoesNotContain(Host.Gui, r => r.Text == "VICTORY!");
        Host.Step(55);
        Assert.Contains(Host.Gui, r => r.Text == "VICTORY!");
        Host.Step(80);
        Assert.Equal(cam.woohoo, Host.Played(cam.audio).Single());
        Assert.Equal(1, Host.Stops(cam.audio));
        Assert.Null(Application.loadedLevelName);
        Host.Step(60);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void SunWithoutStarsIsNoCameraVictory()
    {
        // A Sun2D alone, with no Star, must draw no VICTORY and load no level over 250 steps.
        Obj("Sun", new Vector3(0, 0, 300), 10, typeof(SphereCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Sun2D)).renderer.material = new Material();
        for (int i = 0; i < 250; i++)
        {
            Host.Step();
            Assert.DoesNotContain(Host.Gui, r => r.Text == "VICTORY!");
        }
        Assert.Null(Application.loadedLevelName);
    }

    [Theory]
    [InlineData(150, 0, 1280, 360, 0)]
    [InlineData(-150, 0, 0, 360, 0)]
    [InlineData(0, 100, 640, 0, 0)]
    [InlineData(50, 0, -1, -1, 0)]
    [InlineData(-120, 30, 0, 180, 1)]
    [InlineData(-20, -100, 630.77f, 720, 1)]
    public void OffScreenPieceGetsAMarkerWhereThePlayerLineMeetsTheEdge(float z, float y, float x, float gy, float off)
    {
        // Rows with x >= 0 expect one marker whose 80-wide rect is centred on (x,gy), where the
        // line from the player meets the screen edge, e.g. z 150 gives (1280,360); x -1 expects no
        // marker. With off 1 the camera is disabled and the body moved to (0,30,40). Moving the
        // body to z -500 removes the marker.
        var piece = Piece(Sun(new Vector3(0, 0, 1000), 3), new Vector3(0, y, z));
        Host.Step();
        cam.enabled = off == 0;
        body.transform.position = new Vector3(0, 30, 40) * off;
        Host.Step();
        var marks = Host.Gui.Where(r => r.Texture == piece.ShineGUI).Select(r => new Vector3(r.Rect.x + 40 - x, r.Rect.y + 40 - gy, r.Rect.width - 80)).ToList();
        Assert.Equal(x >= 0, marks.Any());
        Assert.All(marks, d => Assert.True(d.magnitude < 0.01f, d.ToString()));
        body.transform.position = new Vector3(0, 0, -500);
        Host.Step();
        Assert.DoesNotContain(Host.Gui, r => r.Texture == piece.ShineGUI);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TouchingTheStarSendsThePlayerBackOnlyWhenSafe(bool safe)
    {
        // The body spawns 35.5 above a star at (0,0,-300); a safe star keeps LastLevel at 3 and
        // puts the player 21 from lastVisited, while an unsafe one lowers it to 2 and loads
        // MainMenu.
        LastLevel = 3;
        var star = Sun(new Vector3(0, 0, -300), 3);
        star.SafeSun = safe;
        var ec = Player(new Vector3(0, 35.5f, -300), 0);
        var planet = Planet(new Vector3(0, 0, 300), true).GetComponent<Planet2D>();
        ec.GetComponent<SpacePlayer2D>().lastVisited = planet;
        Host.Step();
        Assert.Equal(safe ? 3 : 2, LastLevel);
        Assert.Equal(safe ? null : "MainMenu", Application.loadedLevelName);
        if (safe) Assert.Equal(21, (planet.transform.position - ec.transform.position).magnitude, 3);
    }
}
