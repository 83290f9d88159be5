using UnityEngine;

public class Character : MonoBehaviour
{
    private CharacterMovement _movement;
    private Coroutine _slow;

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
        // A new hit restarts the slow, so an earlier hit's end cannot cut the later one short.
        if (_slow != null)
        {
            StopCoroutine(_slow);
        }
        _slow = StartCoroutine(_movement.Slow());
    }

    public void SetCharacterNum(int num)
    {
        characterNum = num;
    }
}
