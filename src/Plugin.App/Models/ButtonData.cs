/*
 * Holds one numpad key for the tips window: its label, its kind and an IsClean flag.
 */
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Numpad button data
    /// </summary>
    public class ButtonData
    {
        public string Content { get; set; }

        public bool IsClean { get; set; }

        public ButtonType Type { get; set; }
    }
}
