using System.Windows.Input;

namespace Framework
{
    /// <summary>
    /// A shortcut key with its modifiers. Two accelerators are equal when key and modifiers
    /// match; the display text plays no part.
    /// </summary>
    public class Accel
    {
        public Key Key { get; private set; }
        public ModifierKeys Modifiers { get; private set; }

        /// <summary>
        /// How the shortcut is shown to the user, e.g. "Ctrl+T"; may be null.
        /// </summary>
        public string KeyText { get; private set; }

        public Accel(Key key, ModifierKeys modifiers) : this(key, modifiers, null)
        {
        }

        public Accel(Key key, ModifierKeys modifiers, string keyText)
        {
            Key = key;
            Modifiers = modifiers;
            KeyText = keyText;
        }

        /// <summary>
        /// keyCode is a Win32 virtual-key code.
        /// </summary>
        public Accel(int keyCode, ModifierKeys modifiers) : this(KeyInterop.KeyFromVirtualKey(keyCode), modifiers, null)
        {
        }

        public override bool Equals(object obj)
        {
            Accel other = obj as Accel;
            return other != null && other.Key == Key && other.Modifiers == Modifiers;
        }

        public override int GetHashCode()
        {
            return ((int)Key << 4) ^ (int)Modifiers;
        }
    }
}
