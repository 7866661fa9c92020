using UnityEngine;

public class BoxAnimationReceiver : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void JumpEnd()
    {
        // Does nothing when the parent has no Jumper.
        transform.parent.GetComponent<Jumper>()?.JumpEnd();
    }

    public void EmitSparks()
    {
        // Sparks appear half a unit below the box, in its emission color.
        Sparks.Create(transform.position + new Vector3(0, -0.5f, 0), GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }


}
