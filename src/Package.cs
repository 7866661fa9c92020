/*
 * Drives a moving package object. Create spawns one from the Package prefab in Resources and gives
 * it a random language caption, and Start gives it the current BaseSpeed. Update then moves it
 * along x relative to GameManager's base speed until it is destroyed. SetColor records the color
 * and swaps the box material using GameManager's color table.
 */
using UnityEngine;

public class Package: MonoBehaviour
{
    public static float BaseSpeed = 12;
    public const float SPEED_INCREMENT = 2;
    public const float MAX_SPEED = 20;


    public bool IsBeingControlled;
    public float Speed;

    public Color color = Color.green;

    static readonly string[] lang_names = { "c", "cs", "cpp", "java", "python" };

    void Start()
    {
        IsBeingControlled = false;
        Speed = BaseSpeed;
    }

    void Update()
    {
        // Motion is relative: with Speed 14 and GameManager.BaseSpeed 12, the package moves +2
        // units per second, and equal speeds keep it still.
        Vector3 movement = new Vector3(Speed - GameManager.BaseSpeed, 0, 0);
        transform.position += movement * Time.deltaTime;
        // Removed once more than 70 units ahead of the controlled object; assumes a controlled
        // object always exists.
        if (GameManager.ControlledObject.transform.position.x - transform.position.x < -70)
        {
            Destroy(gameObject);
        } 
    }

    public void SetColor(Color color)
    {
        this.color = color;
        transform.Find("Box").GetComponent<Renderer>().material = GameManager.Current.Colors[color];
    }

    public static void Create(Vector3 location)
    {
        // With int arguments Random.Range excludes its upper bound, so indices 0 to 4 cover every
        // name.
        string name = lang_names[Random.Range(0, lang_names.Length)];
        GameObject pkg = Instantiate(Resources.Load<GameObject>("Package"));
        pkg.transform.position = location;
        // The material name is "lang_" plus the chosen name, for example lang_cpp.
        pkg.transform.Find("Box").Find("Caption").GetComponent<Renderer>().material = Resources.Load<Material>("lang_" + name);
    }
}
