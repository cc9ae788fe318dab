/*
 * Attached properties that rewrite a TextBox's text as a length in the units of the active
 * CommonController. ConvertToUnits records the text when the box gains focus and converts it when
 * the box loses focus. ConvertToUnitsOnEnter converts on the Return key and then clears keyboard
 * focus. Convert parses the text with UnitFuncs. If the parse succeeds it writes back the
 * formatted value; if it gives BadValue it restores the recorded text. All boxes using these
 * properties share one static field for the recorded text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Geom;
using MelriRex.Controllers;

namespace MelriRex.Behaviors
{
    public class ConvertToUnitsBehavior
    {
        public static readonly DependencyProperty ConvertToUnitsProperty =
            DependencyProperty.RegisterAttached("ConvertToUnits", typeof(bool), typeof(ConvertToUnitsBehavior), new UIPropertyMetadata(false, ConvertToUnitsChanged));

        public static readonly DependencyProperty ConvertToUnitsOnEnterProperty =
            DependencyProperty.RegisterAttached("ConvertToUnitsOnEnter", typeof(bool), typeof(ConvertToUnitsBehavior), new UIPropertyMetadata(false, ConvertToUnitsOnEnterChanged));

        /// <summary>
        /// Holds the last good text. It is set on GotFocus and after each successful conversion,
        /// and written back when parsing fails. Because it is static, it holds whatever the box
        /// that set it last put there.
        /// </summary>
        private static string _text;

        public static void SetConvertToUnits(TextBox textBox, bool value)
        {
            textBox.SetValue(ConvertToUnitsProperty, value);
        }

        public static void SetConvertToUnitsOnEnter(TextBox textBox, bool value)
        {
            textBox.SetValue(ConvertToUnitsOnEnterProperty, value);
        }

        /// <summary>
        /// Reads the units from CadFramework.CurrentController, so that controller must be a
        /// CommonController. A successful parse rewrites the box in the format given by
        /// UnitFuncs.ToString and records the result as the new good text.
        /// </summary>
        private static void Convert(TextBox textBox)
        {
            CommonController controller = Framework.CadFramework.CurrentController as CommonController;
            Units units = controller.CurrentUnits;
            int value = UnitFuncs.Parse(textBox.Text, units);
            if (value != UnitFuncs.BadValue)
            {
                string valueText = UnitFuncs.ToString(value, units);
                textBox.Text = valueText;
                _text = valueText;
            }
            else textBox.Text = _text;
        }

        /// <summary>
        /// Adds the handlers when the value becomes true and removes them when it becomes false.
        /// WPF calls this callback only on a real change, so the handlers are not added twice.
        /// </summary>
        private static void ConvertToUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null) return;
            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
            {
                textBox.GotFocus += SetInitialText;
                textBox.LostFocus += ConvertToUnitsFormat;
            }
            else
            {
                textBox.GotFocus -= SetInitialText;
                textBox.LostFocus -= ConvertToUnitsFormat;
            }
        }

        /// <summary>
        /// Same add-or-remove pattern as ConvertToUnitsChanged, for the KeyDown handler only.
        /// </summary>
        private static void ConvertToUnitsOnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null) return;
            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
            {
                textBox.KeyDown += ConvertToUnitsFormatOnEnter;
            }
            else
            {
                textBox.KeyDown -= ConvertToUnitsFormatOnEnter;
            }
        }

        static void SetInitialText(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) return;
            _text = textBox.Text;

        }

        static void ConvertToUnitsFormat(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) return;
            Convert(textBox);
        }

        static void ConvertToUnitsFormatOnEnter(object sender, KeyEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) return;

            // Only Return converts the text; every other key passes through untouched.
            if (e.Key == Key.Return)
            {
                Convert(textBox);
                Keyboard.ClearFocus();
            }
        }
    }
}
