/*
 * Holds the central game state. Start spawns the player, points the camera at it and builds the
 * colour-to-material table. Each unpaused frame, the arrow keys steer either the ball between
 * lanes -1 and 1 or an acquired package (jump left or right, Space to release). Each frame,
 * packages, machines and checkpoint signs are spawned on schedules that grow denser. Static fields
 * give other scripts the current instance, the player, the controlled object and the world scroll
 * speed. Acquire and Release move control between ball and package and switch the camera target
 * and BaseSpeed with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The speed at which machines and checkpoint particles scroll along -x. It is set to the
    /// ball's or the package's base speed, depending on which is controlled.
    /// </summary>
    public static float BaseSpeed;
    public static GameObject PlayerObject;
    public static Camera MainCamera;
    /// <summary>
    /// Either PlayerObject or the package taken over by Acquire.
    /// </summary>
    public static GameObject ControlledObject;

    /// <summary>
    /// Accumulates how far the spawn point has moved relative to the controlled object since the
    /// last package was created.
    /// </summary>
    public float DistanceFromLastPackage;
    public float DistanceBetweenPackages;
    public static float ExtraSpeed = 10f;

    public float MachineDeltaTime;
    public float TimeFromLastMachine;

    public float CheckpointDeltaTime;
    public float TimeFromLastCheckpoint;
    public int Score;
    [SerializeField]
    private AudioClip DefeatClip;

    private const float SPEED_INCREMENT_INTEGRAL = 4f;
    private float TimeSinceLastIncrement;

    public static GameManager Current;
    public bool IsGamePaused;


    /// <summary>
    /// Keys are compared by exact Color value, so only these four colours can be looked up.
    /// </summary>
    public Dictionary<Color, Material> Colors;
    void Start()
    {
        IsGamePaused = false;
        foreach (var obj in FindObjectsOfType<AudioSource>())
        {
            print(obj.gameObject.name);
        }
        Score = 0;
        // Other scripts reach this instance through Current, so they must not use it before this
        // Start has run.
        Current = this;
        PlayerObject = Instantiate(Resources.Load<GameObject>("Player"));
        ControlledObject = PlayerObject;
        BaseSpeed = BallController.BaseSpeed;
        MainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        MainCamera.GetComponent<CameraFollow>().followTarget = PlayerObject.transform;
        Colors = new Dictionary<Color, Material>
        {
            { Color.green, Resources.Load<Material>("package_geren") },
            { Color.red, Resources.Load<Material>("package_red") },
            { Color.yellow, Resources.Load<Material>("package_yellow") },
            { Color.magenta, Resources.Load<Material>("package_magenta") }
        };
    }
    void Update()
    {
        if (!IsGamePaused)
        {
            if (ControlledObject == PlayerObject)
            {
                BallController ball = ControlledObject.GetComponent<BallController>();
                // Lanes run from -1 to 1, so a press at either edge is ignored.
                if (Input.GetKeyDown(KeyCode.LeftArrow) && ball.lane > -1)
                {
                    --ball.lane;
                    SFXEmitter.PlayMoveSound();
                }

                if (Input.GetKeyDown(KeyCode.RightArrow) && ball.lane < 1)
                {
                    ++ball.lane;
                    SFXEmitter.PlayMoveSound();
                }
            }
            else
            {
                Jumper jumper = ControlledObject.GetComponent<Jumper>();
                // Lanes sit at z = -6, 0 and 6, and a right jump heads toward -z. For example, at
                // z = -6 the right key is ignored because -6 is not greater than -3.
                if (Input.GetKeyDown(KeyCode.RightArrow) && ControlledObject.transform.position.z > -3)
                {
                    jumper.JumpRight();
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow) && ControlledObject.transform.position.z < 3)
                {
                    jumper.JumpLeft();
                }
                // Releasing waits for the jump to finish, because the root position is updated
                // only in Jumper.JumpEnd.
                if (Input.GetKeyDown(KeyCode.Space) && !jumper.IsJumping )
                {
                    Release();
                }
            }
        }

        // While a package is controlled, BaseSpeed equals Package.BaseSpeed, so this adds 0 and no
        // new packages spawn.
        DistanceFromLastPackage += (Package.BaseSpeed - BaseSpeed) * Time.deltaTime;
        if (DistanceFromLastPackage > DistanceBetweenPackages)
        {
            DistanceFromLastPackage = 0;
            // Each spawn shrinks the gap by 1%, with a floor of 2.5. For example, a gap of 10
            // becomes 9.9.
            DistanceBetweenPackages = Mathf.Max(2.5f, DistanceBetweenPackages * 0.99f);
            // The integer Random.Range excludes its maximum, giving -1, 0 or 1 and so a lane z of
            // -6, 0 or 6. The package is placed 30 units below the controlled object on x.
            Package.Create(new Vector3(ControlledObject.transform.position.x - 30, 0, Random.Range(-1, 2) * 6));
        }

        TimeFromLastMachine += Time.deltaTime;
        if (TimeFromLastMachine > MachineDeltaTime)
        {
            TimeFromLastMachine = 0;
            // The machine interval shrinks by 2% per spawn, down to a floor of 2 seconds.
            MachineDeltaTime = Mathf.Max(2, MachineDeltaTime * 0.98f);
            // Machines appear 50 units ahead on x, in a random lane shifted by -2.2 on z.
            Instantiate(Resources.Load<GameObject>("Machine")).transform.position = new Vector3(ControlledObject.transform.position.x + 50, -1, Random.Range(-1, 2) * 6 - 2.2f);
        }

        TimeFromLastCheckpoint += Time.deltaTime;
        if (TimeFromLastCheckpoint > CheckpointDeltaTime)
        {
            TimeFromLastCheckpoint = 0;
            // Unlike packages and machines, checkpoints keep a fixed interval.
            Instantiate(Resources.Load<GameObject>("NightlyReleaseSign")).transform.position = new Vector3(ControlledObject.transform.position.x + 50, 2, 0); 
        }

        // This key is read outside the pause check, so P can also unpause.
        if (Input.GetKeyDown(KeyCode.P))
        {
            Debug.Log("TOGGLED");
            TogglePause();
        }
    }

    /// <summary>
    /// Hides the ball, gives the package the ball's colour and makes it the controlled object. The
    /// camera then follows the package's "Box" child, and BaseSpeed switches to the package speed.
    /// </summary>
    public void Acquire(Package obj)
    {
        PlayerObject.SetActive(false);
        ControlledObject = obj.gameObject;
        obj.SetColor(PlayerObject.GetComponent<BallController>().color);
        obj.Speed = Package.BaseSpeed;
        MainCamera.GetComponent<CameraFollow>().followTarget = ControlledObject.transform.Find("Box");
        BaseSpeed = obj.Speed;
    }

    public void Release()
    {
        // The lane is recovered as round(z / -6). For example, z = 6 gives lane -1, and z = -6
        // gives lane 1.
        PlayerObject.GetComponent<BallController>().lane = (int)Mathf.Round(ControlledObject.transform.position.z / -6);
        PlayerObject.transform.position = new Vector3(ControlledObject.transform.position.x, PlayerObject.transform.position.y, ControlledObject.transform.position.z);
        // The released package keeps moving at Package.BaseSpeed on its own.
        ControlledObject.GetComponent<Package>().Speed = Package.BaseSpeed;
        PlayerObject.SetActive(true);
        ControlledObject = PlayerObject;
        MainCamera.GetComponent<CameraFollow>().followTarget = ControlledObject.transform;
        BaseSpeed = BallController.BaseSpeed;

        // The ball gets a new random colour, never green.
        Color[] colors = {
            Color.red,
            Color.yellow,
            Color.magenta
        };
        Color c = colors[Random.Range(0, colors.Length)];
        ControlledObject.GetComponent<BallController>().SetColor(c);
    }
    
    public void EndGame()
    {
        // A second call returns here without replaying the music or reopening the menu.
        if (IsGamePaused)
        {
            return;
        }
        IsGamePaused = true;
        PlayLoseMusic();
        UIController.current.ShowEndGameMenu(Score);
    }

    public void TogglePause()
    {
        // An ended game stays paused behind the end menu; only Restart leaves it.
        if (UIController.current.endGameCanvas.activeInHierarchy)
        {
            return;
        }
        IsGamePaused = !IsGamePaused;
        // A time scale of 0 makes Time.deltaTime zero, which freezes all motion and spawn timers
        // that depend on it. EndGame does not change the time scale.
        Time.timeScale= IsGamePaused ? 0 : 1;
        if (IsGamePaused)
        {
            UIController.current.ShowPauseMenu();
        }
        else
        {
            UIController.current.HidePauseMenu();
        }
        Debug.Log("Game Paused/Resumed");
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void PlayLoseMusic()
    {
        var source = GetComponent<AudioSource>();
        source.Stop();
        source.clip = DefeatClip;
        source.loop = false;
        source.volume *= 2;
        source.Play();
    }

}
