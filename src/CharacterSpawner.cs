/*
 * Spawns one character per connected user at the matching child of this object, with that user's
 * controls and slot number. Prefab i, user i and spawn child i must line up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Users;

public class CharacterSpawner : MonoBehaviour
{
    private void Start()
    {
        List<GameObject> prefabs = GameManager.Instance.userCharacterPrefabs;
        List<InputUser> users = GameManager.Instance.connectedUsers;

        for (int i = 0; i < users.Count; i++)
        {
            GameObject currentCharacter = Instantiate(prefabs[i], transform.GetChild(i).position, Quaternion.identity);
            currentCharacter.GetComponent<CharacterMovement>().SetControls((Controls)users[i].actions);
            currentCharacter.GetComponent<Character>().SetCharacterNum(i);
        }
    }
}
