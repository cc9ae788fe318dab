/*
 * Keeps one price model per distributor part name and prices a kit of schematic parts from those
 * models. PartManagerModel holds a single shared PartPriceModels. That object listens for
 * PartTypeLoaded messages and creates a PartPriceModel for each new name. Each PartPriceModel
 * starts a price request in its constructor. When the response arrives, it fills in stock, minimum
 * order quantity and quantity price breaks, then marks itself Loaded and sends ReceivedPartPrice.
 * KitPrice counts placed parts per name and prices each name at the break that applies to the
 * quantity for all kits together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.REST;

namespace MelriRex.Models.PartManagerModels
{
    public class PartManagerModel
    {
        private static readonly PartPriceModels PartPriceModels;

        /// <summary>
        /// Runs once, on first use of PartManagerModel, so every caller of PriceModels shares the
        /// same instance and its listener.
        /// </summary>
        static PartManagerModel()
        {
            PartPriceModels = new PartPriceModels();
        }

        public static PartPriceModels PriceModels { get { return PartPriceModels; } }
    }

    public class PartPriceModels: IMessageListener
    {
        private readonly Dictionary<string, PartPriceModel> _priceModels = new Dictionary<string, PartPriceModel>();

        public PartPriceModels()
        {
            // Only part types loaded after this object exists get a price model, so the program
            // creates it at its start.
            Dispatcher.AddListener("PartTypeLoaded", this);
        }

        public bool AllPricesLoaded
        {
            get
            {
                // True when every model has had its response handled. It is also true when no
                // models exist yet, since All over an empty set returns true.
                return _priceModels.Values.All(priceModel => priceModel.Loaded);
            }
        }

        public void ReceiveMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "PartTypeLoaded":
                    var partType = msg.Extra as PartType;
                    // Null part types, empty names and names that already have a model are
                    // skipped, so each name triggers at most one price request.
                    if (partType != null && !string.IsNullOrEmpty(partType.DistributorPartName) && !_priceModels.ContainsKey(partType.DistributorPartName))
                    {
                        _priceModels[partType.DistributorPartName] = new PartPriceModel(partType.DistributorPartName);
                    }
                    break;
            }
        }

        public PartPriceModel PriceModel(string distributorPartName)
        {
            // Returns null for an empty or unknown name instead of throwing.
            return !string.IsNullOrEmpty(distributorPartName) && _priceModels.ContainsKey(distributorPartName) ? _priceModels[distributorPartName] : null;
        }

        public int MinimumOrderQuantity(string distributorPartName)
        {
            // Returns 0 for an empty or unknown name, and also before that name's response has set
            // a value.
            return !string.IsNullOrEmpty(distributorPartName) && _priceModels.ContainsKey(distributorPartName) ? _priceModels[distributorPartName].MinimumOrderQuantity : 0;
        }

        /// <summary>
        /// Result is the cost of one kit. Each name's unit price is looked up at count × kitQty,
        /// then multiplied by count. With two parts of a name, kitQty 5 and breaks (1, 0.50) and
        /// (10, 0.40), the lookup uses quantity 10 and adds 0.40 × 2 = 0.80.
        /// </summary>
        public decimal KitPrice(IEnumerable<SchPart> partList, int kitQty)
        {
            decimal totalCost = 0;

            // A kitQty of zero or less returns 0 without reading the parts.
            if (kitQty > 0)
            {
                var partTypeCountDictionary = new Dictionary<String, int>();

                foreach (var part in partList)
                {
                    // Only placed parts with a distributor part name are counted; others add
                    // nothing to the price.
                    if (part.IsPlaced && null != part.PartType && !string.IsNullOrEmpty(part.PartType.DistributorPartName))
                    {
                        if (partTypeCountDictionary.ContainsKey(part.PartType.DistributorPartName))
                        {
                            partTypeCountDictionary[part.PartType.DistributorPartName]++;
                        }
                        else
                        {
                            partTypeCountDictionary[part.PartType.DistributorPartName] = 1;
                        }
                    }
                }

                foreach (var partTypeCountPair in partTypeCountDictionary)
                {
                    // Every counted name has a model from its PartTypeLoaded message: the program
                    // creates these models at its start (PcbAppClass), before any design loads.
                    totalCost += _priceModels[partTypeCountPair.Key].GetUnitPrice(partTypeCountPair.Value * kitQty) * partTypeCountPair.Value;
                }
            }

            return totalCost;
        }
    }

    public class PartPriceModel
    {
        private readonly List<Tuple<int, decimal>> _priceBreaks = new List<Tuple<int, decimal>>();

        public PartPriceModel(string distributorPartName)
        {
            Loaded = false;
            DistributorPartName = distributorPartName;
            // The name is URL-encoded into a "parts[]=" query term, so a space, for example, is
            // sent as "+".
            string strParts = "parts[]=" + System.Web.HttpUtility.UrlEncode(distributorPartName);
            // Loaded and DistributorPartName are set before this call starts the request; the
            // response handler later receives this object back as the request state.
            new GetPartPrices(strParts, GetPricesResponse, this);
        }

        public bool Loaded {get; set; }

        public string DistributorPartName { get; set; }

        public int QuantityOnHand { get; set; }

        public int MinimumOrderQuantity { get; set; }

        public bool HasPriceBreak
        {
            get { return _priceBreaks.Count > 0; }
        }

        /// <summary>
        /// The list is re-sorted by break quantity after every add, keeping GetUnitPrice's
        /// ascending scan valid.
        /// </summary>
        public void AddPriceBreak(
            int quantity,
            decimal price)
        {
            _priceBreaks.Add(new Tuple<int, decimal>(quantity, price));
            _priceBreaks.Sort((priceBreak1, priceBreak2) =>
            {
                return priceBreak1.Item1.CompareTo(priceBreak2.Item1);
            });
        }

        /// <summary>
        /// Returns the price of the largest break quantity not above quantity. A quantity below the
        /// first break still gets the first break's price, and no breaks gives 0. With breaks at 1,
        /// 10 and 100, a quantity of 25 gets the 10 price.
        /// </summary>
        public decimal GetUnitPrice(int quantity)
        {
            decimal price = (_priceBreaks.Count > 0) ? _priceBreaks[0].Item2 : 0;
            foreach (Tuple<int, decimal> priceBreak in _priceBreaks)
            {
                if (quantity < priceBreak.Item1)
                {
                    break;
                }
                price = priceBreak.Item2;
            }

            return price;
        }

        /// <summary>
        /// Fills the model carried in the response state. Every part element in the reply writes to
        /// that one model, so a later element overwrites stock and minimum order quantity and
        /// appends its breaks.
        /// </summary>
        private void GetPricesResponse(object obj)
        {
            var response = (EndpointResponse)obj;
            var priceModel = response.State as PartPriceModel;
            if (null != priceModel)
            {
                var xdoc = response.Xml;
                if (null != xdoc)
                {
                    var xeparts = xdoc.Element("parts");
                    if (null != xeparts)
                    {
                        var xparts = xeparts.Elements("part");
                        foreach (var xpart in xparts)
                        {
                            string onhand = "";
                            string minimumorderqty = "";
                            var xqoh = xpart.Element("QuantityOnHand");
                            if (null != xqoh)
                            {
                                onhand = xqoh.Value;
                            }
                            var xmoq = xpart.Element("MinimumOrderQuantity");
                            if (null != xmoq)
                            {
                                minimumorderqty = xmoq.Value;
                            }

                            int iOnHand = 0;
                            if (onhand.Length > 0)
                            {
                                // TryParse leaves 0 in the out value when the text is not a
                                // number, so bad or missing fields become 0.
                                int.TryParse(onhand, out iOnHand);
                            }
                            priceModel.QuantityOnHand = iOnHand;

                            int iMinimumOrderQty = 0;
                            if (minimumorderqty.Length > 0)
                            {
                                int.TryParse(minimumorderqty, out iMinimumOrderQty);
                            }
                            priceModel.MinimumOrderQuantity = iMinimumOrderQty;

                            var xbreaks = xpart.Element("pricebreaks");
                            if (null != xbreaks)
                            {
                                var xpricebreaks = xbreaks.Elements("pricebreak");
                                foreach (var xpricebreak in xpricebreaks)
                                {
                                    decimal price = 0;
                                    var xprice = xpricebreak.Element("UnitPrice");
                                    if (null != xprice)
                                    {
                                        // Prices are parsed with the invariant culture, so a value
                                        // like "0.25" reads the same under any regional setting.
                                        decimal.TryParse(xprice.Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price);
                                    }
                                    int quantityBreak = 0;
                                    var xquantity = xpricebreak.Element("BreakQuantity");
                                    if (null != xquantity)
                                    {
                                        int.TryParse(xquantity.Value, out quantityBreak);
                                    }
                                    priceModel.AddPriceBreak(quantityBreak, price);
                                }
                            }
                        }
                    }
                }
                // Set even when the reply has no XML or no parts element, so AllPricesLoaded
                // treats such a reply as finished and pricing falls back to 0.
                priceModel.Loaded = true;
                Framework.CadFramework.Mapper.SendMessage("ReceivedPartPrice", null);
            }
        }
    }
}
