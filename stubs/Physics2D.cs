// Stands in for Unity's 2D physics: bodies with gravity, forces and impulses that stop at solid
// tiles, box, tilemap and polygon colliders, circle overlaps and the trigger-enter message.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        internal Vector2 force;

        // A force acts over the next fixed step; an impulse changes the velocity at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                this.force += force / mass * 0.02f;
            }
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        internal virtual bool Meets(Vector2 centre, float radius) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal Vector2 Min => (Vector2)transform.position + offset - size / 2;
        internal Vector2 Max => (Vector2)transform.position + offset + size / 2;

        internal override bool Meets(Vector2 centre, float radius) => Physics2D.Meets(Min, Max, centre, radius);
    }

    // The camera confiner: it keeps its path and takes no part in overlaps.
    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] _path = new Vector2[0];

        public void SetPath(int index, Vector2[] points) => _path = points.ToArray();
        public Vector2[] GetPath(int index) => _path.ToArray();
    }

    public static class Physics2D
    {
        public static readonly Vector2 gravity = new Vector2(0, -9.81f);
        private const float Margin = 1e-4f;
        private static readonly HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Host.Find<Collider2D>().Where(c => c.Meets(point, radius)).ToArray();

        internal static bool Meets(Vector2 min, Vector2 max, Vector2 centre, float radius)
        {
            float dx = centre.x - Math.Clamp(centre.x, min.x, max.x);
            float dy = centre.y - Math.Clamp(centre.y, min.y, max.y);
            return dx * dx + dy * dy < radius * radius;
        }

        internal static void Reset() => _touching.Clear();

        /// <summary>
        /// One fixed step: each body gains gravity and its pending force, moves first along x then
        /// along y, stops at solid cells, and sends OnTriggerEnter2D to the triggers it begins to
        /// overlap.
        /// </summary>
        internal static void Simulate(float step)
        {
            List<Tilemap> solid = Host.Find<TilemapCollider2D>().Select(c => c.GetComponent<Tilemap>()).ToList();
            List<BoxCollider2D> triggers = Host.Find<BoxCollider2D>().Where(c => c.isTrigger).ToList();
            foreach (Rigidbody2D body in Host.Find<Rigidbody2D>())
            {
                body.velocity += body.force + gravity * step;
                body.force = default;
                BoxCollider2D box = body.GetComponent<BoxCollider2D>();
                if (!Slide(solid, box, 0, body.velocity.x * step))
                {
                    body.velocity = new Vector2(0, body.velocity.y);
                }
                if (!Slide(solid, box, 1, body.velocity.y * step))
                {
                    body.velocity = new Vector2(body.velocity.x, 0);
                }
                foreach (BoxCollider2D trigger in triggers)
                {
                    bool overlapping = box.Min.x < trigger.Max.x && trigger.Min.x < box.Max.x
                        && box.Min.y < trigger.Max.y && trigger.Min.y < box.Max.y;
                    if (!overlapping)
                    {
                        _touching.Remove((box, trigger));
                    }
                    else if (_touching.Add((box, trigger)))
                    {
                        trigger.gameObject.components.OfType<MonoBehaviour>().ToList()
                            .ForEach(b => Host.Call(b, "OnTriggerEnter2D", box));
                    }
                }
            }
        }

        // Moves the box along one axis in steps of at most a quarter cell; at a solid cell it stops
        // flush against it and returns false.
        private static bool Slide(List<Tilemap> solid, BoxCollider2D box, int axis, float distance)
        {
            while (distance != 0)
            {
                float step = Math.Clamp(distance, -0.25f, 0.25f);
                distance -= step;
                box.transform.position += Along(axis, step);
                if (Blocked(solid, box.Min, box.Max))
                {
                    float edge = axis == 0 ? (step > 0 ? box.Max.x : box.Min.x) : (step > 0 ? box.Max.y : box.Min.y);
                    float back = step > 0 ? edge - Mathf.FloorToInt(edge - Margin) : edge - Mathf.FloorToInt(edge + Margin) - 1;
                    box.transform.position -= Along(axis, back);
                    return false;
                }
            }
            return true;
        }

        private static Vector3 Along(int axis, float distance) =>
            axis == 0 ? new Vector3(distance, 0, 0) : new Vector3(0, distance, 0);

        private static bool Blocked(List<Tilemap> solid, Vector2 min, Vector2 max)
        {
            for (int x = Mathf.FloorToInt(min.x + Margin); x <= Mathf.FloorToInt(max.x - Margin); x++)
            {
                for (int y = Mathf.FloorToInt(min.y + Margin); y <= Mathf.FloorToInt(max.y - Margin); y++)
                {
                    if (solid.Any(map => map.HasTile(new Vector3Int(x, y, 0))))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
