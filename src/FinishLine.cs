/*
 * Reports each player object to GameManager the first time it enters this trigger and plays the
 * flag sound; the list stops a re-entry from scoring twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    private List<GameObject> _finishedCharacters;

    private void Awake()
    {
        _finishedCharacters = new List<GameObject>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player") && !_finishedCharacters.Contains(collision.gameObject))
        {
            _finishedCharacters.Add(collision.gameObject);
            GameManager.Instance.CharacterFinished(collision.GetComponent<Character>());
            AudioManager.Instance.FlagReached();
        }
    }
}
