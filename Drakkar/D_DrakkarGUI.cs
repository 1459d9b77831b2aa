using System.Collections.Generic;

namespace Drakkar
{
    /// <summary>
    /// Every loaded GUI by name, the in-game HUD (MainGUI), the GUI that SPRITE reads (currentGUI)
    /// and the GUI layers. A GUI loaded again under the same name (a new scene) replaces the old.
    /// </summary>
    public static class D_DrakkarGUI
    {
        public static readonly Dictionary<string, DrakkarGUI> Table = new Dictionary<string, DrakkarGUI>();
        public static DrakkarGUI MainGUI;
        public static DrakkarGUI currentGUI;
        public static readonly DrakkarGUILayer[] GUILayers = { new DrakkarGUILayer(), new DrakkarGUILayer(), new DrakkarGUILayer(), new DrakkarGUILayer() };

        internal static void Register(DrakkarGUI gui)
        {
            DrakkarGUI old;
            if (Table.TryGetValue(gui.name, out old)) GUILayers[old.Layer].GUIs.Remove(old);
            Table[gui.name] = gui;
            GUILayers[gui.Layer].GUIs.Add(gui);
            if (gui.Main) MainGUI = gui;
        }

        public static void Show(string guiName)
        {
            Table[guiName].Show();
        }

        /// <summary>Deactivates the GUI's GameObject, so its OnDisable runs.</summary>
        public static void Hide(string guiName)
        {
            Table[guiName].Hide();
        }

        /// <summary>The named sprite of the current GUI, or null.</summary>
        public static Sprite SPRITE(string spriteName)
        {
            return currentGUI == null ? null : currentGUI.GetSprite(spriteName);
        }
    }
}
