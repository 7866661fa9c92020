/*
 * Drives the whole game through the example host, one frame at a time, and checks what the scripts
 * leave behind: positions, colours, active objects, score texts and the "(sound: name)" lines the
 * stub AudioSource prints. Every test rebuilds the world with Example.Start(1), so the static
 * Engine state is fresh and the Random sequence repeats. Helpers set up situations quickly by
 * writing GameManager's timers or moving objects by hand, then step one or two frames so that new
 * objects have run Start before anything is asserted. xUnit runs the tests of one class one after
 * another, which this shared static state depends on.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

// The game runs through the example's scenes and prefabs, one frame of 1/60 s at a time.
public class GameTests
{
    /// <summary>
    /// The colours a ball may take. Green is never among them, because green marks a free package.
    /// </summary>
    private static readonly Color[] BallColors = { Color.red, Color.yellow, Color.magenta };

    private static GameObject Ball => GameManager.PlayerObject;

    /// <summary>
    /// Start builds the menu and runs its first frame, and Click asks for scene 1. This frame then
    /// replaces the scene and starts every new script, so afterwards the game is running and the
    /// ball exists.
    /// </summary>
    private static void Play()
    {
        Example.Start(1);
        Example.Click("Start");
        Engine.Frame();
    }

    /// <summary>What the frames print, sounds included.</summary>
    private static string Printed(Action frames)
    {
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        // Console.Out is swapped so that the sound lines can be read back as text.
        Console.SetOut(printed);
        try
        {
            frames();
        }
        finally
        {
            // Restored in finally, so a failing assertion inside the frames cannot leave later
            // tests writing into a dead buffer.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    private static string Frame(KeyCode key) => Printed(() => Engine.Frame(key));

    private static Package NewPackage(Vector3 position)
    {
        Package.Create(position);
        // Live() follows Engine.Objects in insertion order, so the newest package is last, as long
        // as Create instantiates it at once.
        return Object.FindObjectsOfType<Package>().Last();
    }

    /// <summary>A package reaches the ball and is taken.</summary>
    private static Package Take()
    {
        // Placed exactly on the ball, a fresh green package passes BallController's 0.4 and 3
        // closeness test in the next frame's Update, and the ball acquires it.
        NewPackage(Ball.transform.position);
        Engine.Frame();
        return GameManager.ControlledObject.GetComponent<Package>();
    }

    /// <summary>The next checkpoint sign, once it has started.</summary>
    private static CheckpointParticles Sign()
    {
        // With the timer at its interval, GameManager spawns a sign in the first frame. The sign's
        // Start runs only at the beginning of the second frame, because objects created during
        // Update start in the next frame.
        GameManager.Current.TimeFromLastCheckpoint = GameManager.Current.CheckpointDeltaTime;
        Engine.Frame();
        Engine.Frame();
        return Object.FindObjectOfType<CheckpointParticles>();
    }

    private static CheckpointLane MiddleLane(CheckpointParticles sign) =>
        Object.FindObjectsOfType<CheckpointLane>().Single(l => l.transform.parent == sign.transform && l.transform.localPosition.z == 0);

    /// <summary>The next machine, once it has started.</summary>
    private static Machine NewMachine()
    {
        GameManager.Current.TimeFromLastMachine = GameManager.Current.MachineDeltaTime;
        Engine.Frame();
        Engine.Frame();
        return Object.FindObjectOfType<Machine>();
    }

    private static Color RingColor(Machine machine) =>
        machine.transform.Find("Base").Find("RingAxis").Find("Ring").GetComponent<MeshRenderer>().material.GetColor("_EmissionColor");

    /// <summary>Places the machine so that its detector sits at the given point.</summary>
    private static void PutDetectorAt(Machine machine, Vector3 point) =>
        machine.transform.position = point - machine.transform.Find("Detector").localPosition;

    [Fact]
    public void MenuRenamesTheWindowShowsTheVideoStartsTheGameAndExits()
    {
        Example.Start(1);
        Assert.Equal(IntPtr.Zero, MenuUIController.FindWindow(null, "New Unity Project"));
        var video = GameObject.Find("Video");
        Assert.True(video.GetComponent<VideoPlayer>().isPlaying);
        Assert.NotNull(video.GetComponent<RawImage>().texture);
        // The raw image must show the very texture object the player prepared, not another one.
        Assert.Same(video.GetComponent<VideoPlayer>().texture, video.GetComponent<RawImage>().texture);

        Example.Click("Start");
        // Clicking only requests the load; this frame performs it.
        Engine.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("GameManager"));

        // A fresh start brings the Exit button back, because the scene is now the game.
        Example.Start(1);
        Example.Click("Exit");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void ArrowsMoveTheBallOneLaneWithTheMoveSoundNeverPastTheOuterLanes()
    {
        Play();
        Assert.Contains("(sound: move)", Frame(KeyCode.LeftArrow));
        // Lane -1 maps to z = -1 × -6 = 6.
        Assert.Equal(6, Ball.transform.position.z);
        // From the outer lane a second LeftArrow neither moves the ball nor plays the move sound.
        Assert.DoesNotContain("sound", Frame(KeyCode.LeftArrow));
        Assert.Equal(6, Ball.transform.position.z);

        Frame(KeyCode.RightArrow);
        Frame(KeyCode.RightArrow);
        // Two RightArrows take the ball from z 6 to 0 and then to -6.
        Assert.Equal(-6, Ball.transform.position.z);
        Assert.DoesNotContain("sound", Frame(KeyCode.RightArrow));
        Assert.Equal(-6, Ball.transform.position.z);
    }

    [Fact]
    public void PackagesSpawnBehindTheBallInALaneWithACaptionAndGoSeventyAhead()
    {
        Play();
        // 2.6 s is 156 frames, enough for the first package to spawn.
        Example.Wait(2.6f);
        var package = Object.FindObjectOfType<Package>();
        Assert.InRange(package.transform.position.x, -30f, -29.5f);
        Assert.Contains(package.transform.position.z, new[] { -6f, 0, 6 });
        Assert.StartsWith("lang_", package.transform.Find("Box").Find("Caption").GetComponent<Renderer>().material.name);
        Assert.Equal(9.9f, GameManager.Current.DistanceBetweenPackages, 3);

        package.transform.position = new Vector3(69, 0, 6);
        // A package at x 69 survives. One at 71 is destroyed by the frame after it, since Destroy
        // takes effect at the end of that frame.
        Engine.Frame();
        Assert.True(package);
        package.transform.position = new Vector3(71, 0, 6);
        Engine.Frame();
        Assert.False(package);
    }

    [Fact]
    public void TheBallTakesOnlyAFreeGreenPackageThatReachesIt()
    {
        Play();
        // A red package on the ball is not taken. It is then parked at x -50, far behind, so it
        // cannot be taken later in the test.
        NewPackage(Ball.transform.position).color = Color.red;
        Engine.Frame();
        Assert.Same(Ball, GameManager.ControlledObject);
        Object.FindObjectOfType<Package>().transform.position = new Vector3(-50, 0, 6);

        Color ballColor = Ball.GetComponent<BallController>().color;
        var package = Take();
        Assert.NotNull(package);
        Assert.False(Ball.activeSelf);
        Assert.Equal(ballColor, package.color);
        Transform box = package.transform.Find("Box");
        Assert.Same(GameManager.Current.Colors[ballColor], box.GetComponent<Renderer>().material);
        Assert.Same(box, Object.FindObjectOfType<CameraFollow>().followTarget);
        Assert.Equal(Package.BaseSpeed, GameManager.BaseSpeed);

        // The world moves at the package's speed: none comes from behind.
        Example.Wait(5);
        Assert.Equal(2, Object.FindObjectsOfType<Package>().Length);
    }

    [Fact]
    public void TheBoxJumpsBetweenLanesWithSparksAndReleasesTheBallOnlyBetweenJumps()
    {
        Play();
        // Moving the ball to lane -1 first makes the taken package start at z 6. The RightArrow
        // jump then shifts it by -6 to z 0.
        Frame(KeyCode.LeftArrow);
        var package = Take();
        var jumper = package.GetComponent<Jumper>();
        Frame(KeyCode.RightArrow);
        Assert.True(jumper.IsJumping);
        // Space during a jump leaves the package in control.
        Frame(KeyCode.Space);
        Assert.Same(package.gameObject, GameManager.ControlledObject);

        Example.Wait(0.5f);
        Assert.False(jumper.IsJumping);
        // After 30 frames the jump is finished. The package's own z has become 0 and the Box is
        // back at its local origin, so the jump's shift now sits on the package itself.
        Assert.Equal(0, package.transform.position.z, 3);
        Assert.Equal(Vector3.zero, package.transform.Find("Box").localPosition);
        var sparks = Object.FindObjectOfType<Sparks>();
        Assert.Equal(package.color, sparks.GetComponent<ParticleSystem>().main.startColor);

        // A also jumps toward lane -1, back to z 6. At that outer lane a further LeftArrow starts
        // no jump.
        Frame(KeyCode.A);
        Example.Wait(0.5f);
        Assert.Equal(6, package.transform.position.z, 3);
        Frame(KeyCode.LeftArrow);
        Assert.False(jumper.IsJumping);

        Example.Wait(3);
        Assert.False(sparks);
        float x = package.transform.position.x;
        // Space between jumps hands control back: the ball reappears at the package's x, in lane
        // -1 (z 6), with a colour drawn again from the three.
        Frame(KeyCode.Space);
        Assert.Same(Ball, GameManager.ControlledObject);
        Assert.True(Ball.activeSelf);
        Assert.Equal(-1, Ball.GetComponent<BallController>().lane);
        Assert.Equal(x, Ball.transform.position.x);
        Assert.Contains(Ball.GetComponent<BallController>().color, BallColors);
    }

    [Fact]
    public void ABoxOfTheLanesColourIsDeployedForAPointAndTheSignGoesAfterExploding()
    {
        Play();
        var package = Take();
        var sign = Sign();
        Assert.Equal(2, sign.transform.position.y);
        Assert.InRange(sign.transform.position.x, 49f, 50f);
        foreach (var lane in Object.FindObjectsOfType<CheckpointLane>())
        {
            Assert.Contains(lane.GetComponent<Renderer>().material.name, new[] { "package_red", "package_yellow", "package_magenta" });
        }

        // The middle lane is given the package's colour, and the sign is moved to the package's x.
        // The package sits at z 0 after Take, so it reaches the matching lane at once.
        MiddleLane(sign).SetColor(package.color);
        sign.transform.position = new Vector3(package.transform.position.x, 2, 0);
        Assert.Contains("(sound: deploy)", Printed(() => Engine.Frame()));
        Assert.False(package);
        Assert.Equal(1, GameManager.Current.Score);
        Assert.NotNull(GameObject.Find("digit_1"));
        Assert.Same(Ball, GameManager.ControlledObject);
        Assert.True(Ball.activeSelf);

        Assert.False(sign.GetComponent<ParticleSystem>().main.loop);
        // The sign must still exist 4.9 s after the deploy and be gone 0.2 s later.
        Example.Wait(4.9f);
        Assert.True(sign);
        Example.Wait(0.2f);
        Assert.False(sign);
    }

    [Fact]
    public void GreenPackagesAreClearedAtACheckpointOnlyFarAheadOfTheControlledObject()
    {
        Play();
        var sign = Sign();
        // With the sign at x 20 a green package beside it is kept. At x 40 it is cleared with the
        // deploy sound, and the score stays 0 because no box was delivered.
        sign.transform.position = new Vector3(20, 2, 0);
        var near = NewPackage(new Vector3(20, 0, 0));
        Engine.Frame();
        Assert.True(near);

        sign.transform.position = new Vector3(40, 2, 0);
        var far = NewPackage(new Vector3(40, 0, 0));
        Assert.Contains("(sound: deploy)", Printed(() => Engine.Frame()));
        Assert.False(far);
        Assert.Equal(0, GameManager.Current.Score);
    }

    [Fact]
    public void AMachineOfTheBoxsColourCatchesItAndEndsTheGame()
    {
        Play();
        var package = Take();
        var machine = NewMachine();
        Assert.InRange(machine.transform.position.x, 49f, 50f);
        Assert.Equal(-1, machine.transform.position.y);
        // Each allowed z is a lane's z minus the detector's 2.2 offset, so the detector always
        // lies on a lane.
        Assert.Contains(machine.transform.position.z, new[] { -8.2f, -2.2f, 3.8f });
        Assert.Equal(9.8f, GameManager.Current.MachineDeltaTime, 3);
        Assert.Contains(RingColor(machine), BallColors);

        package.color = RingColor(machine);
        PutDetectorAt(machine, package.transform.position);
        Assert.Contains("(sound: machine)", Printed(() => Engine.Frame()));
        Assert.Same(Ball, GameManager.ControlledObject);
        Assert.False(package);
        Assert.Same(machine.transform, package.transform.parent);

        // The catch clip sends OnCatchObject at 0.5 s and OnAnimationCompleted at 2 s. So the end
        // menu is checked only after the second Wait.
        Example.Wait(1);
        Assert.False(Ball.activeSelf);
        Assert.Same(package.transform, Object.FindObjectOfType<CameraFollow>().followTarget);
        Example.Wait(1);
        Assert.NotNull(GameObject.Find("EndMenu"));
    }

    [Fact]
    public void ABusyMachineTakesNothingAndMachinesGoTwentyBehind()
    {
        Play();
        var machine = NewMachine();
        PutDetectorAt(machine, new Vector3(30, 0, 0));
        var first = NewPackage(new Vector3(30, 0, 0));
        first.color = RingColor(machine);
        // The first matching package at the detector is taken, which leaves the machine busy.
        Engine.Frame();
        Assert.False(first);

        var second = NewPackage(machine.transform.Find("Detector").position);
        second.color = RingColor(machine);
        // The Rigidbody makes the stub's collision test apply to this package's Box.
        second.gameObject.AddComponent<Rigidbody>();
        Engine.Frame();
        Assert.True(second);
        // The busy machine neither catches nor stops the second package, so it keeps the base
        // speed.
        Assert.Equal(Package.BaseSpeed, second.Speed);

        // A machine at x -21 is removed, past the limit 20 behind.
        machine.transform.position = new Vector3(-21, -1, -2.2f);
        Engine.Frame();
        Assert.False(machine);
    }

    [Fact]
    public void APackageHittingAnIdleMachinesDetectorIsSnappedThereAndStopped()
    {
        Play();
        var machine = NewMachine();
        PutDetectorAt(machine, new Vector3(30, 0, 0));
        // Half a unit above the detector, the Box's collider still overlaps it, since the summed
        // half sizes reach 1 on each axis. The Rigidbody makes the overlap count as a collision.
        var package = NewPackage(new Vector3(30, 0.5f, 0));
        package.gameObject.AddComponent<Rigidbody>();
        Assert.Contains("(sound: machine)", Printed(() => Engine.Frame()));
        // Snapping puts the package exactly at the detector, even though it had started to fall.
        Assert.Equal(machine.transform.Find("Detector").position, package.transform.position);
        Assert.Equal(0, package.Speed);
    }

    [Fact]
    public void PauseStopsTimeUntilPOrResumeAndPauseExitQuits()
    {
        Play();
        Example.Wait(3);
        Transform package = Object.FindObjectOfType<Package>().transform;
        Frame(KeyCode.P);
        Assert.True(GameManager.Current.IsGamePaused);
        Assert.NotNull(GameObject.Find("PauseMenu"));
        Vector3 stopped = package.position;
        // While paused, a second of frames leaves the package exactly where it was: timeScale 0
        // makes deltaTime 0.
        Example.Wait(1);
        Assert.Equal(stopped, package.position);

        Frame(KeyCode.P);
        Assert.False(GameManager.Current.IsGamePaused);
        Assert.Null(GameObject.Find("PauseMenu"));
        Example.Wait(1);
        Assert.NotEqual(stopped, package.position);

        Frame(KeyCode.P);
        // Resume must clear the pause and also set timeScale back to 1.
        Example.Click("Resume");
        Assert.False(GameManager.Current.IsGamePaused);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("PauseMenu"));

        Frame(KeyCode.P);
        Example.Click("PauseExit");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void ABoxAtALaneOfAnotherColourEndsTheGameOnceAndRestartReloads()
    {
        Play();
        var package = Take();
        var sign = Sign();
        // Any ball colour other than the package's makes this lane a mismatch.
        MiddleLane(sign).SetColor(BallColors.First(c => c != package.color));
        GameManager.Current.Score = 2;
        sign.transform.position = new Vector3(package.transform.position.x, 2, 0);
        string printed = Printed(() =>
        {
            Example.Wait(1);
            // The mismatch ends the game during the wait. A second, direct EndGame must not play
            // the defeat sound again.
            GameManager.Current.EndGame();
        });
        Assert.Single(printed.Split('\n'), line => line == "(sound: defeat)");
        Assert.Equal("Score: 2", GameObject.Find("EndScore").GetComponent<TextMeshProUGUI>().text);
        Assert.Null(GameObject.Find("ScoreCanvas"));
        Assert.Equal(2, GameObject.Find("GameManager").GetComponent<AudioSource>().volume);
        Assert.Same(package.transform, Object.FindObjectOfType<CameraFollow>().followTarget);

        // P can't resume an ended game.
        Frame(KeyCode.P);
        // After the end, P leaves the game paused and never opens the pause menu.
        Assert.True(GameManager.Current.IsGamePaused);
        Assert.Null(GameObject.Find("PauseMenu"));

        Example.Click("EndExit");
        Assert.True(Engine.HasQuit);
        var ended = GameManager.Current;
        // EndExit only sets HasQuit, so the test can go on. Restart loads the game scene again,
        // and the next frame rebuilds it with a new GameManager at score 0.
        Example.Click("Restart");
        Engine.Frame();
        Assert.NotSame(ended, GameManager.Current);
        Assert.Equal(0, GameManager.Current.Score);
        Assert.Null(GameObject.Find("EndMenu"));
        Assert.NotNull(GameObject.Find("ScoreCanvas"));
    }

    [Fact]
    public void TheCameraFollowsItsTargetAndTheBeltTheControlledObject()
    {
        Play();
        Frame(KeyCode.LeftArrow);
        Example.Wait(2);
        Vector3 camera = GameObject.Find("Camera").transform.position;
        // After 2 s the camera has caught up with the ball in lane -1, at z 6 to two decimals.
        Assert.Equal(6, camera.z, 2);

        var package = Take();
        package.transform.position = new Vector3(5, 0, 6);
        Engine.Frame();
        // The belt sits at the package's x 5 plus the XOffset of 20.
        Assert.Equal(25, GameObject.Find("Belt").transform.position.x);
    }

    [Fact]
    public void SoundsShareOneSourceAndCPlaysTheMachineSound()
    {
        Play();
        var source = GameObject.Find("SFX").GetComponent<AudioSource>();
        Assert.Contains("(sound: machine)", Frame(KeyCode.C));
        // The shared source keeps the clip that played last.
        Assert.Equal("machine", source.clip.name);
        Frame(KeyCode.LeftArrow);
        Assert.Equal("move", source.clip.name);
    }

    [Fact]
    public void PublicCallsColourTheSkyAndShowTheScore()
    {
        Play();
        GameSkyBox.SetColor(0.5f);
        // The test expects hue 0.5 to give the skybox cyan, (0, 1, 1).
        Assert.Equal(new Color(0, 1, 1), RenderSettings.skybox.color);

        UIController.current.UpdateScore(7);
        Assert.Equal("7", GameObject.Find("GameScore").GetComponent<TextMeshProUGUI>().text);

        var numbers = Object.FindObjectOfType<ParticleNumbers>();
        // The digits become child objects only after a frame has run.
        numbers.SetScore(42);
        Engine.Frame();
        Assert.Equal(new[] { "digit_4", "digit_2" }, Engine.Objects.Where(o => o.transform.parent == numbers.transform).Select(o => o.name));
        Assert.Equal(new Vector3(-0.5f, 0, 0), numbers.Children[1].transform.localPosition);
    }

    [Fact]
    public void PackageAndMachineSpacingStopAtTheirFloors()
    {
        Play();
        var game = GameManager.Current;
        game.DistanceBetweenPackages = 2.5f;
        game.DistanceFromLastPackage = 2.5f;
        game.MachineDeltaTime = 2;
        game.TimeFromLastMachine = 2;
        // In one frame a package and a machine each spawn and reset their counters to 0. Spacing
        // already at 2.5 and an interval already at 2 then stay unchanged.
        Engine.Frame();
        Assert.Equal(0, game.DistanceFromLastPackage);
        Assert.Equal(2.5f, game.DistanceBetweenPackages);
        Assert.Equal(0, game.TimeFromLastMachine);
        Assert.Equal(2, game.MachineDeltaTime);
    }
}
