using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>The parameter block a message carries (State_Controller.Params).</summary>
    [Serializable]
    public class SC_Params
    {
        public float F1, F2, F3;
        public int P1, P2, P3;
        public object O1, O2, O3;
    }

    /// <summary>
    /// Whole-object looks laid over the materials of every renderer under the object: "Hit" (the
    /// white flash) and "Freeze" (the ice tint). Reset puts the original colours back.
    /// </summary>
    public class SC_Skin
    {
        private static readonly Dictionary<string, Color> looks = new Dictionary<string, Color>
        {
            { "Hit", Color.white },
            { "Freeze", new Color(0.5f, 0.8f, 1f, 1f) },
        };

        private readonly GameObject owner;
        private Material[] materials;
        private Color[] original;

        /// <summary>The look on now, or null.</summary>
        public string Current { get; private set; }

        public SC_Skin(GameObject owner)
        {
            this.owner = owner;
        }

        public void SetSkin(string name)
        {
            Color c;
            if (!looks.TryGetValue(name, out c)) return;
            if (materials == null)
            {
                List<Material> list = new List<Material>();
                foreach (Renderer r in owner.GetComponentsInChildren<Renderer>(true)) list.AddRange(r.materials);
                materials = list.ToArray();
                original = Array.ConvertAll(materials, m => m.color);
            }
            foreach (Material m in materials) m.color = c;
            Current = name;
        }

        public void Reset()
        {
            if (materials != null)
            {
                for (int i = 0; i < materials.Length; i++) materials[i].color = original[i];
            }
            Current = null;
        }
    }

    /// <summary>Backs up, sets and restores the speed of every animation state (a freeze stops them).</summary>
    public class SC_AnimConfig
    {
        private readonly Animation animation;
        private readonly Dictionary<string, float> backup = new Dictionary<string, float>();

        public SC_AnimConfig(Animation animation)
        {
            this.animation = animation;
        }

        public void BackupStatesSpeed()
        {
            if (!animation) return;
            backup.Clear();
            foreach (AnimationState s in animation) backup[s.name] = s.speed;
        }

        public void SetStatesSpeed(float speed)
        {
            if (!animation) return;
            foreach (AnimationState s in animation) s.speed = speed;
        }

        public void RestoreStatesSpeed()
        {
            if (!animation) return;
            float speed;
            foreach (AnimationState s in animation)
            {
                if (backup.TryGetValue(s.name, out speed)) s.speed = speed;
            }
        }
    }

    /// <summary>
    /// Root motion. The art's clips would carry it; here each moving clip's forward speed (units per
    /// second) is listed in Clips. Each physics step, while enabled, the object goes forward in its
    /// facing at the summed speed of the playing clips (times their weight), scaled per axis by
    /// MoveVectorScale and overall by MoveScale, and moves OffsetVelocity more (a displacement for
    /// this step). With a Rigidbody the root speed becomes its horizontal velocity (gravity keeps the
    /// vertical one) and the offset goes through MovePosition; without one the transform moves.
    /// </summary>
    public class RootMove : MonoBehaviour
    {
        [Serializable]
        public class ClipSpeed
        {
            public string Clip;
            public float Speed;
        }

        public ClipSpeed[] Clips = new ClipSpeed[0];
        public Vector3 MoveVectorScale = Vector3.one;
        public Vector3 OffsetVelocity;
        public float MoveScale = 1f;

        /// <summary>Turns the object to face yaw degrees around the vertical axis.</summary>
        public void SetOrientation(float yaw)
        {
            transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        }

        private void FixedUpdate()
        {
            float speed = 0f;
            Animation a = animation;
            if (a)
            {
                foreach (ClipSpeed c in Clips)
                {
                    AnimationState s = a[c.Clip];
                    if (s != null && s.enabled) speed += c.Speed * s.weight * s.speed;
                }
            }
            Vector3 v = transform.rotation * Vector3.Scale(MoveVectorScale, new Vector3(0f, 0f, speed)) * MoveScale;
            Rigidbody rb = rigidbody;
            if (rb && !rb.isKinematic)
            {
                rb.velocity = new Vector3(v.x, rb.velocity.y, v.z);
                if (OffsetVelocity != Vector3.zero) rb.MovePosition(rb.position + OffsetVelocity);
            }
            else
            {
                transform.position += v * Time.deltaTime + OffsetVelocity;
            }
        }
    }
}
