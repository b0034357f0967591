using UnityEngine;

public class SubwayCarStation : MonoBehaviour
{
    public float Length;
    /// <summary>
    /// Where the train should stop, measured along the station.
    /// </summary>
    public float StopPoint; // marker for where we should stop the train

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
