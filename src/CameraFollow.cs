using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform followTarget;
    [SerializeField] private Vector3 followOffset;
    [SerializeField] private float followSpeed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // An unset or destroyed target leaves the camera where it is.
        if (!followTarget)
        {
            return;
        }
        Vector3 dest = followTarget.position + followOffset;
        // Lerp clamps its factor, so when followSpeed * deltaTime reaches 1 the camera snaps to
        // dest.
        transform.position = Vector3.Lerp(transform.position, dest, followSpeed * Time.deltaTime);
    }
}
