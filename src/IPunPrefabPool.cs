using UnityEngine;

/// <summary>
/// Defines a Instantiate/Destroy wrapper, which PUN can use to spawn GameObjects.
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>Called to instantiate a prefab.</summary>
    /// <param name="prefabId">A string-identifier for the prefab.</param>
    /// <param name="position">The position Vector3 for the instance's place.</param>
    /// <param name="rotation">The rotation Quaternion for the instance.</param>
    /// <returns>The instance or null.</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>Called to destroy a GameObject.</summary>
    void Destroy(GameObject gameObject);
}
