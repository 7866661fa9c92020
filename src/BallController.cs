using UnityEngine;

public class BallController : MonoBehaviour
{
    /// <summary>
    /// Below Package.BaseSpeed, so packages spawn behind the ball and overtake it.
    /// </summary>
    public static float BaseSpeed = 8;
    public int lane;
    public Color color;

    // Start is called before the first frame update
    void Start()
    {
        Color[] colors = {
            Color.red,
            Color.yellow,
            Color.magenta
        };
        SetColor(colors[Random.Range(0, colors.Length)]);
    }

    // Update is called once per frame
    void Update()
    {
        // Lane -1 sits at z = 6 and lane 1 at z = -6, as GameManager.Release reads it back.
        transform.position = new Vector3(transform.position.x, transform.position.y, lane * -6);

        // A free (green) package within 0.4 units along x and 3 along z is taken over.
        foreach (var package in FindObjectsOfType<Package>())
        {
            Vector3 distance = package.transform.position - transform.position;
            if (package.color == Color.green && Mathf.Abs(distance.x) < 0.4f && Mathf.Abs(distance.z) < 3)
            {
                GameManager.Current.Acquire(package);
                return;
            }
        }
    }

    public void SetColor(Color c)
    {
        color = c;
        GetComponent<Renderer>().material = GameManager.Current.Colors[c];
    }
}
