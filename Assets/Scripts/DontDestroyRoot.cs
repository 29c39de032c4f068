/*
 * Keeps the first instance that wakes alive across scene loads and immediately destroys any later
 * copy, leaving one persistent root.
 */
using UnityEngine;

public class DontDestroyRoot : MonoBehaviour {
    public static DontDestroyRoot _instance = null;
    
    void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if(this != _instance)
            {
                DestroyImmediate(gameObject);
            }
        }
    }    
}
