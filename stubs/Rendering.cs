// Stands in for Unity's sprites and sprite renderer: a sprite is a named blank placeholder, and
// Host.Show draws a renderer as its sprite's first letter.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }
}
