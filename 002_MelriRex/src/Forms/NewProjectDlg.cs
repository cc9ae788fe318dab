/*
 * Collects a project name and either creates a new design with that name, tagged with the current
 * project id, or renames the current design, then closes the dialog with a true result. Before
 * either, the trimmed, upper-cased name is checked against a stored list of names. A clash shows a
 * message and keeps the dialog open. The OK button and the Enter key both lead to CreateProject.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Framework;
using Framework.CadObject;
using MelriRex.Widgets;

namespace MelriRex.Forms
{
    public partial class NewProjectDlg
    {
        /// <summary>
        /// Chosen by the constructor: true builds a new DbDesign, false renames the design that is
        /// already open.
        /// </summary>
        private bool _createNewDesign;

        /// <summary>
        /// Names to reject as duplicates. The check compares them with the upper-cased input, so
        /// only entries stored in upper case can match.
        /// </summary>
        private List<string> _projectNameList = new List<string>();

        public NewProjectDlg(bool createNewDesign = true)
        {
            InitializeComponent();
            _createNewDesign = createNewDesign;
        }

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            // OK starts disabled each time the window is activated. TextBox_TextChanged enables it
            // once the box holds text.
            OKButton.IsEnabled = false;
            ProjectNameEdit.Focus();
        }

        private void CreateProject()
        {
            string name = ProjectNameEdit.Text;
            name = name.Trim();
            // Upper-casing makes the duplicate check ignore case: " Alpha " becomes "ALPHA" before
            // comparison. The untrimmed-case name is still what gets stored.
            string tempResult = name.ToUpperInvariant();

            foreach (string projName in _projectNameList)
            {
                if (tempResult == projName)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("NewProjectDlg_ProjectExists"));
                    // Focusing and selecting the whole name lets the user type over it straight
                    // away.
                    ProjectNameEdit.Focus();
                    ProjectNameEdit.SelectAll();
                    return;
                }
            }

            DbDesign design;
            if (_createNewDesign)
            {
                MiniPopupWnd.Hide();

                design = new DbDesign(name);
                // The new design is linked to the current project by writing the project id as a
                // string property.
                design[SysPropId.DesignProjectId] = CadFramework.ProjectId.ToString();
            }
            else
            {
                design = (DbDesign) CadFramework.CurrentDesign.Design;
                // Renaming only changes the DesignName property of the current design. No new
                // object is created.
                design[SysPropId.DesignName] = name;
            }

            // Setting DialogResult closes the modal dialog and reports success to the caller of
            // ShowDialog.
            DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            CreateProject();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This uses the untrimmed length, so text made only of spaces still enables OK.
            if (ProjectNameEdit.Text.Length > 0)
            {
                // The empty tooltip clears the "enter a name" hint once something has been typed.
                ToolTipService.SetToolTip(ProjectNameEdit, "");
                OKButton.IsEnabled = true;
            }
            else
            {
                ToolTipService.SetToolTip(ProjectNameEdit, CadFramework.Rm.GetString("NewProjectDlg_EnterAName"));
                OKButton.IsEnabled = false;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enter runs CreateProject only when a name has been entered, so an empty name cannot
        /// reach it.
        /// </summary>
        private void ChildWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && ProjectNameEdit.Text.Trim().Length > 0)
                CreateProject();
        }
    }
}
