/*
 * Spawns a particle burst from the Sparks prefab with the given start color. Each instance adds up
 * its own elapsed time and destroys itself once more than 3 seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sparks: MonoBehaviour
{

    float totalTime;
    void Start()
    {
        totalTime = 0;
    }

    public static void Create(Vector3 location, Color color)
    {
        GameObject sparks = Instantiate(Resources.Load<GameObject>("Sparks"), null);
        sparks.transform.position = location;
        ParticleSystem.MainModule main = sparks.GetComponent<ParticleSystem>().main;
        main.startColor = color;
    }

    void Update()
    {
        totalTime += Time.deltaTime; 
        if (totalTime > 3)
        {
            Destroy(gameObject);
        }
    }
}
