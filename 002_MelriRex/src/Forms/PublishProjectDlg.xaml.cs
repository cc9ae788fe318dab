using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Xml.Linq;
using Framework;
using Framework.CadObject;
using MelriRex.REST;
using SLLocalSpooler;

namespace MelriRex.Forms
{
    /// <summary>
    /// Publishes the current design to the web: the chosen outputs (schematic and PCB as SVG, the
    /// BOM, the Gerber zip, the design file) go up under a project title with tags. A new title
    /// gives a new project; the title of an existing project (or the project being edited)
    /// republishes that one.
    /// </summary>
    public partial class PublishProjectDlg : Window
    {
        private readonly PublishedProject _project;
        private PublishedProject _target;
        private string _tempDir;

        /// <summary>
        /// The user's published projects, used to find a project that already has the title.
        /// </summary>
        public List<PublishedProject> PublishedProjects { get; set; } = new List<PublishedProject>();

        /// <summary>
        /// project is the published project to edit, or null to publish the current design anew.
        /// </summary>
        public PublishProjectDlg(PublishedProject project)
        {
            InitializeComponent();
            _project = project;
            // The tags panel reaches this dialog through its Tag and enables Publish once the
            // tags have loaded.
            TagsPanel.Tag = this;
            if (project != null)
            {
                ProjectTitleText.Text = project.Name;
                TagsPanel.CurrentProjectId = project.Id;
                TagsPanel.CheckedTags = project.Labels.ToList();
                // Editing changes only the title and tags unless outputs are chosen again.
                SchematicCheck.IsChecked = PcbCheck.IsChecked = BomCheck.IsChecked = false;
                GerberCheck.IsChecked = ProjectFileCheck.IsChecked = false;
            }
        }

        private void PublishButton_Click(object sender, RoutedEventArgs e)
        {
            string name = ProjectTitleText.Text.Trim();
            if (name.Length == 0)
                return;

            _target = _project ?? PublishedProjects.FirstOrDefault(p => p.Name == name);
            if (_project == null && _target != null &&
                MessageBox.Show(CadFramework.Rm.GetString("PublishProjectDlg_AlreadyExistsOverwrite"), Title, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            var files = new Dictionary<string, Tuple<string, string, string>>();
            bool anyFile = SchematicCheck.IsChecked == true || PcbCheck.IsChecked == true || BomCheck.IsChecked == true ||
                           GerberCheck.IsChecked == true || ProjectFileCheck.IsChecked == true;
            // The outputs are made from the saved design, so it is saved first.
            if (anyFile && !((PcbAppClass)CadFramework.App).AskSaveDesign(false))
                return;
            try
            {
                if (anyFile && !AddFiles(files))
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title);
                return;
            }

            var data = new Dictionary<string, byte[]>();
            data.Add("name", Encoding.UTF8.GetBytes(name));
            data.Add("tags", Encoding.UTF8.GetBytes(string.Join(",", TagsPanel.CheckedTags)));
            PublishButton.IsEnabled = false;
            Cursor = System.Windows.Input.Cursors.Wait;
            if (_target == null)
            {
                new PublishProjectEndpoint(files, data, PublishCallback, this);
            }
            else
            {
                data.Add("id", Encoding.UTF8.GetBytes(_target.Id));
                new RepublishProjectEndpoint(files, data, PublishCallback, this);
            }
        }

        /// <summary>
        /// Makes the chosen outputs. The SVGs and the BOM go to a temporary folder; the Gerber zip
        /// is the spooler's usual output. False when the zip could not be made (the spooler has
        /// said why).
        /// </summary>
        private bool AddFiles(Dictionary<string, Tuple<string, string, string>> files)
        {
            var design = CadFramework.CurrentDesign.Design as DbDesign;
            var pcbController = ((PcbAppClass)CadFramework.App).AppPcbController;
            string designFile = design[SysPropId.DesignFilename] as string;
            string baseName = Path.GetFileNameWithoutExtension(designFile);
            var spooler = new Spooler();
            _tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_tempDir);

            if (SchematicCheck.IsChecked == true)
                files.Add("schematic_svg", TempFile(baseName + "_Schematic.svg", spooler.GenerateSchematicSVG(design), "image/svg+xml"));
            if (PcbCheck.IsChecked == true)
                files.Add("pcb_svg", TempFile(baseName + "_PCB.svg", spooler.GeneratePCBSVG(design, pcbController), "image/svg+xml"));
            if (BomCheck.IsChecked == true)
                files.Add("bom", TempFile(baseName + "_BOM.xml", spooler.GenerateBOM(design), "text/xml"));
            if (GerberCheck.IsChecked == true)
            {
                string zip = spooler.GenerateManufacturingZipFile(design, pcbController);
                if (string.IsNullOrEmpty(zip))
                    return false;
                files.Add("gerber", new Tuple<string, string, string>(zip, "application/zip", "identity"));
            }
            if (ProjectFileCheck.IsChecked == true)
                files.Add("project_file", new Tuple<string, string, string>(designFile, "text/xml", "gzip"));
            return true;
        }

        private Tuple<string, string, string> TempFile(string fileName, string text, string contentType)
        {
            string path = Path.Combine(_tempDir, fileName);
            File.WriteAllText(path, text);
            return new Tuple<string, string, string>(path, contentType, "gzip");
        }

        /// <summary>
        /// On success the project's details are shown in place of this dialog, and a project held
        /// in a list (the one edited or replaced) takes the new title, address and tags.
        /// </summary>
        private void PublishCallback(object data)
        {
            var response = (EndpointResponse)data;
            if (_tempDir != null)
            {
                try { Directory.Delete(_tempDir, true); } catch { }
                _tempDir = null;
            }
            // DialogResult is non-null once the window has been closed, so a late reply is
            // ignored.
            if (DialogResult != null)
                return;
            ClearValue(CursorProperty);

            XElement xProject = response.Xml == null ? null : response.Xml.Element("project");
            if (response.Exception != null || xProject == null)
            {
                MessageBox.Show(response.Exception != null ? response.Exception.Message : response.Xml.Value, Title);
                PublishButton.IsEnabled = true;
                return;
            }

            string id = (string)xProject.Element("id");
            string name = (string)xProject.Element("name");
            string url = (string)xProject.Element("url");
            string embed = HttpUtility.HtmlDecode((string)xProject.Element("embed"));
            if (_target != null)
            {
                _target.Name = name;
                _target.Url = url;
                _target.EmbedCode = embed;
                _target.Labels.Clear();
                foreach (XElement t in xProject.Element("tags").Elements())
                    _target.Labels.Add(t.Value);
                _target.Files.Clear();
                foreach (XElement f in xProject.Element("files").Elements())
                    _target.Files.Add(f.Value);
            }

            Window owner = Owner;
            DialogResult = true;
            new PublishedProjectDlg(name, url, id, embed) { Owner = owner }.ShowDialog();
        }
    }
}
