using UnityEngine;

/// <summary>
/// Spawns its prefab in Awake and then removes itself.
/// </summary>
public class Spawner : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs
    // Serialized Variables
    [SerializeField] private GameObject _gameObject;

    // Variables

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        Instantiate(_gameObject, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
