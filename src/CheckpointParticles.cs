/*
 * Moves a checkpoint particle effect along -x at GameManager.BaseSpeed. Once the controlled object
 * is less than 5 units below it on x, or has passed it, the effect is switched to a slow,
 * non-looping burst and the object is destroyed 5 seconds later.
 */
using UnityEngine;

public class CheckpointParticles : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// -1 means not yet exploded. Explode sets this to 5 and Update counts it down, and the same
    /// check makes a second Explode call do nothing.
    /// </summary>
    private float timeToDie = -1f;
    // Update is called once per frame
    void Update()
    {
        if (timeToDie != -1f)
        {
            timeToDie -= Time.deltaTime;
            if (timeToDie < 0f)
            {
                Destroy(gameObject);
            }
        }

        if (GameManager.ControlledObject.transform.position.x - transform.position.x > -5)
        {
            Explode();
        }
        transform.position += new Vector3(-GameManager.BaseSpeed, 0, 0) * Time.deltaTime;
    }

    public void Explode()
    {
        if (timeToDie != -1f)
        {
            return;
        }

        var main = GetComponent<ParticleSystem>().main;
        main.startSpeed = 0.3f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0, 1);
        main.loop = false;
        timeToDie = 5f;
    }
}
