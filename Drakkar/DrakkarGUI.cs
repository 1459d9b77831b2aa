using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// A GUI: on Awake it loads the view "GUI/&lt;its GameObject's name&gt;" from Resources and
    /// registers in D_DrakkarGUI.Table under that name. The view is plain text, one sprite a line:
    ///   name x y width height [button] [hidden] [frame=N] [color=r,g,b,a] [driver=Object]
    ///                          [states=S0|S1|...]   (each S is "-" or "x,y": where SetState moves it)
    /// in GUI units (see Sprite), and lines for the GUI itself: "@layer N" (default 1), "@main"
    /// (the in-game HUD), "@hidden" (starts hidden), "@transform x y" (one CustomTransforms entry,
    /// a child at that localPosition). A driver is the GameObject of that name, made if missing.
    /// "#" starts a comment. The line order is the order of Sprites and GetSpriteArray.
    /// </summary>
    public class DrakkarGUI : MonoBehaviour
    {
        public Sprite[] Sprites;
        public Dictionary<string, Sprite> SpriteTable = new Dictionary<string, Sprite>();
        public Transform[] CustomTransforms;
        public int Layer = 1;
        public bool Main;

        private bool render = true;

        /// <summary>Active and rendering: its sprites are drawn and its buttons answer.</summary>
        public bool Visible
        {
            get { return render && gameObject.activeInHierarchy; }
        }

        internal static float PixelsPerUnit
        {
            get { return Screen.height * 0.5f; }
        }

        internal static Vector2 ToPixels(Vector2 gui)
        {
            return new Vector2(Screen.width * 0.5f + gui.x * PixelsPerUnit, Screen.height * 0.5f + gui.y * PixelsPerUnit);
        }

        internal static Vector2 ToGUI(Vector2 pixel)
        {
            return new Vector2((pixel.x - Screen.width * 0.5f) / PixelsPerUnit, (pixel.y - Screen.height * 0.5f) / PixelsPerUnit);
        }

        private void Awake()
        {
            bool hidden = Load(Resources.Load<TextAsset>("GUI/" + gameObject.name).text);
            D_DrakkarGUI.Register(this);
            if (hidden) Hide();
        }

        private bool Load(string view)
        {
            bool hidden = false;
            List<Sprite> sprites = new List<Sprite>();
            List<Transform> transforms = new List<Transform>();
            foreach (string raw in view.Split('\n'))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] f = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                switch (f[0])
                {
                    case "@layer": Layer = int.Parse(f[1]); continue;
                    case "@main": Main = true; continue;
                    case "@hidden": hidden = true; continue;
                    case "@transform":
                        Transform t = new GameObject(name + "_T" + transforms.Count).transform;
                        t.parent = transform;
                        t.localPosition = new Vector3(Num(f[1]), Num(f[2]), 0);
                        transforms.Add(t);
                        continue;
                }
                Sprite s = new Sprite(this, f[0], new Vector2(Num(f[1]), Num(f[2])), new Vector2(Num(f[3]), Num(f[4])));
                for (int i = 5; i < f.Length; i++)
                {
                    string[] kv = f[i].Split('=');
                    switch (kv[0])
                    {
                        case "button": s.button = true; break;
                        case "hidden": s.enable = false; break;
                        case "frame": s.SetFrame(int.Parse(kv[1])); break;
                        case "color":
                            float[] c = System.Array.ConvertAll(kv[1].Split(','), Num);
                            s.color = new Color(c[0], c[1], c[2], c[3]);
                            break;
                        case "driver":
                            GameObject d = GameObject.Find(kv[1]);
                            s.DrivenBy.Driver = (d != null ? d : new GameObject(kv[1])).transform;
                            break;
                        case "states":
                            string[] st = kv[1].Split('|');
                            s.statePositions = new Vector2?[st.Length];
                            for (int k = 0; k < st.Length; k++)
                            {
                                if (st[k] == "-") continue;
                                string[] xy = st[k].Split(',');
                                s.statePositions[k] = new Vector2(Num(xy[0]), Num(xy[1]));
                            }
                            break;
                    }
                }
                sprites.Add(s);
                SpriteTable[s.Name] = s;
            }
            Sprites = sprites.ToArray();
            CustomTransforms = transforms.ToArray();
            return hidden;
        }

        private static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The named sprite, or null.</summary>
        public Sprite GetSprite(string spriteName)
        {
            Sprite s;
            return SpriteTable.TryGetValue(spriteName, out s) ? s : null;
        }

        /// <summary>count sprites in view order, starting at the named one.</summary>
        public Sprite[] GetSpriteArray(string first, int count)
        {
            Sprite[] result = new Sprite[count];
            System.Array.Copy(Sprites, System.Array.IndexOf(Sprites, SpriteTable[first]), result, 0, count);
            return result;
        }

        /// <summary>Activates the GUI's GameObject (its components' OnEnable run).</summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>Deactivates the GUI's GameObject (its components' OnDisable run).</summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>Stops or resumes drawing (and its buttons) while the GameObject stays active.</summary>
        public void SetRender(bool on)
        {
            render = on;
        }

        /// <summary>Where a world object appears on screen, in GUI units (z = 0).</summary>
        public Vector3 ConvertToGUIPosition(Transform target, Camera cam)
        {
            Vector3 p = cam.WorldToScreenPoint(target.position);
            Vector2 g = ToGUI(new Vector2(p.x, p.y));
            return new Vector3(g.x, g.y, 0);
        }
    }

    /// <summary>The GUIs drawn on one layer, shown or hidden together (SetRender).</summary>
    public class DrakkarGUILayer
    {
        public readonly List<DrakkarGUI> GUIs = new List<DrakkarGUI>();

        public void Show()
        {
            foreach (DrakkarGUI g in GUIs) g.SetRender(true);
        }

        public void Hide()
        {
            foreach (DrakkarGUI g in GUIs) g.SetRender(false);
        }
    }
}
