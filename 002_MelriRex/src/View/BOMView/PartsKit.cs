/*
 * Models a parts kit whose total cost is kept as quantity times per-kit cost. Setting either
 * PartsKitQty or CostKit recomputes TotalKitCost, which raises its own change notice. Setting the
 * quantity also sends a NewPartsKitQty message carrying the new value.
 */
using System.ComponentModel;
using Framework;
using static Framework.CadFramework;

namespace MelriRex.View.BOMView
{
    public class PartsKit : INotifyPropertyChanged
    {
        private decimal _costKit;
        private int _partsKitQty;
        private decimal _totalKitCost;

        public int PartsKitQty
        {
            get { return _partsKitQty; }
            set
            {
                _partsKitQty = value;
                // For example, quantity 3 and CostKit 12.50 give a TotalKitCost of 37.50. CostKit
                // starts at 0, so the total stays 0 until a cost is set.
                TotalKitCost = PartsKitQty*CostKit;
                OnPropertyChanged("PartsKitQty");

                Mapper.SendMessage("NewPartsKitQty", _partsKitQty);
            }
        }

        public decimal CostKit
        {
            get { return _costKit; }
            set
            {
                _costKit = value;
                TotalKitCost = PartsKitQty*CostKit;
                OnPropertyChanged("CostKit");
            }
        }

        public decimal TotalKitCost
        {
            get { return _totalKitCost; }
            set
            {
                // The view sets this directly when the quantity box is cleared, and the next
                // quantity or cost change overwrites that value.
                _totalKitCost = value;
                OnPropertyChanged("TotalKitCost");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
