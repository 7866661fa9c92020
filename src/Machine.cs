/*
 * Works as a claw machine. It scrolls along -x at GameManager.BaseSpeed and destroys itself once
 * it is more than 20 units below the controlled object on x. On Start it takes a random colour,
 * shown on its ring's emission. While it holds nothing, each frame it looks for a non-jumping
 * package of its colour near ProximityDetector and takes the one with the lowest signed x offset.
 * OnDropObject ends the game, and OnAnimationCompleted frees the machine to pick again.
 */
using UnityEngine;
using System.Linq;
using System;

public class Machine : MonoBehaviour
{
    /// <summary>
    /// A non-null value means the machine is busy. PickObject and Update both refuse new packages
    /// while it is set.
    /// </summary>
    private GameObject objectToPick;

    private Transform axis;

    [SerializeField]
    private Transform ProximityDetector;

    private Color color;
    public void OnCatchObject()
    {
        GameManager.PlayerObject.SetActive(false);
        objectToPick.transform.parent = axis;
        UnityEngine.Object.FindObjectOfType<CameraFollow>().followTarget = objectToPick.transform;
    }

    public void OnDropObject()
    {
        objectToPick.transform.parent = gameObject.transform;
        objectToPick.AddComponent<Rigidbody>();
        GameManager.Current.EndGame();
    }

    public void OnAnimationCompleted()
    {
        objectToPick = null;
    }

    public bool PickObject(GameObject obj)
    {
        if (objectToPick)
        {
            return false;
        }
        SFXEmitter.PlayMachineSound();
        objectToPick = obj;
        GetComponent<Animation>()?.Play("machine_catch_down");
        return true;
    }

    // Start is called before the first frame update
    void Start()
    {
        axis = transform.Find("Base")?.Find("RingAxis");
        GenerateColor();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(-GameManager.BaseSpeed, 0, 0) * Time.deltaTime;

        if (GameManager.ControlledObject.transform.position.x - transform.position.x > 20)
        {
            Destroy(gameObject);
        }

        if (objectToPick)
        {
            return;
        }
        // The packages are ordered by signed x offset rather than absolute distance, so the
        // package lowest on x relative to the detector wins.
        var package = FindObjectsOfType<Package>()
                    .Where(o => o.color == color && !o.GetComponent<Jumper>().IsJumping)
                    .Select(o => new { Obj = o, Distance = (o.transform.position - ProximityDetector.position) })
                    .Where(o => Mathf.Abs(o.Distance.x) < 0.4f && Mathf.Abs(o.Distance.z) < 3)
           .OrderBy(o => o.Distance.x)
            .FirstOrDefault();
        if (package != null)
        {
            Debug.Log("Found package " + package.Obj.name);
            if (package.Obj.gameObject == GameManager.ControlledObject)
            {
                // Control goes back to the ball first, so the package being picked is no longer
                // the controlled object.
                GameManager.Current.Release();
            }
            PickObject(package.Obj.gameObject);
            package.Obj.transform.position = new Vector3(ProximityDetector.transform.position.x, package.Obj.transform.position.y, package.Obj.transform.position.z);
            // Only the Package component is destroyed, not the object. The object stays visible
            // and is parented to the machine, but it no longer appears in Package searches.
            Destroy(package.Obj);
            package.Obj.transform.parent = this.transform;
        }
    }

    private void GenerateColor()
    {
        // Splits the range 0 to 3 into thirds. For example, 1.7 gives yellow, and 3 (possible when
        // Random.value is 1) gives red.
        double v = UnityEngine.Random.value * 3;
        if (v < 1)
        {
            color = Color.magenta;
        }else if (v < 2)
        {
            color = Color.yellow;
        }
        else
        {
            color = Color.red;
        }

        // The chosen colour is written to the emission of the ring under the axis.
        axis.Find("Ring").GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", color);
    }
}
