// Stand-in for the Unity engine's Transform, RectTransform and Camera: a parent chain of
// positions and scales, UI rectangles from size and pivot, and an orthographic camera that maps
// screen pixels to world units. Not the engine: nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>Only rotations about z are used: no parent rotation is composed.</summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>Setting it keeps the local position, as Instantiate with a parent does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                var offset = value - parent.position;
                var scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>The rectangle in local units around the pivot.</summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public class Camera : Component
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public Color backgroundColor { get; set; }

        /// <summary>The first active camera of the scene.</summary>
        public static Camera main => Engine.Scene.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var center = transform.position;
            return new Vector3(center.x + (screen.x - Screen.width / 2f) * UnitsPerPixel, center.y + (screen.y - Screen.height / 2f) * UnitsPerPixel, center.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var center = transform.position;
            return new Vector3((world.x - center.x) / UnitsPerPixel + Screen.width / 2f, (world.y - center.y) / UnitsPerPixel + Screen.height / 2f, world.z - center.z);
        }
    }
}
