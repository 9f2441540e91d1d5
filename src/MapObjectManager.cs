using UnityEngine;

/// <summary>
/// Empty component; it has no behaviour yet.
/// </summary>
public class MapObjectManager : MonoBehaviour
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
