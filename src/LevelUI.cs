/*
 * Runs the start-of-level countdown: Awake looks up labels by name and starts Countdown, which
 * plays the main theme, reveals 3, 2 and 1 at 0.6-second steps after a 2-second pause, then shows
 * GO.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class LevelUI : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs
    // Serialized Variables

    // Variables
    private Label _oneCount;
    private Label _twoCount;
    private Label _threeCount;
    private Label _goCount;
    private Label _winnerMessage;

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        _oneCount = root.Q<Label>("one-count");
        _twoCount = root.Q<Label>("two-count");
        _threeCount = root.Q<Label>("three-count");
        _goCount = root.Q<Label>("go-count");
        _winnerMessage = root.Q<Label>("winner-message");

        StartCoroutine(Countdown());
    }

    private IEnumerator Countdown()
    {
        AudioManager.Instance.MainTheme();
        yield return new WaitForSeconds(2f);
        _threeCount.style.display = DisplayStyle.Flex;
        // Each digit gets small-count as soon as it is shown; GO never does.
        _threeCount.AddToClassList("small-count");
        yield return new WaitForSeconds(0.6f);
        _twoCount.style.display = DisplayStyle.Flex;
        _twoCount.AddToClassList("small-count");
        yield return new WaitForSeconds(0.6f);
        _oneCount.style.display = DisplayStyle.Flex;
        _oneCount.AddToClassList("small-count");
        yield return new WaitForSeconds(0.6f);
        _goCount.style.display = DisplayStyle.Flex;
        // Movement is enabled together with GO, 3.8 seconds after Awake; GO is hidden 0.6 seconds
        // later.
        GameManager.Instance.EnableMovement(true);
        yield return new WaitForSeconds(0.6f);
        _goCount.style.display = DisplayStyle.None;
    }
}
