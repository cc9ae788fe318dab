using System.Linq;
using System.Windows;
using Framework;
using MelriRex.REST;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Edits the labels of one library object: every label of the same object type is listed with
    /// the object's own labels checked. OK saves the checked labels to the server (the object's
    /// data is left alone) and, once saved, has the library lists refetched.
    /// </summary>
    public partial class PartLabelManageCtrl : Window
    {
        private readonly OneLibObject _libObject;

        public PartLabelManageCtrl(OneLibObject libObject)
        {
            InitializeComponent();
            _libObject = libObject;
            LabelsPanel.LabelsType = libObject.ObjectType;
            LabelsPanel.CheckedLabels = libObject.LabelsList.Select(p => string.Join("/", p.Path)).ToList();
            LabelsPanel.UpdatePartList();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string labels = string.Join(",", LabelsPanel.CheckedLabels);
            new SaveCustomPartEndpoint(_libObject.ItemName, labels, null, int.Parse(_libObject.Id), SaveResponse, null);
            DialogResult = true;
        }

        private static void SaveResponse(object context)
        {
            var response = (EndpointResponse)context;
            if (response.Exception != null)
            {
                MessageBox.Show(StringLibrary.PartLabelManageCtrl_ServerError, StringLibrary.PartLabelManageCtrl_SaveCustomPart);
                return;
            }
            CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
        }
    }
}
