/*
 * Plays a transition over a scene change: the object survives the load, covers the screen, asks
 * GameManager to load the next scene while covered, animates three loader elements, uncovers and
 * then destroys itself. Each step is a class change followed by a fixed wait, about 3.4 seconds in
 * all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class LoadUI : MonoBehaviour
{
    // Classes
    // Constants
    // Enums
    // Structs
    // Serialized Variables

    // Variables
    private VisualElement _cover;
    private VisualElement _load1;
    private VisualElement _load2;
    private VisualElement _load3;

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        // Kept across loads so the coroutine can finish after LoadNext swaps the scene.
        DontDestroyOnLoad(gameObject);
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        _cover = root.Q<VisualElement>("cover");
        _load1 = root.Q<VisualElement>("load1");
        _load2 = root.Q<VisualElement>("load2");
        _load3 = root.Q<VisualElement>("load3");

        StartCoroutine(LoadScreen());
    }

    private IEnumerator LoadScreen()
    {
        yield return new WaitForSeconds(1f);
        _cover.AddToClassList("cover-in");
        yield return new WaitForSeconds(0.6f);
        // Called 1.6 seconds in, after cover-in has had 0.6 seconds to play.
        GameManager.Instance.LoadNext();
        // Loaders rise from 3 to 1 and fall in the same order, 0.1 seconds apart, then both
        // classes are cleared so they return to rest.
        _load3.AddToClassList("load-up");
        yield return new WaitForSeconds(0.1f);
        _load2.AddToClassList("load-up");
        yield return new WaitForSeconds(0.1f);
        _load1.AddToClassList("load-up");
        yield return new WaitForSeconds(0.2f);
        _load3.AddToClassList("load-down");
        yield return new WaitForSeconds(0.1f);
        _load2.AddToClassList("load-down");
        yield return new WaitForSeconds(0.1f);
        _load1.AddToClassList("load-down");
        yield return new WaitForSeconds(0.2f);
        _load3.RemoveFromClassList("load-up");
        _load3.RemoveFromClassList("load-down");
        yield return new WaitForSeconds(0.1f);
        _load2.RemoveFromClassList("load-up");
        _load2.RemoveFromClassList("load-down");
        yield return new WaitForSeconds(0.1f);
        _load1.RemoveFromClassList("load-up");
        _load1.RemoveFromClassList("load-down");
        yield return new WaitForSeconds(0.2f);
        _cover.AddToClassList("cover-past");
        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }
}
