/*
 * Drives the title menu: BeginningRoutine plays the intro and only then hooks the start button,
 * and a click runs TransitionRoutine, which plays sounds and colour fills before asking
 * GameManager for character select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;

public class MenuUI : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs
    // Serialized Variables

    // Variables
    private VisualElement _background;
    private VisualElement _menu;
    private Button _button;
    private VisualElement _fill;
    /// <summary>
    /// Guards against a second click starting the transition again, since the handler stays
    /// subscribed.
    /// </summary>
    private bool _buttonPressed;

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        _background = root.Q<VisualElement>("background");
        _menu = root.Q<VisualElement>("menu");
        _button = root.Q<Button>("start-button");
        _fill = root.Q<VisualElement>("fill");

        _buttonPressed = false;

        StartCoroutine(BeginningRoutine());
    }

    private void Button_Clicked()
    {
        if (!_buttonPressed)
        {
            _buttonPressed = true;
            StartCoroutine(TransitionRoutine());
        }
    }

    private IEnumerator BeginningRoutine()
    {
        yield return new WaitForSeconds(0.4f);
        _background.AddToClassList("greyscreen");
        yield return new WaitForSeconds(2f);
        _menu.AddToClassList("menu-in");
        yield return new WaitForSeconds(2f);
        // Subscribed 4.4 seconds after Awake, so earlier clicks do nothing.
        _button.clicked += Button_Clicked;
    }

    private IEnumerator TransitionRoutine()
    {
        AudioManager.Instance.GameStart();
        _button.AddToClassList("start-press");
        yield return new WaitForSeconds(0.4f);
        _fill.AddToClassList("fill-blue");
        yield return new WaitForSeconds(0.6f);
        _fill.AddToClassList("fill-green");
        yield return new WaitForSeconds(0.4f);
        _fill.AddToClassList("fill-purple");
        yield return new WaitForSeconds(0.4f);
        _fill.AddToClassList("fill-orange");
        yield return new WaitForSeconds(0.4f);
        _fill.AddToClassList("fill-black");
        // Runs 2.2 seconds after the click, once the last fill class is added; each fill class is
        // added on top of the previous ones.
        GameManager.Instance.GoToCharacterSelect();
        
    }
}
