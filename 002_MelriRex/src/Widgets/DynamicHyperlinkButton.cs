/*
 * Button with a public DynamicURI string; its click override only calls the base Button behavior.
 */
using System.Windows;
using System.Windows.Controls;


namespace MelriRex.Widgets
{
    public class DynamicHyperlinkButton : Button
    {
        public string DynamicURI = "";
        protected override void OnClick()
        {
            base.OnClick();
        }
    }
}
