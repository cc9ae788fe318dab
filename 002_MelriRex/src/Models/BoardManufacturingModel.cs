/*
 * Keeps one shared set of manufacturing options in step across per-service manufacturer models,
 * and writes the chosen options onto the active PCB board. A "DesignActive" message picks up the
 * board. GetManufacturerModel then creates or reuses one model per service id, seeds it with the
 * shared turn time and quantity, and subscribes to its option models. When an option changes, its
 * handler updates board properties, copies the value into every cached model and, for side
 * choices, shows or hides layers through color alpha. Quantity and turn time spread to all models
 * through their setters, and two read-only properties combine results across models.
 */
using Framework;
using Framework.CadObject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MelriRex.Models
{
    class BoardManufacturingModel : INotifyPropertyChanged, IMessageListener
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set only when a "DesignActive" message arrives. Every option handler and ManageLayers
        /// writes through it, and each new ManufacturerModel receives the value it holds at
        /// creation.
        /// </summary>
        PcbBoard _board;
        int _boardQuantity;
        /// <summary>
        /// Shared turn time, starting at 5, copied into each new model's TurnTimeModel and pushed
        /// to all models when it changes.
        /// </summary>
        int _desiredTime = 5;

        /// <summary>
        /// Holds at most one model per ServiceId, because GetManufacturerModel looks one up before
        /// adding.
        /// </summary>
        readonly List<ManufacturerModel> _manufacturerModels = new List<ManufacturerModel>();

        public BoardManufacturingModel()
        {
            // Registers in the constructor so the board is captured as soon as a design becomes
            // active.
            Dispatcher.AddListener("DesignActive", this);
        }

        public void ReceiveMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "DesignActive":
                    // If the current design is not a DbDesign, _board keeps its previous value.
                    DbDesign dbDesign = CadFramework.CurrentDesign.Design as DbDesign;
                    if (dbDesign != null)
                        _board = dbDesign.PcbBoard;
                    break;
            }
        }

        public ManufacturerModel GetManufacturerModel(RulesDeck deck)
        {
            // A repeat request for the same service returns the cached model without subscribing
            // its handlers a second time.
            ManufacturerModel manuModel = _manufacturerModels.FirstOrDefault((m) => { return m.ServiceId == deck.ServiceId; });
            if (manuModel == null)
            {
                manuModel = new ManufacturerModel(_board, deck);

                manuModel.TurnTimeModel.DesiredTurnTime = DesiredTurnTime;
                // Takes the new model's quantity as the shared value; the setter pushes it to the
                // models already cached, and the new one is not yet in the list.
                BoardQuantity = manuModel.BoardQuantity;

                // These subscriptions route every option edit in any model back through the
                // handlers below, which update the board and the other models.
                manuModel.BoardQuantityModel.PropertyChanged += BoardQuantity_PropertyChanged;
                manuModel.TurnTimeModel.PropertyChanged += TurnTimeModel_PropertyChanged;
                manuModel.SilkscreenColorModel.PropertyChanged += SilkscreenColor_PropertyChanged;
                manuModel.SoldermaskColorModel.PropertyChanged += SoldermaskColor_PropertyChanged;
                manuModel.SilkscreenSidesModel.PropertyChanged += SilkscreenSides_PropertyChanged;
                manuModel.SoldermaskSidesModel.PropertyChanged += SoldermaskSides_PropertyChanged;

                // Added only after seeding, so the BoardQuantity loop above skipped this model.
                _manufacturerModels.Add(manuModel);
            }
            return manuModel;
        }

        /// <summary>
        /// Maps the side choice onto the two silkscreen flags; any other label, for example "Both",
        /// falls to the default and enables both sides.
        /// </summary>
        void SilkscreenSides_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChoiceOptionModel model = sender as ChoiceOptionModel;
            if (model != null && !string.IsNullOrEmpty(model.CurrentValue))
            {
                switch (model.CurrentValue)
                {
                    case "None":
                        _board[SysPropId.PcbTopSilk] = false;
                        _board[SysPropId.PcbBotSilk] = false;
                        break;
                    case "Top only":
                        _board[SysPropId.PcbTopSilk] = true;
                        _board[SysPropId.PcbBotSilk] = false;
                        break;
                    case "Bottom only":
                        _board[SysPropId.PcbTopSilk] = false;
                        _board[SysPropId.PcbBotSilk] = true;
                        break;
                    default:
                        _board[SysPropId.PcbTopSilk] = true;
                        _board[SysPropId.PcbBotSilk] = true;
                        break;
                }

                // Mirrors the choice into every model, the sender included, so all services show
                // the same selection.
                foreach (ManufacturerModel manuModel in _manufacturerModels)
                    manuModel.SilkscreenSidesModel.CurrentValue = model.CurrentValue;

                // Runs after the flags are set; it reads the current silkscreen layer colors and
                // changes only their alpha.
                ManageLayers(model.CurrentValue, (int)Layer.SsTop, (int)Layer.SsBot);
            }
        }

        void SoldermaskSides_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChoiceOptionModel model = sender as ChoiceOptionModel;
            if (model != null && !string.IsNullOrEmpty(model.CurrentValue))
            {
                // The board keeps one soldermask flag for all sides, so any value except "None"
                // turns it on; which sides show is left to ManageLayers.
                if (model.CurrentValue == "None")
                    _board[SysPropId.PcbAddSoldermask] = false;
                else
                    _board[SysPropId.PcbAddSoldermask] = true;

                foreach (ManufacturerModel manuModel in _manufacturerModels)
                    manuModel.SoldermaskSidesModel.CurrentValue = model.CurrentValue;

                ManageLayers(model.CurrentValue, (int)Layer.SmTop, (int)Layer.SmBot);
            }
        }

        void SoldermaskColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChoiceOptionModel model = sender as ChoiceOptionModel;
            if (model != null)
            {
                // Writes the mapped color to the top soldermask layer entry, then syncs the choice
                // across models.
                _board[SysPropId.PcbLayerColor, (int)Layer.SmTop] = Color(model.CurrentValue);
                foreach (ManufacturerModel manuModel in _manufacturerModels)
                    manuModel.SoldermaskColorModel.CurrentValue = model.CurrentValue;
            }
        }

        void SilkscreenColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChoiceOptionModel model = sender as ChoiceOptionModel;
            if (model != null)
            {
                _board[SysPropId.PcbLayerColor, (int)Layer.SsTop] = Color(model.CurrentValue);
                foreach (ManufacturerModel manuModel in _manufacturerModels)
                    manuModel.SilkscreenColorModel.CurrentValue = model.CurrentValue;
            }
        }

        /// <summary>
        /// The first constructor argument is the component that ManageLayers treats as alpha; a
        /// name not listed returns a default-constructed CadColor.
        /// </summary>
        CadCore.CadColor Color(string color)
        {
            var cadColor = new CadCore.CadColor();
            switch (color)
            {
                case "White":
                    cadColor = new CadCore.CadColor(200, 255, 255, 255);
                    break;
                case "Black":
                    cadColor = new CadCore.CadColor(255, 0, 0, 0);
                    break;
                case "Yellow":
                    cadColor = new CadCore.CadColor(255, 255, 255, 0);
                    break;
                case "Red":
                    cadColor = new CadCore.CadColor(255, 255, 0, 0);
                    break;
                case "Green":
                    cadColor = new CadCore.CadColor(255, 0, 255, 0);
                    break;
                case "Blue":
                    cadColor = new CadCore.CadColor(255, 0, 0, 255);
                    break;
            }
            return cadColor;
        }

        /// <summary>
        /// Keeps each layer's RGB and sets only the first component: 0 for a hidden side, 200 for a
        /// shown one. For example, with "Top only" and a top color of (255,0,255,0), the top
        /// becomes (200,0,255,0) and the bottom's first component becomes 0.
        /// </summary>
        void ManageLayers(string label, int topLayer, int botLayer)
        {
            var topColor = (CadCore.CadColor)_board[SysPropId.PcbLayerColor, topLayer];
            var botColor = (CadCore.CadColor)_board[SysPropId.PcbLayerColor, botLayer];

            CadCore.CadColor newTopColor, newBotColor;
            switch (label)
            {
                case "None":
                    newTopColor = new CadCore.CadColor(0, topColor.R, topColor.G, topColor.B);
                    newBotColor = new CadCore.CadColor(0, botColor.R, botColor.G, botColor.B);
                    break;
                case "Top only":
                    newTopColor = new CadCore.CadColor(200, topColor.R, topColor.G, topColor.B);
                    newBotColor = new CadCore.CadColor(0, botColor.R, botColor.G, botColor.B);
                    break;
                case "Bottom only":
                    newTopColor = new CadCore.CadColor(0, topColor.R, topColor.G, topColor.B);
                    newBotColor = new CadCore.CadColor(200, botColor.R, botColor.G, botColor.B);
                    break;
                default:
                    newTopColor = new CadCore.CadColor(200, topColor.R, topColor.G, topColor.B);
                    newBotColor = new CadCore.CadColor(200, botColor.R, botColor.G, botColor.B);
                    break;
            }

            // Writes both layers back even when only one changed, so the pair always matches the
            // label.
            _board[SysPropId.PcbLayerColor, topLayer] = newTopColor;
            _board[SysPropId.PcbLayerColor, botLayer] = newBotColor;
        }

        void BoardQuantity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OptionBaseModel model = sender as OptionBaseModel;
            int intQuant;
            // Values that do not parse as integers are ignored, and the shared quantity stays as
            // it was.
            if (model != null && int.TryParse(model.CurrentValue, out intQuant))
            {
                BoardQuantity = intQuant;
            }
        }

        /// <summary>
        /// Returns the display string of the model with the lowest numeric price. The comparison is
        /// strict, so on a tie the first model in the list wins, and an empty list returns "".
        /// </summary>
        public string PricePerBoard
        {
            get
            {
                string cheap = "";
                decimal minCheap = decimal.MaxValue;
                foreach (var modelItem in _manufacturerModels)
                {
                    if(modelItem.PricePerBoardValue < minCheap)
                    {
                        minCheap = modelItem.PricePerBoardValue;
                        cheap = modelItem.PricePerBoard;
                    }
                }
                return cheap;
            }
        }
        public int BoardQuantity
        {
            get { return _boardQuantity; }
            set
            {
                // An unchanged value neither updates the models nor raises a notification; this
                // also stops edits from echoing back through BoardQuantity_PropertyChanged.
                if (value != _boardQuantity)
                {
                    _boardQuantity = value;

                    // update all manufacturer models
                    foreach (ManufacturerModel manuModel in _manufacturerModels)
                        manuModel.BoardQuantity = value;

                    OnPropertyChanged("BoardQuantity");
                }
            }
        }

        public int DesiredTurnTime
        {
            get { return _desiredTime; }
            set
            {
                // Negative values are ignored, and so is a value equal to the current one, which
                // ends the loop between this setter and TurnTimeModel_PropertyChanged.
                if (value >= 0 && _desiredTime != value)
                {
                    _desiredTime = value;

                    // update all manufacturer models
                    foreach (ManufacturerModel manuModel in _manufacturerModels)
                        manuModel.TurnTimeModel.DesiredTurnTime = value;

                    OnPropertyChanged("DesiredTurnTime");
                }
            }
        }

        void TurnTimeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TurnTimeOptionModel model = sender as TurnTimeOptionModel;
            // A change to "Values" means a model's turn-time list changed, so the merged
            // AvailableTurnTimes list is announced as changed.
            switch (e.PropertyName)
            {
                case "DesiredTurnTime":
                    if (model != null)
                        DesiredTurnTime = model.DesiredTurnTime;
                    break;

                case "Values":
                    OnPropertyChanged("AvailableTurnTimes");
                    break;
            }
        }

        public List<ChoiceValue> AvailableTurnTimes
        {
            get
            {
                // Builds the union of every model's turn-time values; the set removes duplicates
                // offered by more than one service.
                HashSet<string> allTimes = new HashSet<string>();
                foreach (ManufacturerModel manuModel in _manufacturerModels)
                {
                    List<ChoiceValue> vals = manuModel.TurnTimeModel.Values;
                    foreach (var curChoiceValue in vals)
                    {
                        allTimes.Add(curChoiceValue.Value);
                    }
                }

                List<string> lowestLevelList = allTimes.ToList();
                // Sorts numerically rather than as text: "10","3","5" becomes 3, 5, 10.
                // Int32.Parse throws if any value is not an integer.
                lowestLevelList.Sort(delegate(string s1, string s2) { return Int32.Parse(s1) - Int32.Parse(s2); });

                List<ChoiceValue> ret = new List<ChoiceValue>();
                foreach(var curString in lowestLevelList)
                {
                    // Each value becomes its own label with a days suffix, for example "3" becomes
                    // "3 days".
                    var tmpVal = new ChoiceValue() { Value = curString, Label = string.Format("{0} days", curString) };
                    ret.Add(tmpVal);
                }

                return ret;
            }
        }
    }
}
