/*
 * Builds and shows a bill of materials for a schematic, with pricing, an order link and CSV
 * export. The constructor hides the normal tabbed view and groups the schematic's parts by name
 * into BOMRow objects. It then fills in catalog numbers, descriptions and document links, and
 * builds the order URL. It binds the rows and a PartsKit to the graphic view, then subscribes to
 * part-count, kit-quantity and price messages, which rerun UpdatePrice. HandleMessage answers
 * command-state queries from _hasParts and routes order and CSV commands to UpdateDynamicUri, the
 * order URL and ExportToCSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.IO;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Models.PartManagerModels;
using MelriRex.REST;

namespace MelriRex.View.BOMView
{
    public class BOMView : CadView, IMessageListener
    {
        /// <summary>
        /// Keyed by part name, so every schematic part sharing a name folds into one row whose Qty
        /// counts the instances; the constructor fills it and UpdatePrice and UpdateDynamicUri read
        /// it later.
        /// </summary>
        Dictionary<string, BOMRow> _rowMap = new Dictionary<string, BOMRow>();
        BOMRow[] _bomRows;
		/// <summary>
		/// True only when at least one row has a non-empty catalog part number; it enables the
		/// order, CSV and kit-quantity commands.
		/// </summary>
		bool _hasParts;
		protected BOMGraphicView _gv;
        private readonly Schematic _schematic;
		/// <summary>
		/// Multi-part order URL, first built in the constructor and rebuilt from scratch by
		/// UpdateDynamicUri before each order command opens it.
		/// </summary>
		private string _dynamicUri;

        public BOMView(Schematic schematic)
        {
            _schematic = schematic;
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Clears the main view grid and places the graphic view in row 1, column 1; the view
            // border then spans two rows and the client tabs are hidden.
            mainWindow.ViewGrid.Children.Clear();
			_dynamicUri = BrandUtils.APIDomain + @"/orderparts?" + BrandUtils.PartCatalogAPIParameter();
			
            // must be created after the window is created
            _gv = new BOMGraphicView();
            Grid.SetRow(_gv, 1);
            Grid.SetColumn(_gv, 1);

            RootElement = new FWElement(_gv);

            mainWindow.ViewGrid.Children.Add(_gv);
            Grid.SetRowSpan(mainWindow.ViewBorder, 2);
            mainWindow.ClientTabsGrid.Visibility = Visibility.Hidden;

            foreach (SchPart part in schematic.PartList)
            {
                if (!_rowMap.ContainsKey(part.Name))
                {
                    BOMRow row = new BOMRow();

                    row.PartNumber = part.Name;
			
					// default parameters	
					string s = (string)part["OTHER_DOCS"];
					// A null OTHER_DOCS becomes "" so the Length check on OtherDocUri in the
					// RocketSalt branch is safe.
					row.OtherDocUri = (s == null) ? "" : s;
					if (!string.IsNullOrEmpty(s))
					{
						 BOMLink link = new BOMLink()
						{
							 Label = (BrandUtils.usePartCatalog(PartCatalogs.RocketSalt)) ? CadFramework.Rm.GetString("BOMGraphicView_ProductDetails") : CadFramework.Rm.GetString("BOMGraphicView_AppNote"),
							 Uri = s
						};
					
						row.BOMLinks.Add(link);
					}
					
					s = (string)part[SysPropId.SchPartNum];
					s = (s == null) ? "" : s;
					// Which catalog property feeds CatPartNumber depends on the active catalog;
					// with neither catalog active, CatPartNumber stays unset and the row is left
					// out of the order URL.
					if (BrandUtils.usePartCatalog(PartCatalogs.RocketSalt)){
						s = (string)part["MOUSERPARTNUMBER"];
						s = (s == null) ? "" : s;
						row.CatPartNumber = s;
						if (row.OtherDocUri.Length > 0)
						    row.CatPartLink = row.OtherDocUri;
					} else if (BrandUtils.usePartCatalog(PartCatalogs.Digikey)){
						s = (string)part[SysPropId.SchPartNum];
						s = (s == null) ? "" : s;	
						row.CatPartNumber = s;
						if (row.CatPartNumber.Length > 0)
				    		row.CatPartLink = "http://search.digikey.com/scripts/DkSearch/dksus.dll?Detail&name=" + HttpUtility.UrlEncode(row.CatPartNumber);
					}
					
					if (part.PartType != null){
						// The minimum order quantity is looked up by the part type's distributor
						// name and appended to Availability when the row quantity is below it.
						decimal qtyMin = PartManagerModel.PriceModels.MinimumOrderQuantity(part.PartType.DistributorPartName);
						if (row.Qty < qtyMin){
							row.Availability = row.Availability + " (" + qtyMin + " min order)";
						}
					}
					

					// Description falls back from the schematic description property to
					// DESCRIPTION, then to a localized "no description" string, so it is never
					// empty.
					s = (string)part[SysPropId.SchPartDesc];
					if (string.IsNullOrEmpty(s)){
						s = (string)part["DESCRIPTION"];
					}

					if (string.IsNullOrEmpty(s)){
						s = CadFramework.Rm.GetString("BOMGraphicView_NoDesc");
					}

                    row.Description = s;

                    // Each optional document property below follows the same pattern. When it is
                    // present, its URI is stored and a labelled BOMLink is added, so BOMLinks ends
                    // up in a fixed order: other docs, datasheet, sample, photo, drawing, RoHS,
                    // change notice. When it is absent, nothing is added.
                    s = (string)part["DATASHEETS"];		
					if (s == null){
						s = " ";
					}else{	
						row.DataSheetUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_Datasheet"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
	
					s = (string)part["ORDER_SAMPLE"];		
					if (s == null){
						s = " ";
					}else{
						// Only the order-sample URI is unescaped before it is stored and linked.
						s = Uri.UnescapeDataString(s);
						row.OrderSampleUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_OrderSample"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
	
					s = (string)part["PRODUCT_PHOTOS"];		
					if (s == null){
						s = " ";
					}else{
						row.ProductPhotoUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_ProductPhoto"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
						
					s = (string)part["CATALOG_DRAWINGS"];		
					if (s == null){
						s = " ";
					}else{
						row.CatalogDrawingUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_CatalogDrawing"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
						
					s = (string)part["ROHS_INFO"];		
					if (s == null){
						s = " ";
					}else{
						row.RoHSInfoUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_RoHSInfo"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
				
					s = (string)part["CHANGE_NOTIFICATION"];		
					if (s == null){
						s = " ";
					}else{
						row.ChangeNotificationUri = s;
						BOMLink link = new BOMLink()
						{
							Label = CadFramework.Rm.GetString("BOMGraphicView_ChangeNotification"),
							Uri = s
						};
						row.BOMLinks.Add(link);
					}
						
                    // New rows start with an empty RefDes and a zero count; the code below appends
                    // this part and increments Qty for new and existing rows alike.
                    row.RefDes = "";
                    row.Qty = 0;
                    _rowMap[part.Name] = row;
                }
                // since we just made sure the row exists, we know the item can be accessed
                BOMRow exists_row = _rowMap[part.Name];
                if (exists_row.RefDes.Length > 0)
                    exists_row.RefDes += ",";
                // Every eight entries go into a new item in the list to make the refdesref field narrower
                if ((exists_row.Qty + 1) % 8 == 0)
                {
                    exists_row.RefDesList.Add(exists_row.RefDes);
                    exists_row.RefDes = "";
                }
                exists_row.RefDes += part.RefDes;
                exists_row.Qty++;
            }

            int rowCount = _rowMap.Count;
			// An empty schematic gets one placeholder row keyed "None" with blank fields. Its
			// empty CatPartNumber leaves tagIndex at 0, so _hasParts stays false.
			if (rowCount == 0){
				BOMRow row = new BOMRow();
				row.PartNumber = CadFramework.Rm.GetString("BOMGraphicView_NoParts");
				row.CatPartNumber = "";
				row.CatPartLink = "";
				row.Availability = " ";
				row.Description = "";
				row.DataSheetUri = "";
				row.OrderSampleUri = "";
				row.ProductPhotoUri = "";
				row.CatalogDrawingUri = "";
				row.RoHSInfoUri = "";
				row.OtherDocUri = "";
				row.ChangeNotificationUri = "";
				row.UnitPriceDollars = "";
				row.RefDes = "";
				row.Qty = 0;
				_rowMap["None"] = row;
			}
			
            rowCount = _rowMap.Count;
            _bomRows = new BOMRow[rowCount];
            int rowIndex = 0;
			int tagIndex = 0;
            foreach (BOMRow row in _rowMap.Values)
            {
                // Flushes the last partial designator chunk so RefDesList holds every designator.
                if (row.RefDes.Length > 0)
                {
                    row.RefDesList.Add(row.RefDes);
                    row.RefDes = "";
                }
                // InternalRows is the larger of the designator chunk count and the link count.
                row.InternalRows = row.RefDesList.Count;
                if (row.BOMLinks.Count > row.InternalRows)
                    row.InternalRows = row.BOMLinks.Count;
                _bomRows[rowIndex++] = row;
				
				if (row.CatPartNumber != null && row.CatPartNumber.Length > 0){
					tagIndex++;
					// Each row gets its own single-part order link at part1. The shared URL
					// numbers catalog rows in enumeration order; for example, rows A with Qty 3
					// and B with Qty 1 give "&part1=A&qty1=3&part2=B&qty2=1".
					row.OrderPartUri = BrandUtils.APIDomain + @"/orderparts?" + BrandUtils.PartCatalogAPIParameter() + @"&part1=" + HttpUtility.UrlEncode(row.CatPartNumber) + @"&qty1=" + row.Qty;
					_dynamicUri = _dynamicUri + @"&part" + tagIndex + @"=" + HttpUtility.UrlEncode(row.CatPartNumber) + @"&qty" + tagIndex + @"=" + row.Qty;
				}
            }
			
			_dynamicUri = _dynamicUri + @"&site=us&lang=en";
				
			if (tagIndex > 0){
				_hasParts = true;	
			}else{
				_hasParts = false;
			}


            // The observable collection is built from _bomRows in the same order; ExportToCSV
            // indexes _bomRows by grid item position and relies on that order and count matching.
            BOMRows = new System.Collections.ObjectModel.ObservableCollection<BOMRow>(_bomRows);
			PartsKit = new PartsKit();
			PartsKit.CostKit = PartManagerModel.PriceModels.KitPrice(schematic.PartList, 1);
            int PartsKitQty = 0;
			// If the main window's kit quantity text does not parse, PartsKitQty is 0.
			int.TryParse(mainWindow.PartsKitQtyTextBlock.Text, out PartsKitQty);
			PartsKit.PartsKitQty = PartsKitQty;
			
		    // Binding the graphic view to this object exposes BOMRows and PartsKit to its
		    // bindings.
		    _gv.DataContext = this;
		
			UpdatePrice();
			
			// Listeners are registered only after the first UpdatePrice, so later messages refresh
			// prices that have already been laid out once.
			Dispatcher.AddListener("PartCountChanged", this);
			Dispatcher.AddListener("PartKitQuantityChanged", this);
			Dispatcher.AddListener("ReceivedPartPrice", this);
        }

        public System.Collections.ObjectModel.ObservableCollection<BOMRow> BOMRows { get; set; }
        public PartsKit PartsKit {get;set;}

        public void ReceiveMessage(CadMsg msg) 
        {
			switch (msg.Message) {
				case "PartCountChanged":
				case "PartKitQuantityChanged":
				case "ReceivedPartPrice":
					UpdatePrice();
			        // After any refresh, the kit info panel is shown; HandleMessage hides it on
			        // activation while prices are still loading.
			        _gv.PartsKitInfoStackPanel.Visibility = Visibility.Visible;
					return;
			}
		}
		
		/// <summary>
		/// Walks the schematic parts again and refreshes each matching row from its price model.
		/// Rows whose model is missing or not yet loaded show a blank availability and a "-" price.
		/// Parts sharing a row rewrite it with the same row quantity.
		/// </summary>
		private void UpdatePrice() {
			
			foreach (SchPart part in _schematic.PartList) {
				if (_rowMap.ContainsKey(part.Name)) {
					
					BOMRow row = _rowMap[part.Name];
					
					PartPriceModel priceModel = null;
					if (part.PartType != null){
						priceModel = PartManagerModel.PriceModels.PriceModel(part.PartType.DistributorPartName);	
					}
					
					if (priceModel != null && priceModel.Loaded) {
						row.Availability = priceModel.QuantityOnHand.ToString();
                        // The unit price is asked for at the total quantity, row Qty times kit
                        // quantity; for example, 4 per board times 10 kits prices 40 units.
                        row.UnitPriceDollars = "$" + priceModel.GetUnitPrice(row.Qty * PartsKit.PartsKitQty);
                    }
                    else
                    {
						row.Availability = " ";
						row.UnitPriceDollars = "-";	
					}
				}
			}
			// Kit cost is recomputed from the current design's schematic, not from _schematic,
			// using the current kit quantity.
			DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
			if (design.Schematic != null) {
				PartsKit.CostKit = PartManagerModel.PriceModels.KitPrice((design.Schematic as Schematic).PartList, PartsKit.PartsKitQty);
			}
				
		}
		
		private void UpdateDynamicUri()
		{
			int tagIndex = 0;
			_dynamicUri = string.Empty;
			// Rebuilt from scratch each time; unlike the constructor, each quantity here is
			// multiplied by the kit quantity.
			_dynamicUri = BrandUtils.APIDomain + @"/orderparts?" + BrandUtils.PartCatalogAPIParameter();
            foreach (BOMRow row in _rowMap.Values)
            {
				if (row.CatPartNumber != null && row.CatPartNumber.Length > 0){
					tagIndex++;
					_dynamicUri = _dynamicUri + @"&part" + tagIndex + @"=" + HttpUtility.UrlEncode(row.CatPartNumber) + @"&qty" + tagIndex + @"=" + Convert.ToInt32(row.Qty) * PartsKit.PartsKitQty;
				}
            }
			_dynamicUri = _dynamicUri + @"&site=us&lang=en";
		}

        private void ExportToCSV(string outputFile)
        {
            // Nothing is written when the grid has no items, and a writer that fails to open is
            // reported in a message box.
            if (_gv.BOMDataGrid.Items.Count > 0)
            {
                StreamWriter swOut;
                try
                {
                    swOut = new StreamWriter(outputFile);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
                //Write the headers
                for (int i = 0; i <= _gv.BOMDataGrid.Columns.Count - 2; i++)
                {
                    if (i > 0)
                        swOut.Write(",");
                    swOut.Write(_gv.BOMDataGrid.Columns[i].Header.ToString());
                }
                swOut.WriteLine();

                //Write all the rows
                for (int i = 0; i <= _gv.BOMDataGrid.Items.Count - 1; i++)
                {
                    // The seven value cells each end with a comma, and the link list then fills
                    // the eighth column and ends the line.
                    AddValueToCSV(swOut, _bomRows[i].PartNumber);
                    AddValueToCSV(swOut, _bomRows[i].CatPartNumber, _bomRows[i].CatPartLink);
                    AddValueToCSV(swOut, string.Join("", _bomRows[i].RefDesList.ToArray()));
                    AddValueToCSV(swOut, _bomRows[i].Qty.ToString());
                    AddValueToCSV(swOut, _bomRows[i].UnitPriceDollars);
                    AddValueToCSV(swOut, _bomRows[i].Availability);
                    AddValueToCSV(swOut, _bomRows[i].Description);
                    AddValueToCSV(swOut, _bomRows[i].BOMLinks);
                }
                swOut.Close();
            }
        }

        /// <summary>
        /// A string value has its commas replaced by spaces because it is written unquoted. When a
        /// link is given, the value is written as a quoted HYPERLINK formula with doubled inner
        /// quotes, e.g. value A and link u give "=HYPERLINK(""u"",""A"")". Any other value is
        /// treated as a BOMLink list.
        /// </summary>
        private void AddValueToCSV(StreamWriter swOut, object value, string link = null)
        {
            if (value is string)
            {
                string s;
                if (link == null)
                    s = ((string)value).Replace(',', ' ');
                else
                    s = "\"=HYPERLINK(\"\"" + link + "\"\",\"\"" + ((string)value) + "\"\")\"";
                // Newlines are flattened after the formula is built so one cell never spans lines.
                s = s.Replace(Environment.NewLine, " ");
                swOut.Write(s);
                swOut.Write(",");
            }
            else
            {
                // A row with no links still ends its line here, so the next part's values start
                // on a new spreadsheet line.
                if (((List<BOMLink>)value).Count == 0)
                    swOut.WriteLine();
                foreach (BOMLink link_l in ((List<BOMLink>)value))
                {
                    string s = "\"=HYPERLINK(\"\"" + link_l.Uri + "\"\",\"\"" + link_l.Label + "\"\")\"";
                    // The first link closes the part's own line; each later link goes on its own
                    // line, with separator commas placing it at column index 7, under the links
                    // column.
                    if (((List<BOMLink>)value).IndexOf(link_l) == 0)
                        swOut.WriteLine(s);
                    else
                    {
                        // Once we have used up the cell its part of this row, write
                        //  commas up to the links column to maintain the alignment
                        for (int i = 0; i <= _gv.BOMDataGrid.Columns.Count - 2; i++)
                        {
                            if (i == 7)
                            {
                                swOut.Write(s);
                                swOut.WriteLine();
                            }
                            else
                            {
                                swOut.Write(",");
                            }
                        }
                    }
                }
            }
        }        
        
        /// <summary>
        /// Command-state queries ("Can_...") return _hasParts. KeyDown is reported as handled.
        /// Unknown messages go to the base view.
        /// </summary>
        public override bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "ViewActivated":
                    base.HandleMessage(msg);
                    CadFramework.Mapper.MapAllCommands();
                    CadFramework.Mapper.UpdateUI();

					// The kit panel stays hidden until all prices load; ReceiveMessage shows it
					// again when a price arrives.
					if (!PartManagerModel.PriceModels.AllPricesLoaded) {
						_gv.PartsKitInfoStackPanel.Visibility = Visibility.Hidden;
					}

                    return true;
				case "Can_OrderButton":
				case "Can_CSVButton":
				case "Can_PartsKitQtyTextBox":
				case "Can_OrderParts":
				    return _hasParts;
				case "KeyDown":
                    return true;
				// OrderButton and OrderParts take the same path: log an analytics event with the
				// row count, rebuild the URL with kit quantities, then open it.
				case "OrderButton":
					Dictionary<string, string> dict1 = new Dictionary<string, string>();
					dict1.Add("Operation", "Order Cart");
					dict1.Add("PartCount", _rowMap.Count.ToString());
					new AnalyticsEndpoint("BOM", dict1, null, null);
					UpdateDynamicUri();
					BrandUtils.OpenURL(_dynamicUri);
				    return true;
                case "OrderParts":
				    Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add("Operation", "Order Cart");
					dict.Add("PartCount", _rowMap.Count.ToString());
					new AnalyticsEndpoint("BOM", dict, null, null);
					UpdateDynamicUri();
					BrandUtils.OpenURL(_dynamicUri);
				    return true;
				case "CSVButton":
                    System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                    dialog.Filter = "CSV files (*.csv)|*.csv";

                    // The export runs only when the user confirms the save dialog.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        ExportToCSV(dialog.FileName);
                    return true;
                default:
                    return base.HandleMessage(msg);
            }
        }
    }
}
