/*
 * Models one manufacturer's PCB fabrication service for the current board. It exposes rules-deck
 * data and option models for binding and keeps a live price quote up to date. The constructor
 * wraps each rules-deck option in an option model, subscribes to option, board and dispatcher
 * change events, and requests a first quote; later changes that affect pricing call GetQuote
 * again. GetQuote sends an XML request only when the local layer-count, quantity, board-size and
 * drill-size checks pass. Two flags fold any requests made while one is in flight into a single
 * follow-up. QuoteCallback fills the turn-time model's price tiers and quantity limits from the
 * reply. StartOrder uploads a manufacturing zip with the chosen parameters and opens the order
 * page the server returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml.Linq;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using Framework;
using Framework.CadObject;
using SLLocalSpooler;
using MelriRex.REST;
using Geom;

namespace MelriRex.Models
{
    /// <summary>
    /// Implements INotifyPropertyChanged for bound views and IMessageListener for the dispatcher
    /// messages "DesignActive" and "LayerCountChanged", which are registered at the end of the
    /// constructor.
    /// </summary>
    public class ManufacturerModel : INotifyPropertyChanged, IMessageListener
    {
        /// <summary>
        /// Board being quoted. It may be null until a "DesignActive" message supplies one, and the
        /// error properties and GetQuote treat null as nothing to check or quote.
        /// </summary>
        private PcbBoard _board;
        /// <summary>
        /// Supplies the options, size and layer limits, trace and space rules, and service
        /// identity. It is set once in the constructor and read without null checks.
        /// </summary>
        private RulesDeck _rulesdeck;
        public RulesDeck RulesDeck
        {
            get
            {
                return _rulesdeck;
            }
        }
        #region Pre-Defined Choices
        /// <summary>
        /// Keyed by option tag and filled only in the constructor: turn time plus material,
        /// thickness, copper, finish, soldermask and silkscreen choices. Choice options whose tags
        /// are here are kept out of OtherChoiceOptions. Indexing a tag that was never added throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<string, ChoiceOptionModel> PredefinedChoices
        {
            get
            {
                return _predefinedChoices;
            }
        }
        #endregion
        #region RulesDeck Properties
        /// <summary>
        /// Gets the logo to display for this manufacturer
        /// </summary>
        public BitmapImage LogoImage
        {
            get
            {
                return _rulesdeck.LogoImage;
            }
        }
        /// <summary>
        /// Gets the name of this manufacturer.
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return _rulesdeck.Manufacturer; 
            }
        }
        /// <summary>
        /// Gets the name of the service offered by this manufacturer.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return _rulesdeck.ServiceName;
            }
        }
        /// <summary>
        /// Gets the guid to use to identify this service with the manufacturer.
        /// </summary>
        public string ServiceId
        {
            get
            {
                return _rulesdeck.ServiceId;
            }
        }
        /// <summary>
        /// Every Boolean option in the deck, each subscribed to option_PropertyChanged so a toggle
        /// triggers a new quote.
        /// </summary>
        List<BoolOptionModel> _otherBoolOptions = new List<BoolOptionModel>();
        public List<BoolOptionModel> OtherCheckableOptions
        {
            get
            {
                return _otherBoolOptions;
            }
        }
        /// <summary>
        /// Deck choice options whose tags are not among the predefined choices.
        /// </summary>
        List<ChoiceOptionModel> _otherChoiceOptions = new List<ChoiceOptionModel>();
        public List<ChoiceOptionModel> OtherChoiceOptions
        {
            get
            {
                return _otherChoiceOptions;
            }
        }
        /// <summary>
        /// Deck options that are neither Boolean nor choice options. "BoardQty" and "LayerCount"
        /// are excluded because BoardQuantityModel and the board's layer-count property cover them.
        /// </summary>
        List<OptionBaseModel> _otherOptions = new List<OptionBaseModel>();
        public List<OptionBaseModel> OtherOptions
        {
            get
            {
                return _otherOptions;
            }
        }
        public string About
        {
            get
            {
                return RulesDeck.About;
            }
        }
        public string ProcessDescription
        {
            get
            {
                return RulesDeck.ProcessDescription;
            }
        }
        /// <summary>
        /// Multiplies the board's width and height after converting each to the current display
        /// units, then appends a unit suffix. For example, a 2 by 3 inch board shown in inches
        /// gives "6 Sq. In.". Returns an empty string when there is no board.
        /// </summary>
        public string Area
        {
            get
            {
                if (_board == null)
                {
                    return "";
                }
                else
                {
                    double width;
                    double height;
                    // In and InchFrac share the inch branch. The product uses the default double
                    // formatting, so the current culture decides the decimal separator. Any unit
                    // without a case throws NotImplementedException.
                    switch(CadFramework.CurrentController.CurrentUnits)
                    {
                        case Geom.Units.In:
                        case Geom.Units.InchFrac:
                            width = Geom.Geom.UnitToInch(_board.Width);
                            height = Geom.Geom.UnitToInch(_board.Height);
                            return (width * height).ToString() + " Sq. In.";
                        case Geom.Units.Cm:
                            width = Geom.Geom.UnitToCm(_board.Width);
                            height = Geom.Geom.UnitToCm(_board.Height);
                            return (width * height).ToString() + " Sq. Cm.";
                        case Geom.Units.Mil:
                            width = Geom.Geom.UnitToMil(_board.Width);
                            height = Geom.Geom.UnitToMil(_board.Height);
                            return (width * height).ToString() + " Sq. Mil.";
                        case Geom.Units.Mm:
                            width = Geom.Geom.UnitToMm(_board.Width);
                            height = Geom.Geom.UnitToMm(_board.Height);
                            return (width * height).ToString() + " Sq. Mm.";
                        default:
                            throw new NotImplementedException();
                    }
                }
            }
        }
        public string ServiceUrl
        {
            get
            {
                return RulesDeck.ServiceUrl;
            }
        }
        #endregion
        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local before the null test, so a subscriber leaving between the
        /// test and the call cannot cause a null delegate to be invoked.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// Wraps the deck's "BoardQty" option. BoardQuantity parses its CurrentValue string, and
        /// its change events copy the quantity into the turn-time model.
        /// </summary>
        public OptionBaseModel BoardQuantityModel
        {
            get;
            set;
        }
        /// <summary>
        /// Reads the layer count stored on the board, giving 0 when that property is null. Returns
        /// 2 when no board is set.
        /// </summary>
        public int LayersCount
        {
            get
            {
                if (_board != null)
                {
                    return ((int?)_board[SysPropId.PcbLayerCount]).GetValueOrDefault();
                }
                else
                {
                    return 2;
                }
            }
        }
        /// <summary>
        /// The same object stored under "TurnTime" in the predefined choices. It holds the price
        /// tiers from the last quote and the board quantity used to pick a price. It is assigned
        /// once in the constructor, so the properties below read it without a null check.
        /// </summary>
        private TurnTimeOptionModel _turnTimeOptionModel;
        public string TurnTimeTip
        {
            get
            {
                return _turnTimeOptionModel.TurnTimeTip;
            }
        }
        /// <summary>
        /// True from the moment a quote request is sent until QuoteCallback runs; while it is true,
        /// GetQuote sends nothing new.
        /// </summary>
        private Boolean _isGettingQuote = false;
        /// <summary>
        /// Set when GetQuote is called during a request in flight. QuoteCallback then sends one
        /// more request, but only after a reply that contained a quote element.
        /// </summary>
        private Boolean _needAnotherQuote = false;
        /// <summary>
        /// Error strings from the last quote reply. UpdateQuote replaces the whole list on each
        /// reply.
        /// </summary>
        private List<string> _quoteErrors = new List<string>();
        /// <summary>
        /// Builds a new list on every read. Local checks come first in fixed order (layer count,
        /// quantity, turn time, board size, drill size), followed by the server's errors, and empty
        /// strings are skipped. Because the list is rebuilt each time, views learn of changes
        /// through OnPropertyChanged("Errors") rather than collection events.
        /// </summary>
        public List<string> Errors
        {
            get
            {
                List<string> Errors = new List<string>();
                if (!String.IsNullOrEmpty(LayerCountError))
                {
                    Errors.Add(LayerCountError);
                }
                if (!String.IsNullOrEmpty(BoardQtyError))
                {
                    Errors.Add(BoardQtyError);
                }
                if (!String.IsNullOrEmpty(TurnTimeError))
                {
                    Errors.Add(TurnTimeError);
                }
                if (!String.IsNullOrEmpty(BoardSizeError))
                {
                    Errors.Add(BoardSizeError);
                }
                if (!String.IsNullOrEmpty(DrillSizeError))
                {
                    Errors.Add(DrillSizeError);
                }
                Errors.AddRange(_quoteErrors);
                return Errors;
            }
        }
        /// <summary>
        /// Non-empty only when a board exists and its layer count exceeds the deck's maximum. For
        /// example, 6 layers against MaxLayers 4 formats the message with 4. A missing layer count
        /// reads as 0, so it never triggers this error.
        /// </summary>
        public string LayerCountError
        {
            get
            {
                string error = "";
                if (_board != null)
                {
                    int layercount = ((int?)_board[SysPropId.PcbLayerCount]).GetValueOrDefault();
                    if (layercount > _rulesdeck.MaxLayers)
                    {
                        error = String.Format(CadFramework.Rm.GetString("MfgServiceListItem_LayerCountInfo"), _rulesdeck.MaxLayers);
                    }
                }
                return error;
            }
        }
        /// <summary>
        /// The quantity bounds start at 1 and 100. Each quote that has a price matrix replaces them
        /// with the lowest and highest tier minimums. With tier minimums 5, 10 and 50, the allowed
        /// range becomes 5 to 50, so a quantity of 60 or 3 is reported. An unparsable quantity
        /// reads as 0 and fails any positive lower bound.
        /// </summary>
        public string BoardQtyError
        {
            get
            {
                string error = "";
                if (_board != null)
                {
                    if (BoardQuantity > _maxBoardQuantity || BoardQuantity < _minBoardQuantity)
                    {
                        error = String.Format(CadFramework.Rm.GetString("PcbConstructionPane_BoardQuantityError"), _minBoardQuantity, _maxBoardQuantity);
                    }
                }
                return error;
            }
        }
        /// <summary>
        /// Comes entirely from the turn-time model, which owns the prices and the chosen turn time.
        /// </summary>
        public string TurnTimeError
        {
            get
            {
                return _turnTimeOptionModel.Error;
            }
        }
        /// <summary>
        /// Asks the board for a minimum-drill violation against this deck and reports that
        /// violation's category description. Returns an empty string when there is no board or no
        /// such violation.
        /// </summary>
        public string DrillSizeError
        {
            get
            {
                string error = "";
                if (_board != null)
                {
                    PcbViolation drillsize = _board.FindViolation(RulesDeck, ViolationCategory.MinDrill);
                    if (drillsize == null)
                    {
                        drillsize = _board.FindViolation(RulesDeck, ViolationCategory.MinDrill);
                    }
                    if (drillsize != null)
                    {
                        error = drillsize.CategoryDescription;
                    }
                }
                return error;
            }
        }
        /// <summary>
        /// Sorts the board's sides into shorter and longer and compares them with the deck limits,
        /// which are also sorted so the order of dimensions A and B in the deck does not matter.
        /// Only the first failure is reported, checked in this order: shorter side too small,
        /// longer side too small, longer side too large, shorter side too large. Returns an empty
        /// string when there is no board.
        /// </summary>
        public string BoardSizeError
        {
            get
            {
                string error = "";
                if (_board != null)
                {
                    int width = _board.Width;
                    int height = _board.Height;
                    Boolean isCircle = false;
                    PcbPoly board = _board.BoardOutline;
                    // When the outline's first geometry is a circle, both sides are taken as twice
                    // its radius. The radius wording is used for the shorter-side-too-small and
                    // longer-side-too-large messages.
                    if (board.GetGeometry(0, -1) is Circle)
                    {
                        isCircle = true;
                        Circle circle = (board.GetGeometry(0, -1) as Circle);
                        height = 2 * circle.Radius;
                        width = height;
                    }
                    // Figure out the min-max dimes
                    int smallerdim = width < height ? width : height;
                    int greaterdim = width > height ? width : height;
                    int minsmall;
                    int mingreat;
                    if (RulesDeck.MinBdSizeDimA < RulesDeck.MinBdSizeDimB)
                    {
                        minsmall = RulesDeck.MinBdSizeDimA;
                        mingreat = RulesDeck.MinBdSizeDimB;
                    }
                    else
                    {
                        minsmall = RulesDeck.MinBdSizeDimB;
                        mingreat = RulesDeck.MinBdSizeDimA;
                    }
                    // For a square board, width equals smallerdim, so the width message is always
                    // chosen over the height message.
                    if (smallerdim < minsmall)
                    {
                        // Board is too small in smaller dim
                        if (isCircle)
                        {
                            error = String.Format(CadFramework.Rm.GetString("BoardSizeError_RadiusTooSmall"), UnitFuncs.ToString(minsmall, CadFramework.PcbController.CurrentUnits));
                        }
                        else if (width == smallerdim)
                        {
                            error = String.Format(CadFramework.Rm.GetString("BoardSizeError_WidthTooSmall"), UnitFuncs.ToString(minsmall, CadFramework.PcbController.CurrentUnits));
                        }
                        else
                        {
                            error = String.Format(CadFramework.Rm.GetString("BoardSizeError_HeightTooSmall"), UnitFuncs.ToString(minsmall, CadFramework.PcbController.CurrentUnits));
                        }
                    }
                    else if (greaterdim < mingreat)
                    {
                        // Board is too small in greater dim
                        if (width == greaterdim)
                        {
                            error = String.Format(CadFramework.Rm.GetString("BoardSizeError_WidthTooSmall"), UnitFuncs.ToString(mingreat, CadFramework.PcbController.CurrentUnits));
                        }
                        else
                        {
                            error = String.Format(CadFramework.Rm.GetString("BoardSizeError_HeightTooSmall"), UnitFuncs.ToString(mingreat, CadFramework.PcbController.CurrentUnits));
                        }
                    }
                    else
                    {
                        // Figure out max sizes
                        int maxsmall;
                        int maxgreat;
                        // Unlike the minimums, the larger deck maximum is paired with the longer
                        // side. This allows a long, narrow board that would fail if the limits
                        // were applied to width and height directly.
                        if (RulesDeck.MaxBdSizeDimA > RulesDeck.MaxBdSizeDimB)
                        {
                            maxsmall = RulesDeck.MaxBdSizeDimB;
                            maxgreat = RulesDeck.MaxBdSizeDimA;
                        }
                        else
                        {
                            maxsmall = RulesDeck.MaxBdSizeDimA;
                            maxgreat = RulesDeck.MaxBdSizeDimB;
                        }
                        // Board is too big.  now what?
                        if (greaterdim > maxgreat)
                        {
                            if (isCircle)
                            {
                                error = String.Format(CadFramework.Rm.GetString("BoardSizeError_RadiusTooLarge"), UnitFuncs.ToString(maxgreat, CadFramework.PcbController.CurrentUnits));
                            }
                            else if (width == greaterdim)
                            {
                                error = String.Format(CadFramework.Rm.GetString("BoardSizeError_WidthTooLarge"), UnitFuncs.ToString(maxgreat, CadFramework.PcbController.CurrentUnits));
                            }
                            else
                            {
                                error = String.Format(CadFramework.Rm.GetString("BoardSizeError_HeightTooLarge"), UnitFuncs.ToString(maxgreat, CadFramework.PcbController.CurrentUnits));
                            }
                        }
                        else if (smallerdim > maxsmall)
                        {
                            // Board is too big in smaller dim
                            if (width == smallerdim)
                            {
                                error = String.Format(CadFramework.Rm.GetString("BoardSizeError_WidthTooLarge"), UnitFuncs.ToString(maxsmall, CadFramework.PcbController.CurrentUnits));
                            }
                            else
                            {
                                error = String.Format(CadFramework.Rm.GetString("BoardSizeError_HeightTooLarge"), UnitFuncs.ToString(maxsmall, CadFramework.PcbController.CurrentUnits));
                            }
                        }
                    }
                }
                return error;
            }
        }
        public TurnTimeOptionModel TurnTimeModel
        {
            get
            {
                return _turnTimeOptionModel;
            }
        }
        /// <summary>
        /// Returns decimal.MaxValue when the turn-time model has no price (zero) or any error is
        /// present. That value ranks above every real price and is the marker PricePerBoard tests
        /// for. Reading it rebuilds the Errors list.
        /// </summary>
        public decimal PricePerBoardValue
        {
            get
            {
                if (_turnTimeOptionModel.CurrentPrice == 0 || Errors.Count > 0)
                {
                    return decimal.MaxValue;
                }
                else
                {
                    return _turnTimeOptionModel.CurrentPrice;
                }
            }
        }
        /// <summary>
        /// Returns an empty string when the price marker is set. Otherwise it returns a dollar sign
        /// followed by the price in its default decimal format.
        /// </summary>
        public string PricePerBoard
        {
            get
            {
                if (PricePerBoardValue == decimal.MaxValue)
                {
                    return "";
                }
                else
                {
                    return "$" + _turnTimeOptionModel.CurrentPrice.ToString();
                }
            }
        }
        /// <summary>
        /// These four properties index keys that the constructor always adds, so they cannot miss
        /// after construction.
        /// </summary>
        public ChoiceOptionModel SilkscreenColorModel
        {
            get
            {
                return _predefinedChoices["SilkscreenColor"];
            }
        }
        public ChoiceOptionModel SoldermaskColorModel
        {
            get
            {
                return _predefinedChoices["SoldermaskColor"];
            }
        }
		public ChoiceOptionModel SilkscreenSidesModel
		{
			get
			{
				return _predefinedChoices["SilkscreenSides"];
			}
		}
		public ChoiceOptionModel SoldermaskSidesModel
		{
			get
			{
				return _predefinedChoices["SoldermaskSides"];
			}
		}
        /// <summary>
        /// The getter parses the quantity option's string, and an empty or non-numeric value yields
        /// 0. The setter compares against the turn-time model's quantity, not the option string,
        /// and writes both so the two stay in step.
        /// </summary>
        public int BoardQuantity
        {
            get
            {
                int boardQuantity = 0;
                Int32.TryParse(BoardQuantityModel.CurrentValue, out boardQuantity);
                return boardQuantity;
            }
            set
            {
                if (_turnTimeOptionModel.BoardQuantity != value)
                {
                    BoardQuantityModel.CurrentValue = value.ToString();
                    _turnTimeOptionModel.BoardQuantity = value;
                }
            }
        }
        /// <summary>
        /// Default quantity limits, used until the first quote reply that carries a price matrix.
        /// </summary>
        private int _maxBoardQuantity = 100;
        private int _minBoardQuantity = 1;
        private Dictionary<string, ChoiceOptionModel> _predefinedChoices = new Dictionary<string, ChoiceOptionModel>();
        /// <summary>
        /// Steps run in this order: subscribe to the board, wrap turn time and quantity, wrap the
        /// fixed choices, sort the remaining deck options into the three lists, request the first
        /// quote, then register for dispatcher messages. Every wrapped option is subscribed before
        /// GetQuote runs, so any later change triggers a new quote.
        /// </summary>
        public ManufacturerModel(PcbBoard board, RulesDeck deck)
        {
            _board = board;
            if (_board != null)
            {
                _board.PropertyChanged += new PropertyChangedEventHandler(PcbBoard_PropertyChanged);
            }
            _rulesdeck = deck;
            _turnTimeOptionModel = new TurnTimeOptionModel(_rulesdeck.GetOption("TurnTime") as ChoiceOption);
            _turnTimeOptionModel.PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            BoardQuantityModel = new OptionBaseModel(_rulesdeck.GetOption("BoardQty"));
            BoardQuantityModel.PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            // Copies the parsed quantity into the turn-time model before any quote, so the first
            // set of prices is matched against the right quantity.
            _turnTimeOptionModel.BoardQuantity = BoardQuantity;
            _predefinedChoices["TurnTime"] = _turnTimeOptionModel;
            _predefinedChoices["BoardMaterial"] = new ChoiceOptionModel(_rulesdeck.GetOption("BoardMaterial") as ChoiceOption);
            _predefinedChoices["BoardMaterial"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            _predefinedChoices["BoardThickness"] = new ChoiceOptionModel(_rulesdeck.GetOption("BoardThickness") as ChoiceOption);
            _predefinedChoices["BoardThickness"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            _predefinedChoices["CopperWeight"] = new ChoiceOptionModel(_rulesdeck.GetOption("CopperWeight") as ChoiceOption);
            _predefinedChoices["CopperWeight"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            _predefinedChoices["SurfaceFinish"] = new ChoiceOptionModel(_rulesdeck.GetOption("SurfaceFinish") as ChoiceOption);
            _predefinedChoices["SurfaceFinish"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
			_predefinedChoices["SoldermaskSides"] = new ChoiceOptionModel(_rulesdeck.GetOption("SoldermaskSides") as ChoiceOption);
			_predefinedChoices["SoldermaskSides"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            _predefinedChoices["SoldermaskType"] = new ChoiceOptionModel(_rulesdeck.GetOption("SoldermaskType") as ChoiceOption);
            _predefinedChoices["SoldermaskType"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
			_predefinedChoices["SoldermaskColor"] = new ChoiceOptionModel(_rulesdeck.GetOption("SoldermaskColor") as ChoiceOption);
			_predefinedChoices["SoldermaskColor"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
			_predefinedChoices["SilkscreenSides"] = new ChoiceOptionModel(_rulesdeck.GetOption("SilkscreenSides") as ChoiceOption);
			_predefinedChoices["SilkscreenSides"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
			_predefinedChoices["SilkscreenColor"] = new ChoiceOptionModel(_rulesdeck.GetOption("SilkscreenColor") as ChoiceOption);
            _predefinedChoices["SilkscreenColor"].PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
            // Goes through every deck option. Type decides the target list: Boolean options, then
            // choice options not already predefined, then everything else except BoardQty and
            // LayerCount.
            List<OptionBase> options = _rulesdeck.GetOptions();
            foreach (OptionBase option in options)
            {
                if (option is BoolOption)
                {
                    BoolOptionModel model = new BoolOptionModel(option as BoolOption);
                    model.PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
                    _otherBoolOptions.Add(model);
                }
                else if (option is ChoiceOption)
                {
                    // This check keeps TurnTime and the other predefined choices from appearing a
                    // second time in OtherChoiceOptions.
                    if (!_predefinedChoices.ContainsKey(option.OptionTag))
                    {
                        ChoiceOptionModel model = new ChoiceOptionModel(option as ChoiceOption);
                        model.PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
                        _otherChoiceOptions.Add(model);
                    }
                }
                else // Note this assumes that everything that's left is an OptionBase
                {
                    if (option.OptionTag != "BoardQty" &&
                        option.OptionTag != "LayerCount")
                    {
                        OptionBaseModel model = new OptionBaseModel(option);
                        model.PropertyChanged += new PropertyChangedEventHandler(option_PropertyChanged);
                        _otherOptions.Add(model);
                    }
                }
            }
            // Sends a request only if a board is set and every local check passes. Otherwise it
            // only raises refresh notifications for the turn time and price.
            GetQuote();
            Dispatcher.AddListener("DesignActive", this);
            Dispatcher.AddListener("LayerCountChanged", this);
        }
        /// <summary>
        /// Handles changes from every wrapped option. A quantity change is copied into the
        /// turn-time model first, so the prices are matched against the new quantity. Changes from
        /// the turn-time model itself do not trigger a quote: GetQuote always sends the last
        /// turn-time choice rather than the selected one, so a new request would not change the
        /// reply.
        /// </summary>
        void option_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OptionBaseModel model = sender as OptionBaseModel;
            if (model == BoardQuantityModel)
            {
                _turnTimeOptionModel.BoardQuantity = BoardQuantity;
            }
            if (model != _predefinedChoices["TurnTime"])
            {
                GetQuote();
            }
            // Only CurrentValue changes refresh Errors. A DesiredTurnTime change is passed on
            // under the same property name.
            if (e.PropertyName == "CurrentValue")
            {
                OnPropertyChanged("Errors");
            }
            if (e.PropertyName == "DesiredTurnTime")
            {
                OnPropertyChanged("DesiredTurnTime");
            }
        }
        /// <summary>
        /// "DesignActive" switches to the current design's board, subscribes to its changes and
        /// requests a quote. "LayerCountChanged" refreshes Errors for the layer-count check before
        /// requesting a quote. Messages with other names are ignored.
        /// </summary>
        public void ReceiveMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "DesignActive":
                    DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
                    _board = design.PcbBoard;
					_board.PropertyChanged += new PropertyChangedEventHandler(PcbBoard_PropertyChanged);
                    GetQuote();
					break;
                case "LayerCountChanged":
					OnPropertyChanged("Errors");
                    GetQuote();
                    break;
            }
        }
        /// <summary>
        /// An outline change triggers a new quote, because size feeds both the local checks and the
        /// request. Silkscreen and soldermask colour changes copy the board's stored property into
        /// the matching choice. Violation changes only refresh Errors, which covers DrillSizeError.
        /// </summary>
        void PcbBoard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BoardOutline":
                    GetQuote();
                    break;
                case "SilkscreenColor":
                    _predefinedChoices["SilkscreenColor"].CurrentValue = _board.Props.GetProp("%%PCBSILKCOLOR").ToString();
                    break;
                case "SoldermaskColor":
                    _predefinedChoices["SoldermaskColor"].CurrentValue = _board.Props.GetProp("%%PCBMASKCOLOR").ToString();
                    break;
                case "Violations":
					OnPropertyChanged("Errors");
                    break;
            }
        }
        /// <summary>
        /// Called at the start of QuoteCallback, so a failed or empty reply leaves no prices from
        /// an earlier quote.
        /// </summary>
        private void ClearPrices()
        {
            _turnTimeOptionModel.PriceTiers.Clear();
        }
        /// <summary>
        /// The request has this shape: root/quote/detailed_parameters, then an inner element also
        /// named root that holds one child per deck option tag, then the board and rule values,
        /// with the service id as a sibling of detailed_parameters. Lengths are converted to inches
        /// whatever units are displayed. The reply arrives asynchronously at QuoteCallback with
        /// this model as its state.
        /// </summary>
        public void GetQuote()
        {
            if (CadFramework.CurrentController != null &&
                String.IsNullOrEmpty(LayerCountError) &&
                String.IsNullOrEmpty(BoardQtyError) &&
                String.IsNullOrEmpty(BoardSizeError) && 
                String.IsNullOrEmpty(DrillSizeError) &&
                _board != null)
            {
                // Folds overlapping requests into one. For example, three option changes during
                // one request set the flag three times but cause only one follow-up request.
                if (_isGettingQuote)
                {
                    _needAnotherQuote = true;
                    return;
                }
                _isGettingQuote = true;
                DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
                XElement root = new XElement("root");
                XElement quote = new XElement("quote");
                XElement detailedParameters = new XElement("detailed_parameters");
                XElement manufacturer = new XElement("root");
                foreach (OptionBase option in _rulesdeck.GetOptions())
                {
                    string currentValue = option.CurrentValue;
                    // TurnTime sends the value of the last choice in its list, not the current
                    // selection. LayerCount is skipped here because the board's own layer count is
                    // added after the loop.
                    if (option.OptionTag == "TurnTime")
                    {
                        ChoiceOption turnTime = option as ChoiceOption;
                        manufacturer.Add(new XElement(option.OptionTag, turnTime.GetChoices().Last<ChoiceValue>().Value));
                    }
                    else if (option.OptionTag != "LayerCount")
                    {
                        manufacturer.Add(new XElement(option.OptionTag, option.CurrentValue));
                    }
                }
                manufacturer.Add(new XElement("LayerCount", ((int?)_board[SysPropId.PcbLayerCount]).GetValueOrDefault()));
                manufacturer.Add(new XElement("PartNumber", (string)design.Schematic[SysPropId.DesignPartNumber]));
                manufacturer.Add(new XElement("Revision", (string)design.Schematic[SysPropId.DesignRevision]));
                manufacturer.Add(new XElement("BoardWidth", Geom.Geom.UnitToInch(design.PcbBoard.Width)));
                manufacturer.Add(new XElement("BoardHeight", Geom.Geom.UnitToInch(design.PcbBoard.Height)));
                manufacturer.Add(new XElement("BoardHoles", design.PcbBoard.BoardHoles));
                manufacturer.Add(new XElement("SmallestDrill", Geom.Geom.UnitToInch(design.PcbBoard.SmallestDrill)));
                // The deck's MinTrace and MinSpace are sent for both outer and inner layers.
                manufacturer.Add(new XElement("SmallestWidthOuter", Geom.Geom.UnitToInch(RulesDeck.MinTrace)));
                manufacturer.Add(new XElement("SmallestWidthInner", Geom.Geom.UnitToInch(RulesDeck.MinTrace)));
                manufacturer.Add(new XElement("SmallestSpaceOuter", Geom.Geom.UnitToInch(RulesDeck.MinSpace)));
                manufacturer.Add(new XElement("SmallestSpaceInner", Geom.Geom.UnitToInch(RulesDeck.MinSpace)));
                detailedParameters.Add(manufacturer);
                quote.Add(detailedParameters);
                quote.Add(new XElement("service", _rulesdeck.ServiceId));
                root.Add(quote);
                // The endpoint object is not kept. The reply reaches QuoteCallback, which uses the
                // state argument to find this model again.
                new QuoteEndpoint(root.ToString(), QuoteCallback, this, true);
            }
            else
            {
                // When no request is sent, views are still told to refresh the turn-time values
                // and the price. With errors present, PricePerBoard then reads as empty.
                PredefinedChoices["TurnTime"].OnPropertyChanged("Values");
                PredefinedChoices["TurnTime"].OnPropertyChanged("CurrentValue");
                OnPropertyChanged("PricePerBoard");
            }
        }
        /// <summary>
        /// Static, so the model is recovered from the response state. The prices and the in-flight
        /// flag are cleared before any checks, so every return below leaves no stale prices and
        /// allows new requests. Transport exceptions, a missing XML body and a missing quote
        /// element all return without notifying views.
        /// </summary>
        private static void QuoteCallback(object data)
        {
            EndpointResponse response = (EndpointResponse)data;
            ManufacturerModel model = response.State as ManufacturerModel;
            model.ClearPrices();
            model._isGettingQuote = false;
            // Handle the exceptions
            if (response.Exception != null)
            {
                return;
            }
            // We know that there's a response
            if (response.Xml == null)
            {
                return;
            }
            // We know that it parsed
            XElement root = response.Xml;
            if (root == null)
            {
                return;
            }
            // We know that there's at least a loose shred of sanity
            XElement quote = root.Element("quote");
            if (quote == null)
            {
                return;
            }
            // We actually have a quote!
            model.UpdateQuote(quote);
            // These notifications are raised only after UpdateQuote has filled the tiers, so bound
            // views read the new prices.
            model.PredefinedChoices["TurnTime"].OnPropertyChanged("Values");
            model.PredefinedChoices["TurnTime"].OnPropertyChanged("CurrentValue");
            model.OnPropertyChanged("PricePerBoard");
            if (model._needAnotherQuote)
            {
                model._needAnotherQuote = false;
                model.GetQuote();
            }
        }
        /// <summary>
        /// The reply's quote element must contain an errors element, which may be empty. Its child
        /// values become the server errors, replacing the earlier ones even when the reply has no
        /// price matrix.
        /// </summary>
        private void UpdateQuote(XElement quote)
        {
            XElement errorsElement = quote.Element("errors");
            List<string> errors = new List<string>();
            foreach (XElement error in errorsElement.Elements())
            {
                errors.Add(error.Value);
            }
            _quoteErrors = errors;
			OnPropertyChanged("Errors");
            // Without a price_matrix, the quantity limits keep their earlier values and no tiers
            // are added.
            XElement matrix = quote.Element("price_matrix");
            if (matrix ==  null)
            {
                return;
            }
            // The limits are reset and then rebuilt from the tier minimums. Tiers with minimums 1,
            // 10 and 100 give a range of 1 to 100, so the upper limit is the largest tier minimum.
            // A matrix with no tiers leaves the minimum at Int32.MaxValue and the maximum at 0, so
            // every quantity is then reported as out of range.
            _minBoardQuantity = Int32.MaxValue;
            _maxBoardQuantity = 0;
            IEnumerable<XElement> tiers = matrix.Elements("quantity_tier");
            foreach (XElement tier in tiers)
            {
                PriceTierModel model = new PriceTierModel();
                // Uses invariant-culture parsing. A missing minimum element makes the Value read
                // throw, and a non-integer minimum makes Int32.Parse throw.
                model.MinimumBoardQuantity = Int32.Parse(tier.Element("minimum").Value, System.Globalization.CultureInfo.InvariantCulture);
                if (_minBoardQuantity > model.MinimumBoardQuantity)
                {
                    _minBoardQuantity = model.MinimumBoardQuantity;
                }
                if (_maxBoardQuantity < model.MinimumBoardQuantity)
                {
                    _maxBoardQuantity = model.MinimumBoardQuantity;
                }
                XElement prices = tier.Element("price_tiers");
                IEnumerable<XElement> specificPrices = prices.Elements("price_tier");
                foreach (XElement price in specificPrices)
                {
                    int days;
                    // A price entry whose turn_time is not an integer is skipped. unit_price is
                    // parsed with the invariant culture, so "12.50" reads as twelve and a half
                    // whatever the user's locale.
                    if (Int32.TryParse(price.Element("turn_time").Value, out days))
                    {
                        decimal unitPrice = decimal.Parse(price.Element("unit_price").Value, System.Globalization.CultureInfo.InvariantCulture);
                        model.AddPrice(days, unitPrice);
                    }
                }
                // Tiers are appended in the order they appear in the reply, after ClearPrices
                // emptied the list.
                _turnTimeOptionModel.PriceTiers.Add(model);
            }
        }
        /// <summary>
        /// Consumer of the order result, kept for OrderCallback. It receives an empty string when
        /// the order page opens, or an error message otherwise.
        /// </summary>
        OrderDelegate _orderDelegate;
        /// <summary>
        /// Builds a flat parameter element, also named root, holding every deck option's current
        /// value, including the selected turn time. The board and rule values follow, converted to
        /// inches as in GetQuote. These are posted with the manufacturing zip through
        /// OrderEndpoint, and the reply goes to OrderCallback. It needs a board and an active
        /// design.
        /// </summary>
        internal void StartOrder(OrderDelegate consumer)
        {
            _orderDelegate = consumer;
            XElement root = new XElement("root");
            Spooler spooler = new Spooler();
            XElement detailedParameters = new XElement("root");
            foreach (OptionBase option in _rulesdeck.GetOptions())
            {
                string currentValue = option.CurrentValue;
                detailedParameters.Add(new XElement(option.OptionTag, option.CurrentValue));
            }
            DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
            detailedParameters.Add(new XElement("LayerCount", ((int?)_board[SysPropId.PcbLayerCount]).GetValueOrDefault()));
            detailedParameters.Add(new XElement("PartNumber", (string)design.Schematic[SysPropId.DesignPartNumber]));
            detailedParameters.Add(new XElement("Revision", (string)design.Schematic[SysPropId.DesignRevision]));
            detailedParameters.Add(new XElement("BoardWidth", Geom.Geom.UnitToInch(design.PcbBoard.Width)));
            detailedParameters.Add(new XElement("BoardHeight", Geom.Geom.UnitToInch(design.PcbBoard.Height)));
            detailedParameters.Add(new XElement("BoardHoles", design.PcbBoard.BoardHoles));
            detailedParameters.Add(new XElement("SmallestDrill", Geom.Geom.UnitToInch(design.PcbBoard.SmallestDrill)));
            detailedParameters.Add(new XElement("SmallestWidthOuter", Geom.Geom.UnitToInch(RulesDeck.MinTrace)));
            detailedParameters.Add(new XElement("SmallestWidthInner", Geom.Geom.UnitToInch(RulesDeck.MinTrace)));
            detailedParameters.Add(new XElement("SmallestSpaceOuter", Geom.Geom.UnitToInch(RulesDeck.MinSpace)));
            detailedParameters.Add(new XElement("SmallestSpaceInner", Geom.Geom.UnitToInch(RulesDeck.MinSpace)));
            // Maps a form field name to three strings: the value returned by
            // GenerateManufacturingZipFile, its content type, and the content encoding "identity".
            Dictionary<String, Tuple<String, String, String>> files = new Dictionary<string, Tuple<string, string, string>>();
            files.Add("project_file", 
                new Tuple<String, String, String>(
                    spooler.GenerateManufacturingZipFile(design, CadFramework.CurrentController), 
                    "application/zip", 
                    "identity"));
            // The service id and the parameter XML are sent as UTF-8 bytes under the field names
            // "service" and "detailed_parameters".
            Dictionary<String, byte[]> paramDict = new Dictionary<string, byte[]>();
            paramDict.Add("service", Encoding.UTF8.GetBytes(_rulesdeck.ServiceId));
            paramDict.Add("detailed_parameters", Encoding.UTF8.GetBytes(detailedParameters.ToString()));
            new OrderEndpoint(files, paramDict, OrderCallback, null);
        }
        private void OrderCallback(object data)
        {
            // If the transport throws, the order consumer is given the exception message.
            EndpointResponse response = (EndpointResponse)data;
            // Handle the exceptions
            if (response.Exception != null)
            {
                _orderDelegate.Invoke(response.Exception.Message);
                return;
            }
            // A reply without an XML body gives the consumer "No root.".
            response.State = false;
            XElement root = response.Xml;
            if (root == null)
            {
                _orderDelegate.Invoke("No root.");
            }
            else
            {
                // The order page is opened only when the url element holds an absolute http or
                // https address after trimming. If the element is missing or the address fails
                // these checks, the consumer is not called.
                XElement url = root.Element("url");
                Uri orderUri;
                if (url != null &&
                    Uri.TryCreate(url.Value.Trim(), UriKind.Absolute, out orderUri) &&
                    (orderUri.Scheme == Uri.UriSchemeHttp || orderUri.Scheme == Uri.UriSchemeHttps))
                {
                    // Sends an analytics event with the manufacturer name and the board quantity
                    // before opening the page.
                    Dictionary<string, string> analyticsData = new Dictionary<string, string>();
                    analyticsData.Add("Operation", "OrderPCBs site launched");
                    analyticsData.Add("BoardHouse", this.Manufacturer);
                    analyticsData.Add("BoardQty", this.BoardQuantity.ToString());
                    new AnalyticsEndpoint("PlaceOrderDialog", analyticsData, null, null);
                    // Process.Start hands the address to the system's default handler, then the
                    // consumer receives an empty string to mark success.
                    Process.Start(orderUri.AbsoluteUri);
                    _orderDelegate.Invoke("");
                }
            }
        }
    }
}
