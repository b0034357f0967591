using UnityEngine;

public class WallSection : MonoBehaviour
{
    /// <summary>
    /// Length along z, used to place pieces end to end and to decide when to recycle them.
    /// </summary>
    public float Length;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
