using UnityEngine;

public class Character : MonoBehaviour
{
    private CharacterMovement _movement;

    public int characterNum { get; private set; }

    private void Awake()
    {
        _movement = GetComponent<CharacterMovement>();

        // Registers with the camera group as soon as the character exists, so LevelManager must
        // already be set up in this scene.
        LevelManager.Instance.AddToCameraGroup(transform);
    }

    public void TakeDamage()
    {
        // Each hit starts a new coroutine; overlapping hits each reset the modifier to 1 when
        // their own 2 seconds end.
        StartCoroutine(_movement.Slow());
    }

    public void SetCharacterNum(int num)
    {
        characterNum = num;
    }
}
