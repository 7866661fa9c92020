/*
 * Shows an integer score as a row of digit prefabs under this object. SetScore destroys the
 * previous digits and creates one "digit_N" resource per character. Start creates the list and
 * shows 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleNumbers : MonoBehaviour
{
    public List<GameObject> Children;
    // Start is called before the first frame update
    public void Start()
    {
        Children = new List<GameObject>();
        SetScore(0);
    }

    public void SetScore(int score)
    {
        foreach (var obj in Children)
        {
            Destroy(obj);
        }
        Children.Clear();

        string str = score.ToString();
        for (int i = 0; i < str.Length; ++i)
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>(string.Format("digit_{0}", str[i])));
            obj.transform.parent = this.transform;
            obj.transform.localEulerAngles = Vector3.zero;
            // Each digit is placed 0.5 units further along -x. For example, 42 puts "digit_4" at x
            // 0 and "digit_2" at x -0.5.
            obj.transform.localPosition = new Vector3(-0.5f * i, 0, 0);
            Children.Add(obj);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        
    }

    
}
