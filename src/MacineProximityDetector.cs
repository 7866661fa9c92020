/*
 * On a collision, finds the root objects of both colliders. If the other root has a Package, it
 * asks the Machine on this detector's root to pick it. If the machine accepts, the package is
 * snapped to the detector's position and its Speed is set to 0.
 */
using UnityEngine;

public class MacineProximityDetector : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }


    /// <summary>
    /// Follows parent links up to the root, and returns the input itself when it has no parent.
    /// </summary>
    public Transform TopmostParent(Transform trans)
    {
        while (trans.parent != null)
        {
            trans = trans.parent;
        }
        return trans;
    }

    private void OnCollisionEnter(Collision collision)
    {
        GameObject obj1 = TopmostParent(collision.transform).gameObject;
        GameObject obj2 = TopmostParent(transform).gameObject;
        Debug.Log("Collided !!! " + obj1.name);
        if (obj1.GetComponent<Package>() != null)
        {
            // PickObject returns false while the machine already holds something, so a busy
            // machine leaves the package moving.
            if (obj2.GetComponent<Machine>().PickObject(obj1))
            {
                obj1.transform.position = transform.position;
                obj1.GetComponent<Package>().Speed = 0;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
