namespace Drakkar
{
    /// <summary>
    /// Pad and keyboard selection over a row of buttons (see DrakkarInput.SetGUIDriver): the
    /// selection moves by one element and stops at the ends, or wraps with WrapSelection; each
    /// move plays the sound. A confirm fires DrakkarInput.Button on the selected sprite.
    /// </summary>
    public class GUIDriver
    {
        private Sprite[] sprites = new Sprite[0];
        private AudioManager audio;
        private SoundFX sound;

        public bool WrapSelection;
        public int CurrentElement;

        public void AssumeSprites(Sprite[] elements)
        {
            sprites = elements;
        }

        public void SetSound(AudioManager manager, SoundFX fx)
        {
            audio = manager;
            sound = fx;
        }

        internal Sprite Selected
        {
            get { return CurrentElement >= 0 && CurrentElement < sprites.Length ? sprites[CurrentElement] : null; }
        }

        internal void Move(int step)
        {
            int next = CurrentElement + step;
            if (next < 0 || next >= sprites.Length)
            {
                if (!WrapSelection) return;
                next = (next + sprites.Length) % sprites.Length;
            }
            CurrentElement = next;
            if (audio != null && sound != null) audio.PlaySound(sound);
        }
    }
}
