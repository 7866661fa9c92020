using UnityEngine;

/// <summary>
/// Start and Update are both empty, so this adds no behaviour.
/// </summary>
public class ScoreUIUpdater : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
