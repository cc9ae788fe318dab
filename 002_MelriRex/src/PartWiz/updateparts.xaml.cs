/*
 * Lets the user apply the part editor's footprint, symbol or reference designator to one or more
 * catalog parts chosen in the taxonomy browser. The constructor decides once for the footprint and
 * once for the symbol whether to send serialized XML or an existing library GUID, and an empty
 * GUID string means XML. Each assign button collects manufacturer part numbers, asks for
 * confirmation and starts a SavePartEndpoint request. Replies come back to
 * PartSaveResponseHandler, which stores any returned GUIDs so that later assignments send those
 * GUIDs instead of XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using MelriRex.Widgets;
using MelriRex.REST;
using System.Xml.Linq;
using Framework.CadObject;
using System.Security.Cryptography.X509Certificates;


namespace MelriRex.PartWiz
{
	public partial class UpdatePartsDlg : Window
	{
		/// <summary>
		/// Reference designator to send; it is overwritten from the text box on each RefDes
		/// assignment.
		/// </summary>
		private string _refdes;
		private PartWiz2 _partEditor;
		/// <summary>
		/// _symbolXml and _footprintXml are filled only when the matching GUID is set to an empty
		/// string; when a GUID is non-empty, its XML stays null and is never sent.
		/// </summary>
		private string _symbolXml;
		private string _symbolGuid;
		private string _footprintXml;
		private string _footprintGuid;

		public UpdatePartsDlg(string refdes, PartWiz2 partEditor)
		{
			_partEditor = partEditor;
			_refdes = refdes;

			// When the footprint has edits since its last save, or the part is not a catalog part,
			// the footprint is serialized to XML; otherwise its existing library GUID is used.
			if (_partEditor.FpController.HasUndoChangedAfterSave || !_partEditor.IsCatalogPart) {
				XDocument doc = new XDocument();
				XElement eDLib = new XElement("ElectronicDesignLibrary");
				XElement eFp = new XElement("Footprint");
				// Renames a footprint that still has the default name after the part, on the
				// editor's own footprint object, so the new name also stays in the editor.
				if (_partEditor.Fp.Name == "NewFootprint") {
					_partEditor.Fp.Name = _partEditor.Part.Name;
				}
				_partEditor.Fp.Serialize(eFp);
				eDLib.Add(eFp);
				doc.Add(eDLib);
				// An empty GUID marks that the XML path applies; the assign handlers test its
				// length.
				_footprintXml = doc.ToString();
				_footprintGuid = "";
			}
			else {
				_footprintGuid = _partEditor.Fp.LibGuid.ToString();
			}

			if (_partEditor.SymbolController.HasUndoChangedAfterSave || !_partEditor.IsCatalogPart) {
				XDocument doc = new XDocument();
				XElement eDLib = new XElement("ElectronicDesignLibrary");
				XElement eSymSet = new XElement("SymbolSet");
				_partEditor.Part.Sections.Serialize(eSymSet);

				//Remove Prop[@Nm="%%SCHREFDESPREFIX"], Prop[@Nm="%%SCHREFDES"]
				// Prop[@Nm="%%SCHPARTFOOTPRINTLIST"], Prop[@Nm="%%SCHPARTUSEDFOOTPRINT"], Prop[@Nm="%%SCHPARTNUM"],
				// Prop[@Nm="%%SCHDIGIKEYNUM"], Prop[@Nm="%%SCHPARTVALUE"], Prop[@Nm="%%SCHPARTRATING"], Prop[@Nm="%%SCHPARTTOL"],
				// Prop[@Nm="%%SCHPARTDESC"], Prop[@Nm="%%SCHPARTMANUFACTURER"], Prop[@Nm="%%SCHPARTCATEGORY"],
				// Prop[@Nm="%%SCHPARTFAMILY"]
				List<XElement> elementsToRemove = new List<XElement>();
				// Matches are collected first and removed in a second loop, because removing nodes
				// while Descendants() is being enumerated would disturb the walk.
				foreach (XNode node in eSymSet.Descendants()) {
					if (node is XElement) {
						XElement element = node as XElement;
						if (element.Name == "Prop") {
							XAttribute a = element.Attribute("Nm");
							string sAttr = null;
							if (a != null) {
								// XAttribute.ToString() yields the whole attribute text, such as
								// Nm="%%SCHREFDES", which is why the comparisons below include the
								// Nm= prefix and the quotes.
								sAttr = a.ToString();
							}

							// A Prop is kept only when its Nm starts with %% and is not one of the
							// listed names; a Prop with no Nm or with a name lacking %% is also
							// removed. For example, Nm="%%SCHPARTNUM" and Nm="PINCOUNT" are
							// removed, while Nm="%%FOO" stays.
							if (sAttr == null || !sAttr.StartsWith("Nm=\"%%") ||
								 sAttr == "Nm=\"%%SCHREFDESPREFIX\"" || sAttr == "Nm=\"%%SCHREFDES\"" ||
								 sAttr == "Nm=\"%%SCHPARTFOOTPRINTLIST\"" || sAttr == "Nm=\"%%SCHPARTUSEDFOOTPRINT\"" ||
								 sAttr == "Nm=\"%%SCHPARTNUM\"" || sAttr == "Nm=\"%%SCHDIGIKEYNUM\"" ||
								 sAttr == "Nm=\"%%SCHPARTVALUE\"" || sAttr == "Nm=\"%%SCHPARTRATING\"" || sAttr == "Nm=\"%%SCHPARTTOL\"" ||
								 sAttr == "Nm=\"%%SCHPARTDESC\"" || sAttr == "Nm=\"%%SCHPARTMANUFACTURER\"" || sAttr == "Nm=\"%%SCHPARTCATEGORY\"" ||
								 sAttr == "Nm=\"%%SCHPARTFAMILY\"") {
								elementsToRemove.Add(element);
							}
						}
					}
				}
				foreach (XElement e in elementsToRemove) {
					e.Remove();
				}

				eDLib.Add(eSymSet);
				doc.Add(eDLib);
				_symbolXml = doc.ToString();
				_symbolGuid = "";
			}
			else {
				_symbolGuid = _partEditor.Symbol.LibGuid.ToString();
			}

			// The XML and GUIDs are prepared before the controls exist; the viewers below need
			// InitializeComponent to have created them.
			InitializeComponent();

			RefDesTextBox.Text = refdes;
			SymViewer.SetSymbol(_partEditor.Symbol, false);
			FpEditor.viewport.PartWizView.DisplayPcbObject(_partEditor.Fp);

			// Links the tab strip back to its owning taxonomy control and turns on multi-select,
			// so one click can update several catalog parts.
			fullTaxonomyCtrl1._tabStrip.FullTaxonomyCtrl = fullTaxonomyCtrl1;
			fullTaxonomyCtrl1.taxonomyBrowser1.MultiSelect = true;
		}


		private void AssignFootprintButton_Click(object sender, RoutedEventArgs e)
		{
			// Selected grid items are cast to PartNumFam; an empty selection shows an error and
			// nothing is sent.
			List<PartNumFam> selectedParts =
				fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.SelectedItems.Cast<PartNumFam>().ToList();
			if( selectedParts.Count == 0 ) {
				MessageBox.Show("ERROR: Select a part or parts in the catalog to save to");
				return;
			}
			List<string> mfrPartNumbers = new List<string>();
			foreach( PartNumFam pn in selectedParts ) {
				mfrPartNumbers.Add(pn.MfrPartNumber);
			}

			// Declining the prompt sends nothing, but focus still returns to the results grid
			// below.
			MessageBoxResult result = MessageBox.Show("Set Footprint in Parts Catalog for ALL USERS for " + String.Join(", ", mfrPartNumbers), "Save To Catalog", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes) {
				// Argument positions used here: footprint XML goes fourth and footprint GUID
				// sixth, with the other content slots null, so only the footprint is set.
				if (_footprintGuid.Length > 0) {
					// The endpoint object is not kept; its reply reaches PartSaveResponseHandler
					// with this dialog passed as the state.
					new SavePartEndpoint(mfrPartNumbers, null, null, null, null, _footprintGuid, null, PartSaveResponseHandler, this);
				}
				else {
					new SavePartEndpoint(mfrPartNumbers, null, null, _footprintXml, null, null, null, PartSaveResponseHandler, this);
				}
			}
			fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.Focus();
		}

		/// <summary>
		/// Acts only while the dialog's DialogResult is still unset; a reply with no XML body is
		/// ignored without any message.
		/// </summary>
		private void PartSaveResponseHandler(object data)
		{
			EndpointResponse er = (EndpointResponse)data;
			UpdatePartsDlg dlg = er.State as UpdatePartsDlg;
			if (!dlg.DialogResult.HasValue) {
				XElement x = er.Xml;
				if (x != null) {
					// A returned symbolGuid or footprintGuid replaces the stored GUID. For
					// example, after a footprint XML save answers with a footprintGuid, a second
					// Assign Footprint passes that GUID in the sixth slot instead of XML.
					XElement eSymbolGuid = x.Element("symbolGuid");
					if( eSymbolGuid != null ) {
						_symbolGuid = eSymbolGuid.Value.ToString();
					}
					XElement eFootprintGuid = x.Element("footprintGuid");
					if ( eFootprintGuid != null) {
						_footprintGuid = eFootprintGuid.Value.ToString();
					}
					MessageBox.Show("Save successful.");
				}
			}
		}

		private void AssignSymbolButton_Click(object sender, RoutedEventArgs e)
		{
			List<PartNumFam> selectedParts =
				fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.SelectedItems.Cast<PartNumFam>().ToList();
			if (selectedParts.Count == 0) {
				MessageBox.Show("ERROR: Select a part or parts in the catalog to save to");
				return;
			}
			List<string> mfrPartNumbers = new List<string>();
			foreach (PartNumFam pn in selectedParts) {
				mfrPartNumbers.Add(pn.MfrPartNumber);
			}

			MessageBoxResult result = MessageBox.Show("Set Symbol in Parts Catalog for ALL USERS for " + String.Join(", ", mfrPartNumbers), "Save To Catalog", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes) {
				// Same choice as for footprints, using the symbol slots: symbol XML goes third and
				// symbol GUID fifth.
				if( _symbolGuid.Length > 0) {
					new SavePartEndpoint(mfrPartNumbers, null, null, null, _symbolGuid, null, null, PartSaveResponseHandler, this);
				}
				else {
					new SavePartEndpoint(mfrPartNumbers, null, _symbolXml, null, null, null, null, PartSaveResponseHandler, this);
				}
			}
			fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.Focus();
		}

		private void AssignRefDesButton_Click(object sender, RoutedEventArgs e)
		{
			// The text box value is read at click time, so edits made after the dialog opened are
			// what gets sent.
			_refdes = RefDesTextBox.Text;
			List<PartNumFam> selectedParts =
				fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.SelectedItems.Cast<PartNumFam>().ToList();
			if (selectedParts.Count == 0) {
				MessageBox.Show("ERROR: Select a part or parts in the catalog to save to");
				return;
			}
			List<string> mfrPartNumbers = new List<string>();
			foreach (PartNumFam pn in selectedParts) {
				mfrPartNumbers.Add(pn.MfrPartNumber);
			}

			MessageBoxResult result = MessageBox.Show("Set RefDes in Parts Catalog for ALL USERS for " + String.Join(", ", mfrPartNumbers), "Save To Catalog", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes) {
				// Only the second slot, the reference designator, is filled; no choice between XML
				// and GUID applies here.
				new SavePartEndpoint(mfrPartNumbers, _refdes, null, null, null, null, null, PartSaveResponseHandler, this);
			}
			fullTaxonomyCtrl1.taxonomyBrowser1._ResultsDataGrid.Focus();
		}
	}
}
