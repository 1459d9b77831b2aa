using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// One GUI element of a DrakkarGUI, loaded from its view. Positions and sizes are GUI units:
    /// origin at the screen centre, y up, the screen height is 2 units (so 1 unit is half the
    /// screen height in pixels). A sprite driven by a transform is drawn at its own position plus
    /// the driver's localPosition. Rendering is a placeholder: the values are kept for reading.
    /// </summary>
    public class Sprite
    {
        public class Frames
        {
            public int CurrentFrame;
        }

        public class Driven
        {
            /// <summary>Moves the sprite by its localPosition (GUI units); null if not driven.</summary>
            public Transform Driver;
        }

        public class Snapshot
        {
            public Vector2 Position;
        }

        public string Name { get; private set; }
        public DrakkarGUI gui;
        /// <summary>Id of the touch that last pressed or released this button.</summary>
        public int touchID = -1;
        /// <summary>Shown; a button also answers only while shown.</summary>
        public bool enable = true;
        /// <summary>Answers taps and the GUI driver's confirm (set in the view or by SetEnableButton).</summary>
        public bool button;
        public Color color = Color.white;
        public Frames FrameSettings = new Frames();
        public Driven DrivenBy = new Driven();
        public Snapshot InitialState = new Snapshot();

        public string Text { get; private set; } = string.Empty;
        public int State { get; private set; }
        public Vector2 Position { get; private set; }
        public Vector2 Size { get; private set; }
        public Vector2 Scale { get; private set; } = Vector2.one;
        public float Roll { get; private set; }

        /// <summary>Where SetState(n) moves the sprite (GUI units), per state; null keeps it.</summary>
        internal Vector2?[] statePositions = new Vector2?[0];

        public Sprite(DrakkarGUI owner, string name, Vector2 position, Vector2 size)
        {
            gui = owner;
            Name = name;
            Position = position;
            Size = size;
            InitialState.Position = position;
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public void SetEnable(bool on)
        {
            enable = on;
        }

        /// <summary>Shows and makes a button, or hides and stops answering.</summary>
        public void SetEnableButton(bool on)
        {
            enable = on;
            button = on;
        }

        public void SetScale(float x, float y)
        {
            Scale = new Vector2(x, y);
        }

        public void SetAlpha(float alpha)
        {
            color.a = alpha;
        }

        public void SetColor(Color c)
        {
            color = c;
        }

        /// <summary>Rotation in radians.</summary>
        public void SetRoll(float radians)
        {
            Roll = radians;
        }

        public void SetPosition(float x, float y)
        {
            Position = new Vector2(x, y);
        }

        /// <summary>Moves onto the target sprite's drawn position.</summary>
        public void SetPosition(Sprite target)
        {
            Position = target.GUIPosition - DriverOffset;
        }

        public void SetPositionY(float y)
        {
            Position = new Vector2(Position.x, y);
        }

        /// <summary>Centres the sprite on a screen pixel.</summary>
        public void SetPixelPosition(Vector2 pixel)
        {
            Position = DrakkarGUI.ToGUI(pixel) - DriverOffset;
        }

        public void SetFrame(int frame)
        {
            FrameSettings.CurrentFrame = frame;
        }

        /// <summary>Sets the state (e.g. 0 unlocked, 2 locked) and moves to its position, if the view gives one.</summary>
        public void SetState(int state)
        {
            State = state;
            if (state < statePositions.Length && statePositions[state].HasValue) Position = statePositions[state].Value;
        }

        /// <summary>Drawn size in pixels, scale included.</summary>
        public Vector2 GetPixelSize()
        {
            return new Vector2(Size.x * Scale.x, Size.y * Scale.y) * DrakkarGUI.PixelsPerUnit;
        }

        /// <summary>Drawn centre in screen pixels (origin bottom left, as touches).</summary>
        public Vector2 GetPixelPosition()
        {
            return DrakkarGUI.ToPixels(GUIPosition);
        }

        internal Vector2 DriverOffset
        {
            get { return DrivenBy.Driver == null ? Vector2.zero : new Vector2(DrivenBy.Driver.localPosition.x, DrivenBy.Driver.localPosition.y); }
        }

        internal Vector2 GUIPosition
        {
            get { return Position + DriverOffset; }
        }

        /// <summary>Whether a screen pixel lies in the drawn rectangle (roll ignored).</summary>
        internal bool Contains(Vector2 pixel)
        {
            Vector2 d = pixel - GetPixelPosition();
            Vector2 half = GetPixelSize() * 0.5f;
            return Mathf.Abs(d.x) <= half.x && Mathf.Abs(d.y) <= half.y;
        }

        /// <summary>An enabled button on a shown GUI.</summary>
        internal bool Answers
        {
            get { return enable && button && gui != null && gui.Visible; }
        }
    }
}
