// Stands in for Unity's tilemaps (UnityEngine.Tilemaps) and the rule tile of its 2D extras: a
// tilemap keeps which tile stands in each cell; with a TilemapCollider2D its cells are solid.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();

        /// <summary>
        /// In this stub a null tile is stored and HasTile still reports the cell, unlike Unity,
        /// where SetTile with null removes the tile.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile) => _tiles[position] = tile;
        public bool HasTile(Vector3Int position) => _tiles.ContainsKey(position);

        // Draws each tile as '#', and each sprite at its cell as its name's first letter.
        internal void Draw(StringBuilder text, List<SpriteRenderer> sprites)
        {
            if (_tiles.Count == 0)
            {
                return;
            }
            int minX = _tiles.Keys.Min(p => p.x), maxX = _tiles.Keys.Max(p => p.x);
            int minY = _tiles.Keys.Min(p => p.y), maxY = _tiles.Keys.Max(p => p.y);
            char[][] rows = Enumerable.Range(0, maxY - minY + 1)
                .Select(row => Enumerable.Range(minX, maxX - minX + 1).Select(x => HasTile(new Vector3Int(x, maxY - row, 0)) ? '#' : '.').ToArray())
                .ToArray();
            foreach (SpriteRenderer renderer in sprites.Where(s => s.sprite != null))
            {
                int column = Mathf.FloorToInt(renderer.transform.position.x) - minX;
                int row = maxY - Mathf.FloorToInt(renderer.transform.position.y);
                if (row >= 0 && row < rows.Length && column >= 0 && column < rows[row].Length)
                {
                    rows[row][column] = renderer.sprite.name[0];
                }
            }
            foreach (char[] row in rows)
            {
                text.Append(row).Append('\n');
            }
        }
    }

    public class TilemapCollider2D : Collider2D
    {
        internal override bool Meets(Vector2 centre, float radius)
        {
            Tilemap map = GetComponent<Tilemap>();
            for (int x = Mathf.FloorToInt(centre.x - radius); x <= Mathf.FloorToInt(centre.x + radius); x++)
            {
                for (int y = Mathf.FloorToInt(centre.y - radius); y <= Mathf.FloorToInt(centre.y + radius); y++)
                {
                    if (map.HasTile(new Vector3Int(x, y, 0)) && Physics2D.Meets(new Vector2(x, y), new Vector2(x + 1, y + 1), centre, radius))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Carries no rules or sprite in this stub, unlike the 2D extras rule tile.
    /// </summary>
    public class RuleTile : Tilemaps.TileBase { }
}
