/*
 * Holds match state that outlives scene loads: the players and chosen prefabs, their points, the
 * level size and the rounds left before the scoreboard. Scene changes take two steps: a GoTo
 * method stores a scene name and instantiates the loading UI, then LoadNext loads that name and
 * clears it. CharacterFinished scores each finisher, and once one character is left it grows the
 * level and picks the next scene. Room and obstacle prefabs are drawn at random by type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public const int ROOM_WIDTH = 10;
    public const int ROOM_HEIGHT = 8;

    public const int SCORE_TO_WIN = 1;
    public static GameManager Instance;

    /// <summary>
    /// Starts at 3 by 2 and grows one step after each finished round through IncreaseLevelSize.
    /// </summary>
    public int levelWidth { get; private set; }
    public int levelHeight { get; private set; }

    public List<InputUser> connectedUsers { get; private set; }
    public List<GameObject> userCharacterPrefabs { get; private set; }

    [SerializeField]
    private GameObject[] _room0List;
    [SerializeField]
    private GameObject[] _room1List;
    [SerializeField]
    private GameObject[] _room2List;
    [SerializeField]
    private GameObject[] _room3List;
    [SerializeField]
    private GameObject[] _room4List;
    [SerializeField]
    private GameObject[] _room5List;

    [SerializeField]
    private GameObject[] _obsticalGList;
    [SerializeField]
    private GameObject[] _obsticalAList;

    [SerializeField]
    private GameObject _loadUI;

    // Character Points represent how many levels the players have "won"
    public int[] characterPoints { get; private set; }

    private string _nextScene;
    private int _charactersLeftInGame;
    /// <summary>
    /// Decremented once per GoToLevel; starting at 2 gives two levels before the first scoreboard,
    /// and the reset to 3 gives three levels in each later cycle.
    /// </summary>
    private int _roundsUntilScoreCheck;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        levelWidth = 3;
        levelHeight = 2;
        connectedUsers = new List<InputUser>();
        userCharacterPrefabs = new List<GameObject>();
        characterPoints = new int[0];
        _nextScene = "";
        _charactersLeftInGame = 0;
        _roundsUntilScoreCheck = 2;
    }

    public GameObject GetRoom(int roomType)
    {
        if (roomType == 0)
        {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
            // 1.
            int randInt = Random.Range(0, _room0List.Length);
            return _room0List[randInt];
        }
        else if (roomType == 1)
        {
            int randInt = Random.Range(0, _room1List.Length);
            return _room1List[randInt];
        }
        else if (roomType == 2)
        {
            int randInt = Random.Range(0, _room2List.Length);
            return _room2List[randInt];
        }
        else if (roomType == 3)
        {
            int randInt = Random.Range(0, _room3List.Length);
            return _room3List[randInt];
        }
        else if (roomType == 4)
        {
            int randInt = Random.Range(0, _room4List.Length);
            return _room4List[randInt];
        }
        else if (roomType == 5)
        {
            int randInt = Random.Range(0, _room5List.Length);
            return _room5List[randInt];
        }

        // A roomType outside 0 to 5 returns null, as does an obstacle type other than 'G' or 'A'
        // below.
        return null;
    }

    public GameObject GetObstical(char obsticalType)
    {
        if (obsticalType == 'G')
        {
            int randInt = Random.Range(0, _obsticalGList.Length);
            return _obsticalGList[randInt];
        }
        else if (obsticalType == 'A')
        {
            int randInt = Random.Range(0, _obsticalAList.Length);
            return _obsticalAList[randInt];
        }
        return null;
    }

    public void GoToLevel()
    {
        _roundsUntilScoreCheck--;
        _nextScene = "Level";
        _charactersLeftInGame = connectedUsers.Count;

        Instantiate(_loadUI);
    }
    public void GoToScoreboard()
    {
        AudioManager.Instance.MenuTheme();
        _roundsUntilScoreCheck = 3;
        _nextScene = "Scoreboard";
        Instantiate(_loadUI);
    }
    public void GoToCharacterSelect() 
    { 
        _nextScene = "CharacterSelection";
        Instantiate(_loadUI);
    }
    public void GoToEndGame() 
    {
        _nextScene = "EndGame";
        Instantiate(_loadUI);
    }

    public void LoadNext()
    {
        SceneManager.LoadSceneAsync(_nextScene);
        _nextScene = "";
    }

    public void SetConnectedUsers(List<InputUser> users)
    {
        // Points start at one zero per player, in the same order as the user list and the
        // characterNum each spawned character gets.
        characterPoints = new int[users.Count];
        connectedUsers = users;
    }

    public void SetUserCharacterPrefabs(List<GameObject> prefabs)
    {
        userCharacterPrefabs = prefabs;
    }

    public void EnableMovement(bool value)
    {
        foreach (InputUser user in connectedUsers)
        {
            Controls controls = (Controls)user.actions;

            if (value)
            {
                controls.Character.Enable();
            }
            else
            {
                controls.Character.Disable();
            }
        }
    }
    /// <summary>
    /// A character is consider finished when it reaches a the end of the level, or lose
    /// Once the character is finished it generates points based on how Characters are left in the game
    /// Once all characters are complete go to either the next level or the scoreboard
    /// </summary>
    /// <param name="character"></param>
    public void CharacterFinished(Character character)
    {
        int characterNum = character.characterNum;
        // characterNum selects both the controls and the points slot, so it must match the user's
        // position in connectedUsers.
        Controls controls = (Controls)connectedUsers[characterNum].actions;
        controls.Character.Disable();
        character.gameObject.layer = 7; // Resting character

        LevelManager.Instance.RemoveFromCameraGroup(character.transform);

        _charactersLeftInGame--;
        // The score is the number of characters still playing: with four players the finishers
        // earn 3, 2 and 1, and the round ends when one is left, so the last gets nothing.
        characterPoints[characterNum] += _charactersLeftInGame;
        
        if (_charactersLeftInGame <= 1)
        {
            EnableMovement(false);
            IncreaseLevelSize();
            if(_roundsUntilScoreCheck > 0)
            {
                GoToLevel();
            }
            else
            {
                GoToScoreboard();
            }
        }
    }

    // Goes row by row until it is a square
    private void IncreaseLevelSize()
    {
        // Width grows until it reaches twice the height, then height grows: 3×2 → 4×2 → 4×3 → 5×3
        // → 6×3 → 6×4.
        if(levelWidth < levelHeight * 2)
        {
            levelWidth += 1;
        }
        else
        {
            levelHeight += 1;
        }
    }
}
