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
    private static readonly Color[] BallColors = { Color.red, Color.yellow, Color.magenta };

    private static GameObject Ball => GameManager.PlayerObject;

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
        Console.SetOut(printed);
        try
        {
            frames();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    private static string Frame(KeyCode key) => Printed(() => Engine.Frame(key));

    private static Package NewPackage(Vector3 position)
    {
        Package.Create(position);
        return Object.FindObjectsOfType<Package>().Last();
    }

    /// <summary>A package reaches the ball and is taken.</summary>
    private static Package Take()
    {
        NewPackage(Ball.transform.position);
        Engine.Frame();
        return GameManager.ControlledObject.GetComponent<Package>();
    }

    /// <summary>The next checkpoint sign, once it has started.</summary>
    private static CheckpointParticles Sign()
    {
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
        Assert.Same(video.GetComponent<VideoPlayer>().texture, video.GetComponent<RawImage>().texture);

        Example.Click("Start");
        Engine.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("GameManager"));

        Example.Start(1);
        Example.Click("Exit");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void ArrowsMoveTheBallOneLaneWithTheMoveSoundNeverPastTheOuterLanes()
    {
        Play();
        Assert.Contains("(sound: move)", Frame(KeyCode.LeftArrow));
        Assert.Equal(6, Ball.transform.position.z);
        Assert.DoesNotContain("sound", Frame(KeyCode.LeftArrow));
        Assert.Equal(6, Ball.transform.position.z);

        Frame(KeyCode.RightArrow);
        Frame(KeyCode.RightArrow);
        Assert.Equal(-6, Ball.transform.position.z);
        Assert.DoesNotContain("sound", Frame(KeyCode.RightArrow));
        Assert.Equal(-6, Ball.transform.position.z);
    }
}
