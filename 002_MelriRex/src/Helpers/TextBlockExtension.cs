/*
 * Replaces a TextBlock's content with formatted text: existing inlines are cleared first, so
 * TextBlockFormatter's output replaces it rather than appends.
 */
using System.Windows.Controls;

namespace MelriRex.Helpers
{
    public static class TextBlockExtension
    {
        public static void SetFormattedText(this TextBlock textBlock, string formattedText)
        {
            textBlock.Inlines.Clear();
            TextBlockFormatter.SetFormattedText(textBlock, formattedText);
        }
    }
}
