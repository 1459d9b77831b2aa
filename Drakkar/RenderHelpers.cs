using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// A blob shadow under its parent. While calculate is on (owners turn it off while unseen) it lies
    /// each frame on the floor below its parent. ColorOffset lightens it (0 is the full shadow); it is
    /// kept on its renderer's material as "_ColorOffset".
    /// </summary>
    public class ShadowBlob : MonoBehaviour
    {
        public bool calculate = true;

        private float colorOffset;

        public float ColorOffset
        {
            get { return colorOffset; }
            set
            {
                colorOffset = value;
                if (renderer) renderer.material.SetFloat("_ColorOffset", value);
            }
        }

        private void LateUpdate()
        {
            RaycastHit hit;
            Transform owner = transform.parent;
            if (calculate && owner && Physics.Raycast(owner.position + Vector3.up * 0.5f, Vector3.down, out hit, 50f, 1 << LayerMask.NameToLayer("Floor")))
            {
                transform.position = hit.point + Vector3.up * 0.02f;
            }
        }
    }

    /// <summary>
    /// A flat quad of side scale (its design size) and colour col. RebuildQuad remakes it at another
    /// size (0 collapses it); SetColor tints it through its renderer's material.
    /// </summary>
    public class QuadMapper : MonoBehaviour
    {
        public float scale = 1f;
        public Color col = Color.white;

        /// <summary>The quad's width and height as last built.</summary>
        internal Vector2 size;

        public void RebuildQuad(float scale, float ratio)
        {
            size = new Vector2(scale * ratio, scale);
        }

        public void SetColor(Color color)
        {
            if (renderer) renderer.material.color = color;
        }

        private void Awake()
        {
            RebuildQuad(scale, 1f);
        }
    }

    /// <summary>Spins its object: Rotation is in degrees per second about each local axis.</summary>
    public class Rotator : MonoBehaviour
    {
        public Vector3 Rotation;
        public Transform _transform;

        private void Awake()
        {
            _transform = transform;
        }

        private void Update()
        {
            _transform.Rotate(Rotation * Time.deltaTime);
        }
    }

    /// <summary>A weapon's trail: while on (Start to Stop) it keeps where its object passed in the last Life seconds.</summary>
    public class Trail_Generator : MonoBehaviour
    {
        public float Life = 0.2f;

        internal readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> times = new List<float>();
        private bool emitting;

        public void Start()
        {
            emitting = true;
        }

        public void Stop()
        {
            emitting = false;
        }

        private void LateUpdate()
        {
            while (times.Count > 0 && Time.time - times[0] > Life)
            {
                times.RemoveAt(0);
                points.RemoveAt(0);
            }
            if (!emitting) return;
            times.Add(Time.time);
            points.Add(transform.position);
        }
    }
}

namespace Drakkar.TextBox
{
    /// <summary>A text box; its colour is shown through its renderer's material.</summary>
    public class CCText : MonoBehaviour
    {
        [SerializeField]
        private Color color = Color.white;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                if (renderer) renderer.material.color = value;
            }
        }
    }
}
