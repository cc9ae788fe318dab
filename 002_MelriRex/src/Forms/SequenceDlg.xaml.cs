using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.Forms
{
    public partial class SequenceDlg
    {
        private int _direction;

        public int Direction
        {
            get { return _direction; }
            set
            {
                // Keeps non-negative values in 0..3, so the +2 on each arrow click flips to the
                // opposite direction: 3 + 2 = 5 becomes 1. Every set also redraws the arrow and
                // label.
                _direction = value%4;
                ShowDirection();
            }
        }

        private readonly List<SchPort> _portSeqList = new List<SchPort>();

        public SequenceDlg()
        {
            InitializeComponent();
        }

        // Prompt the user for the sequence of port names to apply to the ports in the group.

        public void SequencePorts(IEnumerable<DbBase> groupOfObjects)
        {
            Title = "Sequence Port Names";

            // The group will be partitioned into two groups: off-page port connectors and all else.
            // Only off-page port connectors will be sequenced, the others will be ignored.

            var tempList = new List<SchPort>();

            tempList.AddRange(groupOfObjects.OfType<SchPort>());

            // Only off-page ports, sorted by X then Y. The guess below reads the first two: equal
            // X means a vertical column, so top to bottom (0), otherwise left to right (1).
            _portSeqList.AddRange(
                tempList.Where(obj => obj.IsOffPage)
                    .OrderBy(obj => obj.Location.X)
                    .ThenBy(obj => obj.Location.Y)
                );

            // Calculate our direction guess based on the first couple of items

            if (_portSeqList.Count > 1 && _portSeqList[1].Location.X == _portSeqList[0].Location.X)
                Direction = 0;
            else
                Direction = 1;

            // put initial text in our edit
            ShowInitialText();

            // Blocks until OK or Cancel sets DialogResult.
            ShowDialog();
        }

        // Show a list of the current port names

        private void ShowInitialText()
        {
            var names = _portSeqList.Select(obj => obj.NetName);
            SeqEdit.Text = string.Join(",", names);
        }

        // Set the arrow and text to reflect our current setting

        private void ShowDirection()
        {
            switch (Direction)
            {
                case 0:
                    // The path points down at angle 0; -90 turns it to point right, 90 to point
                    // left.
                    ArrowRot.Angle = 0;
                    SeqText.Text = "Sequence top to bottom";
                    break;
                case 1:
                    ArrowRot.Angle = -90;
                    SeqText.Text = "Sequence left to right";
                    break;
                case 2:
                    ArrowRot.Angle = 180;
                    SeqText.Text = "Sequence bottom to top";
                    break;
                case 3:
                    ArrowRot.Angle = 90;
                    SeqText.Text = "Sequence right to left";
                    break;
            }
        }

        // Reverse the order of the port list and change the input list to match

        private void ReverseButton_Click(object sender, RoutedEventArgs e)
        {
            // OK re-sorts by direction, so this changes only the default name order and, since
            // LINQ ordering is stable, the order of ports that share the sort coordinate.
            _portSeqList.Reverse();
            ShowInitialText();
        }

        private void ArrowHostGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Direction += 2;
        }

        // Get rid of the dialog

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Break the input string into valid names

            var nameTest = SeqEdit.Text.Trim().ToUpper(CultureInfo.InvariantCulture);

            // Empty text leaves the dialog open and renames nothing.
            if (nameTest.Length == 0)
                return; // maybe they wanted to reverse?

            // Expand the string into a list of discreet names...

            var newNames = new Queue<string>(StringUtils.ExpandStringMacros(nameTest));

            // Order the original port list into the correct sort order

            IEnumerable<SchPort> orderedPorts;
            switch (Direction)
            {
                case 0:
                    // Descending Y for top to bottom, so a larger Y counts as higher up.
                    orderedPorts = _portSeqList.OrderByDescending(port => port.Location.Y);
                    break;
                case 1:
                    orderedPorts = _portSeqList.OrderBy(port => port.Location.X);
                    break;
                case 2:
                    orderedPorts = _portSeqList.OrderBy(port => port.Location.Y);
                    break;
                default:
                    orderedPorts = _portSeqList.OrderByDescending(port => port.Location.X);
                    break;
            }

            // Map the new names to the sorted old port names    

            var cc = CadFramework.CurrentController;
            // All renames go into one undo frame so a single undo reverts the whole sequence.
            cc.OpenUndoFrame("Sequence port names");

            foreach (var port in orderedPorts)
            {
                // Surplus ports keep their names; surplus names are dropped.
                if (newNames.Count > 0)
                    port.NetName = newNames.Dequeue();
            }

            cc.CloseUndoFrame(true);

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
