using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;

namespace MelriRex.Helpers
{
    /// <summary>
    /// Fills a TextBlock from text with simple tags: &lt;b&gt;, &lt;i&gt;, &lt;u&gt; (nestable) and
    /// &lt;br/&gt;. Text that is not well-formed is shown as it is.
    /// </summary>
    public static class TextBlockFormatter
    {
        /// <summary>
        /// Appends to the TextBlock's existing inlines; it does not clear them first.
        /// </summary>
        public static void SetFormattedText(TextBlock textBlock, string formattedText)
        {
            XElement root;
            try
            {
                // The root lets text with several top-level tags parse as one element;
                // PreserveWhitespace keeps a space that stands alone between two tags. A stray &
                // or < still fails the parse.
                root = XElement.Parse("<r>" + formattedText + "</r>", LoadOptions.PreserveWhitespace);
            }
            catch (XmlException)
            {
                textBlock.Inlines.Add(new Run(formattedText));
                return;
            }
            foreach (XNode node in root.Nodes())
                textBlock.Inlines.Add(ToInline(node));
        }

        private static Inline ToInline(XNode node)
        {
            var elem = node as XElement;
            if (elem == null)
                return new Run(node is XText ? ((XText)node).Value : "");
            if (elem.Name.LocalName == "br")
                return new LineBreak();
            Span span;
            switch (elem.Name.LocalName)
            {
                case "b": span = new Bold(); break;
                case "i": span = new Italic(); break;
                case "u": span = new Underline(); break;
                // An unknown tag keeps its text with no formatting.
                default: span = new Span(); break;
            }
            foreach (XNode child in elem.Nodes())
                span.Inlines.Add(ToInline(child));
            return span;
        }
    }
}
