// Stands in for Unity's UI Toolkit (UnityEngine.UIElements): visual elements with names, classes,
// children and a style, labels and buttons, and the UIDocument that builds its tree from a .uxml
// file. Nothing is drawn; Host.Show writes the trees as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle
    {
        Flex,
        None
    }

    public struct StyleBackground
    {
        public Sprite sprite;

        public StyleBackground(Sprite sprite) { this.sprite = sprite; }
    }

    /// <summary>
    /// Plain fields in this stub, unlike Unity's IStyle, whose values are StyleEnum and StyleColor
    /// structs that can also hold a keyword.
    /// </summary>
    public class Style
    {
        public DisplayStyle display;
        public Color backgroundColor;
        public StyleBackground backgroundImage;
    }

    public class VisualElement
    {
        public string name;
        public readonly Style style = new Style();
        private readonly List<string> _classes = new List<string>();
        private readonly List<VisualElement> _children = new List<VisualElement>();

        public VisualElement this[int index] => _children[index];
        public IEnumerable<VisualElement> Children() => _children;

        public void AddToClassList(string className)
        {
            if (!_classes.Contains(className))
            {
                _classes.Add(className);
            }
        }

        public void RemoveFromClassList(string className) => _classes.Remove(className);
        public bool ClassListContains(string className) => _classes.Contains(className);

        // The first element of type T with that name, this one or a descendant.
        public T Q<T>(string name) where T : VisualElement =>
            this is T self && this.name == name ? self : _children.Select(c => c.Q<T>(name)).FirstOrDefault(e => e != null);

        internal static VisualElement Read(XElement xml)
        {
            VisualElement element = xml.Name.LocalName switch
            {
                "Label" => new Label(),
                "Button" => new Button(),
                _ => new VisualElement()
            };
            element.name = (string)xml.Attribute("name");
            element._classes.AddRange(((string)xml.Attribute("class") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (element is TextElement textElement)
            {
                textElement.text = (string)xml.Attribute("text");
            }
            // Of the inline style only display: none takes effect in this stub; Unity applies
            // every inline style property in the attribute.
            if (((string)xml.Attribute("style") ?? "").Contains("display: none"))
            {
                element.style.display = DisplayStyle.None;
            }
            element._children.AddRange(xml.Elements().Select(Read));
            return element;
        }

        internal void Write(StringBuilder text, string name, int depth)
        {
            text.Append(' ', depth * 2).Append(GetType().Name).Append(' ').Append(name);
            if (this is TextElement { text: not null } textElement)
            {
                text.Append(" \"").Append(textElement.text).Append('"');
            }
            if (style.display == DisplayStyle.None)
            {
                text.Append(" hidden");
            }
            if (_classes.Count > 0)
            {
                text.Append(" [").Append(string.Join(' ', _classes)).Append(']');
            }
            if (style.backgroundColor != default)
            {
                text.Append(" colour ").Append(style.backgroundColor);
            }
            if (style.backgroundImage.sprite != null)
            {
                text.Append(" sprite ").Append(style.backgroundImage.sprite.name);
            }
            text.Append('\n');
            _children.ForEach(c => c.Write(text, c.name ?? "-", depth + 1));
        }
    }

    public class TextElement : VisualElement
    {
        public string text;
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public event Action clicked;

        internal void Click() => clicked?.Invoke();
    }

    public class UIDocument : MonoBehaviour
    {
        // The .uxml file, from the game's output folder.
        public string visualTreeAsset;
        private VisualElement _root;

        /// <summary>
        /// The tree is read from a file name on first use in this stub, unlike Unity, whose
        /// visualTreeAsset is a VisualTreeAsset reference.
        /// </summary>
        public VisualElement rootVisualElement =>
            _root ??= VisualElement.Read(XDocument.Load(Path.Combine(AppContext.BaseDirectory, visualTreeAsset)).Root);
    }
}
