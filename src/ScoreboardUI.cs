/*
 * Shows the round's scores: each card under the background element is matched by index to a
 * character's points and prefab, revealed in turn and counted up over two seconds, then
 * GameManager moves to the end screen or the next level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;

public class ScoreboardUI : MonoBehaviour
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
    private void Start()
    {
        StartCoroutine(DisplayScores());
    }

    private IEnumerator DisplayScores()
    {
        // Needs at least as many cards and prefabs as entries in characterPoints; the first child
        // of each card receives the character's sprite.
        List<VisualElement> scoreCards = GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("background").Children().ToList();
        int[] points = GameManager.Instance.characterPoints;
        List<GameObject> prefabs = GameManager.Instance.userCharacterPrefabs;

        yield return new WaitForSeconds(2f);

        for (int i = 0; i < points.Length; i++)
        {
            scoreCards[i].Children().ToList()[0].style.backgroundImage = new StyleBackground(prefabs[i].GetComponent<SpriteRenderer>().sprite);
            scoreCards[i].style.display = DisplayStyle.Flex;
        }

        for (int i = 0; i < points.Length; i++)
        {
            yield return new WaitForSeconds(0.4f);
            scoreCards[i].AddToClassList("score-in");
        }

        yield return new WaitForSeconds(1f);

        AudioManager.Instance.ScoreCount();

        float[] counters = new float[points.Length];
        // Twenty 0.1-second steps each add a twentieth of the score, shown truncated; for 7 points
        // the label reads 1 after the third step (1.05).
        for (int i = 0; i < 20; i++)
        {
            for (int j = 0; j < counters.Length; j++)
            {
                counters[j] += points[j] / 20f;
                scoreCards[j].Q<Label>("score").text = ((int) counters[j]).ToString();
            }
            yield return new WaitForSeconds(0.1f);
        }

        AudioManager.Instance.ScoreFinalized();

        bool hasWinner = false;
        for (int i = 0; i < counters.Length; i++)
        {
            // The float sum can end a hair below the total and truncate one short, so the exact
            // value is written here.
            scoreCards[i].Q<Label>("score").text = points[i].ToString();
            // Any player with at least SCORE_TO_WIN points ends the game; otherwise another level
            // follows.
            if (points[i] >= GameManager.SCORE_TO_WIN)
            {
                hasWinner = true;
            }
        }

        yield return new WaitForSeconds(2f);

        if (hasWinner)
        {
            GameManager.Instance.GoToEndGame();
        }
        else
        {
            GameManager.Instance.GoToLevel();
        }
    }
}
