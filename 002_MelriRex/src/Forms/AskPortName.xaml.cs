/*
 * Dialog that collects port names for a schematic select tool. OK stays disabled while the trimmed
 * text is empty; confirming expands macros in the text, queues each resulting name on the tool's
 * PortNameList and closes with a true result.
 */
using MelriRex.ToolProcs.Sch;
using System;
using Framework;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for AskPortName.xaml
    /// </summary>
    public partial class AskPortName : Window
    {
        /// <summary>
        /// Receives the expanded names; the dialog fills it but does not create it.
        /// </summary>
        SchSelectTool   _selTool;

        public AskPortName(SchSelectTool selTool)
        {
            InitializeComponent();

            _selTool = selTool;
            // The edit box starts empty, so OK starts disabled until the TextChanged handler
            // enables it.
            OKButton.IsEnabled = false;

            ValEdit.Focus();
        }

        private void Ok()
        {
            string  s = ValEdit.Text.Trim();
            if (s.Length == 0)
            {
                return;
            }

            // Clearing first makes earlier queued names get replaced rather than appended to.
            _selTool.PortNameList.Clear();
            List<string>    list = StringUtils.ExpandStringMacros(s);
            foreach (string item in list)
            {
                _selTool.PortNameList.Enqueue(item);
            }

            DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Ok();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ValEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            string  s = t.Text.Trim();
            if (s.Length == 0)
            {
                OKButton.IsEnabled = false;
                return;
            }

            OKButton.IsEnabled = true;
        }
    }
}
