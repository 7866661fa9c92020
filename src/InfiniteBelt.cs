using UnityEngine;

public class InfiniteBelt : MonoBehaviour
{
    [SerializeField]
    private float XOffset;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Follows the controlled object along x only, keeping its own y and z.
        transform.position = new Vector3(GameManager.ControlledObject.transform.position.x + XOffset, transform.position.y, transform.position.z);
    }
}
