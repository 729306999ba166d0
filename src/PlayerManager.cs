using UnityEngine;



/// <summary>
/// Holds player level and xp, found through a cached scene search.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public int level;
    public int xp;
    
    private static PlayerManager singleton;

    public static PlayerManager GetSingleton()
    {
        if (singleton == null)
        {
            // Searches the scene only while the cache is empty or destroyed.
            singleton = FindObjectOfType (typeof(PlayerManager)) as PlayerManager;
        }
        return singleton;
    }
    // Use this for initialization
    void Start ()
    {
	
    }
	
    // Update is called once per frame
    void Update ()
    {

    }
}
