/*
 * Gives a checkpoint lane one of three random colours and, on each unpaused frame, checks the
 * packages in its strip (within 0.4 on x and 3 on z of the lane). Packages of the lane's colour
 * are destroyed and score a point. A green package more than 30 units further along +x than the
 * controlled object is destroyed without scoring. If the controlled package is in the strip, a
 * colour match hands control back to the ball through GameManager.Release, and a mismatch ends the
 * game with the camera following that package.
 */
using System;
using System.Linq;
using UnityEngine;

public class CheckpointLane : MonoBehaviour
{
    // Start is called before the first frame update
    private Color color;
    void Start()
    {
        // Green is left out, so a lane never matches a green package by colour.
        Color[] colors = {
            Color.red,
            Color.magenta,
            Color.yellow
        };
        SetColor(colors[UnityEngine.Random.Range(0, colors.Length)]);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Current.IsGamePaused)
        {
            return;
        }
        // Both queries are deferred LINQ, so each foreach below runs FindObjectsOfType and the
        // filters again.
        var packages = FindObjectsOfType<Package>().Select(o => new { Obj = o, Distance = (o.transform.position - transform.position) }).Where(o => Mathf.Abs(o.Distance.x) < 0.4f && Mathf.Abs(o.Distance.z) < 3);
        var matchColorPackages = packages.Where(o => o.Obj.gameObject == GameManager.ControlledObject);

        foreach (var package in packages.Where(o => o.Obj.color == color || (o.Obj.color == Color.green && o.Obj.transform.position.x - GameManager.ControlledObject.transform.position.x > 30)))
        {
            SFXEmitter.PlayDeploySound();
            GameObject.Destroy(package.Obj.gameObject);
            if (package.Obj.color == color)
            {
                ParticleNumbers num = GameObject.FindObjectOfType<ParticleNumbers>();
                // The score is pre-incremented, so the digits shown equal the newly stored score.
                num.SetScore(++GameManager.Current.Score);
            }
        }

        foreach (var package in matchColorPackages)
        {
            if (package.Obj.color == color)
            {
                GameManager.Current.Release();
                SFXEmitter.PlayDeploySound();
                Destroy(package.Obj.gameObject);
            }
            else
            {
                FindObjectOfType<CameraFollow>().followTarget = package.Obj.transform;
                print("Game ended");
                GameManager.Current.EndGame();
                break;
            }
        }
    }

    /// <summary>
    /// The colour must be a key in GameManager.Current.Colors, and that dictionary is filled in
    /// GameManager.Start.
    /// </summary>
    public void SetColor(Color c)
    {
        color = c;
        GetComponent<Renderer>().material = GameManager.Current.Colors[c];
    }
}
