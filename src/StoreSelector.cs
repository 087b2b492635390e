/*
 * Keeps a single StoreSelector alive across scene loads, destroys later duplicates, and reports
 * whether storeType is StoreType.Amazon.
 */
using UnityEngine;

public class StoreSelector : MonoBehaviour
{
    public static StoreSelector Instance;
    public StoreType storeType;

    public bool IsAmazon
    {
        get { return storeType == StoreType.Amazon; }
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Instance = this;
    }
}
