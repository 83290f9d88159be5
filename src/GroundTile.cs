/*
 * Hands its position to LevelManager, then removes itself, leaving only that position.
 */
using UnityEngine;

public class GroundTile : MonoBehaviour
{
    private void Start()
    {
        LevelManager.Instance.AddGroundTile(transform.position);
        Destroy(gameObject);
    }
}
