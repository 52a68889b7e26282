// Stand-in for Unity's engine, which no registry serves: what renderers, the camera and the UI hold.
// Nothing is drawn; the example prints what these hold.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color { get; set; }

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _ownMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// The getter gives the renderer its own copy of an assigned material, as Unity does, so
        /// that colouring one renderer colours no other.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material is not null)
                {
                    _material = new Material(_material);
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = false;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    /// <summary>
    /// A perspective camera looking along +z from its position.
    /// </summary>
    public class Camera : Behaviour
    {
        private readonly float _fieldOfView = 60f;

        public static Camera main => (Camera)FindObjectOfType(typeof(Camera));

        /// <summary>
        /// The point's z is the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float halfHeight = (float)Math.Tan(_fieldOfView * Math.PI / 360.0) * point.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.position + new Vector3(
                (point.x / Screen.width * 2f - 1f) * halfWidth,
                (point.y / Screen.height * 2f - 1f) * halfHeight,
                point.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; }
    }
}

namespace Unity.VectorGraphics
{
    using UnityEngine;

    public class SVGImage : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }
}
