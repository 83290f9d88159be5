/*
 * Shows every character tied for the top score on the end screen, then plays the winner sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class EndGameUI : MonoBehaviour
{
    private void Start()
    {
        int[] points = GameManager.Instance.characterPoints;
        List<GameObject> chars = GameManager.Instance.userCharacterPrefabs;

        List<Sprite> highestScoreSprites = new List<Sprite>();
        int highestScore = 0;
        // An equal score appends and a higher one clears the list first; since the best starts at
        // 0, all-zero scores list everyone, and scores {2, 0, 2} list characters 0 and 2.
        for(int i = 0; i < points.Length; i++)
        {
            if(points[i] == highestScore)
            {
                highestScoreSprites.Add(chars[i].GetComponent<SpriteRenderer>().sprite);
            }
            else if(points[i] > highestScore)
            {
                highestScoreSprites.Clear();
                highestScoreSprites.Add(chars[i].GetComponent<SpriteRenderer>().sprite);
                highestScore = points[i];
            }
        }

        List<VisualElement> spriteHolder = GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("sprites").Children().ToList();
        // Slots are filled in order, so there must be at least as many as tied characters.
        for(int i = 0; i < highestScoreSprites.Count; i++)
        {
            spriteHolder[i].style.backgroundImage = new StyleBackground(highestScoreSprites[i]);
            spriteHolder[i].style.display = DisplayStyle.Flex;
        }
        AudioManager.Instance.WinnerSound();
    }
}
