/*
 * Shows the character-select screen as rows indexed by player slot, with a text row and a
 * character row sharing each slot number. Connecting and disconnecting switch which text children
 * and character options are visible and set the row colour. Ready state only recolours the text
 * row, and selection moves style classes on the character row and highlights the chosen option.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class CharacterSelectUI : MonoBehaviour
{
    [SerializeField]
    private Color _readyColor;
    [SerializeField]
    private Color _unreadyColor;
    [SerializeField]
    private Color _unconnectedColor;

    private List<VisualElement> _textRows;
    private List<VisualElement> _characterRows;

    private void Awake()
    {
        // Both lists keep layout order, so slot i must be the i-th child of text-holder and of
        // character-holder.
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        _textRows = root.Q<VisualElement>("text-holder").Children().ToList();
        _characterRows = root.Q<VisualElement>("character-holder").Children().ToList();
    }

    public void CharacterConnect(int index)
    {
        // Children 0 and 1 belong to a connected row and child 2 to an empty one; connecting hides
        // the empty-state child and shows the other two, and CharacterDisconnect does the reverse.
        _textRows[index][2].style.display = DisplayStyle.None;
        _textRows[index][0].style.display = DisplayStyle.Flex;
        _textRows[index][1].style.display = DisplayStyle.Flex;

        // A newly connected row starts with the unready colour, since nothing has been picked yet.
        _textRows[index].style.backgroundColor = _unreadyColor;

        foreach (var option in _characterRows[index].Children().ToList())
        {
            option.style.display = DisplayStyle.Flex;
        }
    }

    public void CharacterDisconnect(int index)
    {
        _textRows[index][0].style.display = DisplayStyle.None;
        _textRows[index][1].style.display = DisplayStyle.None;
        _textRows[index][2].style.display = DisplayStyle.Flex;

        _textRows[index].style.backgroundColor = _unconnectedColor;

        foreach (var option in _characterRows[index].Children().ToList())
        {
            option.style.display = DisplayStyle.None;
        }
    }

    public void SetCharacterReady(int index, bool value)
    {
        if (value)
        {
            _textRows[index].style.backgroundColor = _readyColor;
        }
        else
        {
            _textRows[index].style.backgroundColor = _unreadyColor;
        }
    }

    /// <summary>
    /// The option classes stack: index 3 holds option-2, option-3 and option-4, also when it is
    /// reached by wrapping from 0. Index 2 keeps option-2 from the step before it.
    /// </summary>
    public void SetSelection(int rowIndex, int characterIndex)
    {
        if (characterIndex == 0)
        {
            _characterRows[rowIndex].RemoveFromClassList("option-2");
            _characterRows[rowIndex].RemoveFromClassList("option-3");
            _characterRows[rowIndex].RemoveFromClassList("option-4");
        }
        else if (characterIndex == 1)
        {
            _characterRows[rowIndex].AddToClassList("option-2");
            _characterRows[rowIndex].RemoveFromClassList("option-3");
            _characterRows[rowIndex].RemoveFromClassList("option-4");
        }
        else if (characterIndex == 2)
        {
            _characterRows[rowIndex].AddToClassList("option-3");
            _characterRows[rowIndex].RemoveFromClassList("option-4");
        }
        else if (characterIndex == 3)
        {
            _characterRows[rowIndex].AddToClassList("option-2");
            _characterRows[rowIndex].AddToClassList("option-3");
            _characterRows[rowIndex].AddToClassList("option-4");
        }

        // Only the option whose position equals characterIndex loses character-background and
        // every other option gets it; for example, index 2 marks the third child.
        List<VisualElement> children = _characterRows[rowIndex].Children().ToList();

        for (int i = 0; i < children.Count; i++)
        {
            if (i == characterIndex)
            {
                children[i].RemoveFromClassList("character-background");
            }
            else
            {
                children[i].AddToClassList("character-background");
            }
        }
    }
}
