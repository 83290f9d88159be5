using UnityEngine;

/// <summary>
/// Marker that spawns the matching obstacle prefab under the LevelManager and then removes itself.
/// </summary>
public class Obstical : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    private enum ObsticalType
    {
        G,
        A
    }

    // Structs
    // Serialized Variables
    [SerializeField] private ObsticalType _type;
    // Variables

    // Properties

    // Methods

    // Unity Functions
    // Start is called before the first frame update
    private void Start()
    {
        if (_type == ObsticalType.G)
        {
            // Offset by (-0.5, 0.5) from the marker's position; parenting to the level keeps it
            // with the level's objects.
            Instantiate(GameManager.Instance.GetObstical('G'), transform.position + new Vector3(-0.5f, 0.5f, 0), Quaternion.identity, LevelManager.Instance.transform);
        }
        else if (_type == ObsticalType.A)
        {
            Instantiate(GameManager.Instance.GetObstical('A'), transform.position + new Vector3(-0.5f, 0.5f, 0), Quaternion.identity, LevelManager.Instance.transform);
        }
        Destroy(gameObject);
    }
}
