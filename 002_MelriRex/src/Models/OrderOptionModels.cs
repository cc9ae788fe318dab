/*
 * View models for order options: a turn-time choice priced by board-quantity tier, plus thin
 * wrappers that pass through to choice and boolean options. TurnTimeOptionModel picks a
 * PriceTierModel from BoardQuantity, clamps the requested turn time to that tier's listed turn
 * times, and derives the price, error text, tip text and per-choice labels from the result. A
 * change can arrive through DesiredTurnTime, through CurrentValue, or through the wrapped option's
 * PropertyChanged event, and these paths raise change notices so bound views refresh. PriceTiers
 * and BoardQuantity must be filled before the derived values mean anything. With no matching tier,
 * the model yields 0, empty text or an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;

namespace MelriRex.Models
{
    public class TurnTimeOptionModel : ChoiceOptionModel
    {
        /// <summary>
        /// Last requested turn time. The CurrentValue setter overwrites it with the parsed choice,
        /// so after a clamp it usually holds the clamped number rather than the one first asked
        /// for.
        /// </summary>
        private int _desiredTurnTime = 0;
        /// <summary>
        /// GetPriceTier scans this list from its end, so the order in which tiers are added decides
        /// which tier wins.
        /// </summary>
        private readonly List<PriceTierModel> _priceTiers = new List<PriceTierModel>();

        public List<PriceTierModel> PriceTiers { get { return _priceTiers; } }
        public int BoardQuantity { get; set; }
        public int DesiredTurnTime
        {
            get { return _desiredTurnTime; }
            // The setter stores the raw request, then pushes a clamped form of it into
            // CurrentValue. Each tier must hold at least one price, because turnTimes[0] is read.
            set
            {
                _desiredTurnTime = value;
                var priceTier = GetPriceTier();
                if (priceTier != null)
                {
                    var turnTimes = priceTier.TurnTimes;
                    var desiredTurn = _desiredTurnTime;
                    // With listed turn times 3, 5 and 10: a request of 1 becomes -1, 12 becomes
                    // 10, and 7 stays 7 even though 7 is not listed. CurrentPrice and Values later
                    // price 7 as 5.
                    if (_desiredTurnTime < turnTimes[0])
                    {
                        desiredTurn = -1;
                    }
                    else if (_desiredTurnTime > turnTimes.Last())
                    {
                        desiredTurn = turnTimes.Last();
                    }
                    // Setting CurrentValue to a different string re-parses it into
                    // _desiredTurnTime. For example, 12 turns into 10 unless CurrentValue already
                    // read "10". In that case the else branch only raises a notice and 12 is kept.
                    if (CurrentValue != desiredTurn.ToString())
                    {
                        CurrentValue = desiredTurn.ToString();
                    }
                    else
                    {
                        OnPropertyChanged("DesiredTurnTime");
                    }
                }
            }
        }

        /// <summary>
        /// Non-empty only while _desiredTurnTime is above the tier's last turn time; the text is
        /// formatted with that last turn time.
        /// </summary>
        public string TurnTimeTip
	    {
	        get
	        {
	            string tip = "";
	            var priceTier = GetPriceTier();
                if (priceTier != null)
                {
                    var turnTimes = priceTier.TurnTimes;
                    if (_desiredTurnTime > turnTimes.Last())
                    {
                        tip = string.Format(Framework.CadFramework.Rm.GetString("MfgServiceCtrl_TurnTimeTip"), turnTimes.Last());
                    }
                }
	            return tip;
	        }
	    }

	    public TurnTimeOptionModel(ChoiceOption option)
            : base(option)
        {
            option.PropertyChanged += option_PropertyChanged;
        }

        /// <summary>
        /// Re-runs the clamping in the DesiredTurnTime setter whenever the wrapped option reports a
        /// new CurrentValue. int.Parse throws if that text is not a whole number.
        /// </summary>
        void option_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentValue")
            {
                DesiredTurnTime = int.Parse(CurrentValue);
                OnPropertyChanged("Values");
                OnPropertyChanged("CurrentValue");
            }
        }

        public override string CurrentValue
        {
            get
            {
                return base.CurrentValue;
            }
            set
            {
                // Null and unchanged values are ignored. The value is parsed before
                // base.CurrentValue is set, so non-numeric text throws and leaves the base value
                // as it was.
                if (value != base.CurrentValue && value != null)
                {
                    _desiredTurnTime = int.Parse(value);
                    base.CurrentValue = value;
                    OnPropertyChanged("Values");
                    OnPropertyChanged("CurrentValue");
                    OnPropertyChanged("DesiredTurnTime");
                }
            }
        }

        /// <summary>
        /// Price at the requested turn time, found as the nearest listed turn time not above the
        /// request.
        /// </summary>
        public decimal CurrentPrice
        {
            get
            {
                var priceTier = GetPriceTier();
                if (priceTier != null)
                {
                    var turnTimes = priceTier.TurnTimes;
                    var desiredTurn = _desiredTurnTime;
                    // Requests below the earliest listed turn time, including the -1 the clamp
                    // produces, cost 0.
                    if (_desiredTurnTime < turnTimes[0])
                    {
                        return 0;
                    }
                    if (!priceTier.IsSupportedTurnTime(_desiredTurnTime))
                    {
                        // Listed 3, 5 and 10 with a request of 7: Last(t => t <= 7) picks 5, and
                        // the price for 5 is returned.
                        desiredTurn = turnTimes.Last(t => t <= _desiredTurnTime);
                    }
                    return priceTier.UnitPrice(desiredTurn);
                }
                return 0;
            }
        }

        /// <summary>
        /// Error text appears only while the request is below the tier's earliest turn time, naming
        /// that earliest time. Otherwise the result is an empty string.
        /// </summary>
        public override string Error
        {
            get
            {
                var priceTier = GetPriceTier();
                if (priceTier != null && _desiredTurnTime < priceTier.TurnTimes[0])
                {
                    return
                        string.Format(
                            Framework.CadFramework.Rm.GetString("TurnTimeTooSoon"),
                            priceTier.TurnTimes[0]);
                }
                return "";
            }
        }

        /// <summary>
        /// One choice per listed turn time, each labelled with its price difference from the chosen
        /// turn time.
        /// </summary>
        public override List<ChoiceValue> Values
        {
            get
            {
                var values = new List<ChoiceValue>();
                var priceTier = GetPriceTier();
                if (priceTier != null)
                {
                    var turnTimes = priceTier.TurnTimes;
                    var desiredTurn = _desiredTurnTime;
                    decimal baseCost = 0;
                    // A request below the earliest turn time sets desiredTurn to 0, which leaves
                    // baseCost at 0 and gives every label plain "N days" text with no price.
                    if (_desiredTurnTime < turnTimes[0])
                    {
                        desiredTurn = 0;
                    }
                    else if (!priceTier.IsSupportedTurnTime(_desiredTurnTime))
                    {
                        desiredTurn = turnTimes.Last(t => t <= _desiredTurnTime);
                    }
                    if (desiredTurn != 0)
                    {
                        baseCost = priceTier.UnitPrice(desiredTurn);
                    }
                    foreach (var turnTime in turnTimes)
                    {
                        var value = new ChoiceValue();
                        value.Value = turnTime.ToString();
                        if (desiredTurn == 0)
                        {
                            value.Label = string.Format("{0} days", turnTime);
                        }
                        else
                        {
                            // Prices 3→100, 5→80, 10→60 with 5 chosen give baseCost 80. The labels
                            // then read "3 days  +$20", "5 days" and "10 days  -$20".
                            var cost = priceTier.UnitPrice(turnTime);
                            if (cost > baseCost)
                            {
                                value.Label = string.Format(
                                    "{0} days  +${1}",
                                    turnTime,
                                    cost - baseCost);
                            }
                            else if (cost < baseCost)
                            {
                                value.Label = string.Format(
                                    "{0} days  -${1}",
                                    turnTime,
                                    baseCost - cost);
                            }
                            else
                            {
                                value.Label = string.Format("{0} days", turnTime);
                            }
                        }
                        values.Add(value);
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Returns the last tier in list order whose MinimumBoardQuantity is at most BoardQuantity,
        /// or null if there is none. With tiers added at 1, 10 and 50 and BoardQuantity 20, the
        /// tier at 10 is returned.
        /// </summary>
        private PriceTierModel GetPriceTier()
        {
            PriceTierModel priceTier = null;
            for (int i = _priceTiers.Count - 1; i >= 0; --i)
            {
                if (_priceTiers[i].MinimumBoardQuantity <= BoardQuantity)
                {
                    priceTier = _priceTiers[i];
                    break;
                }
            }
            return priceTier;
        }
    }

    /// <summary>
    /// Passes Values and SelectedIndex straight through to the wrapped ChoiceOption;
    /// TurnTimeOptionModel overrides Values with tier-based choices.
    /// </summary>
    public class ChoiceOptionModel: OptionBaseModel
    {
        public virtual List<ChoiceValue> Values
        {
            get
            {
                return (Option as ChoiceOption).GetChoices();
            }
        }

        public virtual int SelectedIndex
        {
            get
            {
                return (Option as ChoiceOption).CurrentIndex;
            }
            set
            {
                (Option as ChoiceOption).CurrentIndex = value;
            }
        }

        public ChoiceOptionModel(ChoiceOption option)
            : base(option)
        {
        }
    }


    /// <summary>
    /// Exposes the wrapped BoolOption's State for binding, reading and writing it directly.
    /// </summary>
    public class BoolOptionModel: OptionBaseModel
    {

        public bool State
        {
            get
            {
                return (Option as BoolOption).State;
            }
            set
            {
                (Option as BoolOption).State = value;
            }
        }

        public BoolOptionModel(BoolOption option)
            : base(option)
        {
        }
    }

    /// <summary>
    /// Maps each offered turn time to a unit price for boards at or above MinimumBoardQuantity.
    /// </summary>
    public class PriceTierModel
    {
        private Dictionary<int,decimal> _unitPrices = new Dictionary<int,decimal>();

        public int MinimumBoardQuantity {get; set;}

        /// <summary>
        /// Adding a turn time that already exists replaces its price rather than adding a second
        /// entry.
        /// </summary>
        public void AddPrice(int turnTimeValue, decimal price)
        {
            _unitPrices[turnTimeValue] = price;
        }

        /// <summary>
        /// Builds a new ascending list on every read, so callers can index [0] as the earliest time
        /// and Last() as the latest.
        /// </summary>
        public List<int> TurnTimes 
        {
            get
            {
                var turnTimes = new List<int>(_unitPrices.Keys);
                turnTimes.Sort();
                return turnTimes;
            }
        }

        public bool IsSupportedTurnTime(int turnTime)
        {
            return _unitPrices.ContainsKey(turnTime);
        }

        /// <summary>
        /// An unlisted turn time returns decimal.MaxValue rather than throwing.
        /// </summary>
        public decimal UnitPrice(int turnTime)
        {
            decimal price;
            if (_unitPrices.TryGetValue(turnTime, out price))
            {
                return price;
            }
            return decimal.MaxValue;
        }
    }
}
