/*
 * Holds one bill-of-materials line: part numbers, reference designators, quantity, price,
 * availability, description and a set of document URIs. Only UnitPriceDollars raises
 * PropertyChanged, so a bound view sees a later price change but not later changes to the other
 * properties. The constructor creates empty RefDesList and BOMLinks lists so callers can add to
 * them at once.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelriRex.View.BOMView
{
    public class BOMRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null, so the price reads as blank until a value is
        /// set.
        /// </summary>
        private string _unitPriceDollars="";

        public  int InternalRows;
        public int InternalRowStart;

        public BOMRow()
        {
            RefDesList = new List<string>();
            BOMLinks = new List<BOMLink>();

        }

        public string PartNumber { get; set; }
        public string CatPartNumber { get; set; }
        public string CatPartLink { get; set; }
        public string RefDes { get; set; }
        public int Qty { get; set; }

        public string UnitPriceDollars
        {
            get { return _unitPriceDollars; }
            set
            {
                _unitPriceDollars = value;
                OnPropertyChanged("UnitPriceDollars");
            }
        }

        public string Availability { get; set; }
        public string Description { get; set; }

        public string OrderPartUri { get; set; }
        
        public string ProductPhotoUri { get; set; }
        public string CatalogDrawingUri { get; set; }
        public string DataSheetUri { get; set; }
        public string RoHSInfoUri { get; set; }
        public string OtherDocUri { get; set; }
        public string ChangeNotificationUri { get; set; }
        public string OrderSampleUri { get; set; }

        public List<string> RefDesList { get; set; }

        public List<BOMLink> BOMLinks { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
