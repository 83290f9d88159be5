using UnityEngine;

public class Spikes : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs
    // Serialized Variables

    // Variables

    // Properties

    // Methods

    // Unity Functions
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Colliders tagged "Player" must also have a Character component.
        if (collision.CompareTag("Player"))
        {
            collision.GetComponent<Character>().TakeDamage();
            AudioManager.Instance.SpikeHit();
        }
    }
}
