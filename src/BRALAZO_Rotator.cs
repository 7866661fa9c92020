/*
 * Spins its object about its own local z axis at AngularSpeed degrees per second, scaled by frame
 * time.
 */
using UnityEngine;

public class BRALAZO_Rotator : MonoBehaviour
{
    public float AngularSpeed = 360;

    private void Awake()
    {
        
    }

    private void Update()
    {
        gameObject.transform.Rotate(0, 0, AngularSpeed * Time.deltaTime, Space.Self);
    }
}
