/*
 * Holds the manufacturing rules of one board service, read from an XML deck by Parse. A deck
 * covers service details, a downloaded logo, numeric limits under Rules, and typed user options
 * and computed parameters built by the OptionBase subclasses. Parse fills properties in document
 * order and returns false at the first required element that is missing or empty, leaving what it
 * already read in place. Options and computed parameters live in two separate lists, and
 * GetOption, ResetToDefault and the duplicate check in LoadOption work only on the user option
 * list.
 */
using Geom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Net;
using System.IO;

namespace Framework
{
    public class RulesDeck
    {

        /// <summary>
        /// Filled only from ComputedParams, and ResetToDefault never touches it.
        /// </summary>
        private readonly List<OptionBase> _computedParamsList = new List<OptionBase>();
        /// <summary>
        /// Filled from Options. This is the list that GetOption searches and ResetToDefault resets.
        /// </summary>
        private readonly List<OptionBase> _optionList = new List<OptionBase>();

        public RulesDeck(string serviceId, bool isCustom = false)
        {
            ServiceId = serviceId;
            IsCustom = isCustom;
            // Only custom decks get these values here. A deck filled by Parse takes its limits
            // from the Rules element and keeps 0 for any rule left out.
            if (IsCustom)
            {
                Manufacturer = CadFramework.Rm.GetString("RulesDeck_CustomDRC");
                MaxLayers = 54;
                MinBdSizeDimA = 0;
                MinBdSizeDimB = 0;
                MaxBdSizeDimA = Int32.MaxValue;
                MaxBdSizeDimB = Int32.MaxValue;
            }
        }

        public string Manufacturer
        {
            get;
            private set;
        }

        public string ServiceName
        {
            get;
            private set;
        }
        public string ServiceId
        {
            get;
            set;
        }
        public bool IsCustom
        {
            get;
            set;
        }
        public int MinSpace
        {
            get;
            set;
        }
        public int MinTrace
        {
            get;
            set;
        }
        public int MinDrillDiam
        {
            get;
            set;
        }
        public int MaxDrillDiam
        {
            get;
            set;
        }
        public int MinAnnular
        {
            get;
            set;
        }
        public int MinDistToEdge
        {
            get;
            set;
        }
        public int MaxLayers
        {
            get;
            set;
        }
        public int MinBdSizeDimA
        {
            get;
            set;
        }
        public int MinBdSizeDimB
        {
            get;
            set;
        }
        public int MaxBdSizeDimA
        {
            get;
            set;
        }
        public int MaxBdSizeDimB
        {
            get;
            set;
        }

        public int MaxDrillsSqIn
        {
            get;
            set;
        }
        public int MinRoutingBitDiam
        {
            get;
            set;
        }
        public string ServiceUrl
        {
            get;
            private set;
        }
        public BitmapImage LogoImage
        {
            get;
            private set;
        }
        public string About
        {
            get;
            private set;
        }
        public string ProcessDescription
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the deck's own list rather than a new one, so changes made through it show up in
        /// the deck.
        /// </summary>
        public List<OptionBase> GetOptions()
        {
            return _optionList;
        }
        public List<OptionBase> GetComputedParams()
        {
            return _computedParamsList;
        }

        public OptionBase GetOption(string optionTag)
        {
            // The tag comparison is case-insensitive through ToUpper, so "Abc" and "ABC" find the
            // same option.
            return _optionList.FirstOrDefault(option => option.OptionTag.ToUpper() == optionTag.ToUpper());
        }

        public void ResetToDefault()
        {
            foreach (OptionBase optionBase in _optionList)
            {
                optionBase.SetCurrentValueToDefault();
            }
        }

        private void LoadOption(XElement option, bool isComputed = false)
        {
            // A tag already present among the user options is skipped, so the first definition
            // wins. Because only _optionList is searched, this check also skips a computed
            // parameter whose tag matches a user option.
            if (GetOption(option.Name.LocalName) != null)
            {
                return;
            }
            XElement optionTypeElement = option.Element("OptionType");
            // An element with no OptionType child is ignored without error, while an unrecognised
            // type name throws.
            if (optionTypeElement != null)
            {
                string optionType = optionTypeElement.Value;
                // Type names match in any letter case, so "Bool" and "BOOL" both load a
                // BoolOption.
                switch (optionType.ToLower(CultureInfo.InvariantCulture))
                {
                    case "bool":
                        {
                            BoolOption b = new BoolOption();
                            // The same pattern holds in every case: an option whose own LoadOption
                            // returns false, such as a ChoiceOption without Choice, is dropped
                            // silently. IsComputed is set only after a successful load and decides
                            // which list receives the option.
                            if (!b.LoadOption(option))
                            {
                                return;
                            }
                            b.IsComputed = isComputed;
                            if (isComputed)
                            {
                                _computedParamsList.Add(b);
                                return;
                            }
                            _optionList.Add(b);
                            return;
                        }
                    case "string":
                        {
                            StringOption b = new StringOption();
                            if (!b.LoadOption(option))
                            {
                                return;
                            }
                            b.IsComputed = isComputed;
                            if (isComputed)
                            {
                                _computedParamsList.Add(b);
                                return;
                            }
                            _optionList.Add(b);
                            return;
                        }
                    case "int":
                        {
                            IntOption b = new IntOption();
                            if (!b.LoadOption(option))
                            {
                                return;
                            }
                            b.IsComputed = isComputed;
                            if (isComputed)
                            {
                                _computedParamsList.Add(b);
                                return;
                            }
                            _optionList.Add(b);
                            return;
                        }
                    case "scalar":
                        {
                            ScalarOption b = new ScalarOption();
                            if (!b.LoadOption(option))
                            {
                                return;
                            }
                            b.IsComputed = isComputed;
                            if (isComputed)
                            {
                                _computedParamsList.Add(b);
                                return;
                            }
                            _optionList.Add(b);
                            return;
                        }
                    case "choice":
                        {
                            ChoiceOption b = new ChoiceOption();
                            if (!b.LoadOption(option))
                            {
                                return;
                            }
                            b.IsComputed = isComputed;
                            if (isComputed)
                            {
                                _computedParamsList.Add(b);
                                return;
                            }
                            _optionList.Add(b);
                            return;
                        }
                    default:

                        throw new Exception("Unknown option type.");
                }
            }
        }

        /// <summary>
        /// Requires Manufacturer, ServiceName, ServiceUrl, About, Logo, ProcessDescription, Rules,
        /// Options and ComputedParams. If any one is missing, or empty for the text elements, Parse
        /// returns false.
        /// </summary>
        public bool Parse(XElement root)
        {
            XElement mfg = root.Element("Manufacturer");
            if (mfg == null || string.IsNullOrEmpty(mfg.Value))
            {
                return false;
            }
            Manufacturer = mfg.Value;

            XElement svc = root.Element("ServiceName");
            if (svc == null || string.IsNullOrEmpty(svc.Value))
            {
                return false;
            }
            ServiceName = svc.Value;

            XElement url = root.Element("ServiceUrl");
            if (url == null || string.IsNullOrEmpty(url.Value))
            {
                return false;
            }
            ServiceUrl = url.Value;

            XElement about = root.Element("About");
            if (about == null || string.IsNullOrEmpty(about.Value))
            {
                return false;
            }
            About = about.Value;

            var logo = root.Element("Logo");
            if (logo == null || string.IsNullOrEmpty(logo.Value))
            {
                return false;
            }
            LogoImage = new BitmapImage();
            // OnLoad caching makes the image read its whole stream during EndInit, so it does not
            // rely on the MemoryStream afterwards.
            LogoImage.CacheOption = BitmapCacheOption.OnLoad;
            // Any failure here, such as a malformed URI, a failed download or unreadable image
            // data, is swallowed. Parse then goes on with LogoImage left without content.
            try
            {
                Uri uri = new Uri(logo.Value);
                WebClient myWebClient = new WebClient();
                var imageData = myWebClient.DownloadData(uri);
                LogoImage.BeginInit();
                LogoImage.StreamSource = new MemoryStream(imageData);
                LogoImage.EndInit();
            }
            catch
            {
            }

            XElement processDescription = root.Element("ProcessDescription");
            if (processDescription == null || string.IsNullOrEmpty(processDescription.Value))
            {
                return false;
            }
            ProcessDescription = processDescription.Value;

            XElement rules = root.Element("Rules");
            if (rules == null)
            {
                return false;
            }
            // Every child of Rules must have text. One empty rule fails the whole parse, even a
            // rule that is not read below.
            foreach (XElement rule in rules.Elements())
            {
                if (string.IsNullOrEmpty(rule.Value))
                {
                    return false;
                }
            }
            
            // Each rule is optional. MaxLayers and MaxDrillsSqIn are taken as plain ints. The
            // others are read as invariant-culture doubles and passed through Geom.Geom.InchToUnit
            // before being stored. Non-numeric text makes Parse throw rather than return false.
            XElement maxLayers = rules.Element("MaxLayers");
            if (maxLayers != null)
            {
                MaxLayers = int.Parse(maxLayers.Value, CultureInfo.InvariantCulture);
            }

            XElement minBdSizeDimA = rules.Element("MinBdSizeDimA");
            if (minBdSizeDimA != null)
            {
                MinBdSizeDimA = Geom.Geom.InchToUnit(double.Parse(minBdSizeDimA.Value, CultureInfo.InvariantCulture));
            }
            XElement minBdSizeDimB = rules.Element("MinBdSizeDimB");
            if (minBdSizeDimB != null)
            {
                MinBdSizeDimB = Geom.Geom.InchToUnit(double.Parse(minBdSizeDimB.Value, CultureInfo.InvariantCulture));
            }

            XElement maxBdSizeDimA = rules.Element("MaxBdSizeDimA");
            if (maxBdSizeDimA != null)
            {
                MaxBdSizeDimA =Geom.Geom.InchToUnit(double.Parse(maxBdSizeDimA.Value, CultureInfo.InvariantCulture));
            }
            XElement maxBdSizeDimB = rules.Element("MaxBdSizeDimB");
            if (maxBdSizeDimB != null)
            {
                MaxBdSizeDimB = Geom.Geom.InchToUnit(double.Parse(maxBdSizeDimB.Value, CultureInfo.InvariantCulture));
            }

            XElement minTrace = rules.Element("MinTrace");
            if (minTrace != null)
            {
                MinTrace = Geom.Geom.InchToUnit(double.Parse(minTrace.Value, CultureInfo.InvariantCulture));
            }

            XElement minSpace = rules.Element("MinSpace");
            if (minSpace != null)
            {
                MinSpace = Geom.Geom.InchToUnit(double.Parse(minSpace.Value, CultureInfo.InvariantCulture));
            }

            XElement minDrillDiam = rules.Element("MinDrillDiam");
            if (minDrillDiam != null)
            {
                MinDrillDiam = Geom.Geom.InchToUnit(double.Parse(minDrillDiam.Value, CultureInfo.InvariantCulture));
            }

            XElement maxDrillDiam = rules.Element("MaxDrillDiam");
            if (maxDrillDiam != null)
            {
                MaxDrillDiam = Geom.Geom.InchToUnit(double.Parse(maxDrillDiam.Value, CultureInfo.InvariantCulture));
            }

            XElement minAnnular = rules.Element("MinAnnular");
            if (minAnnular != null)
            {
                MinAnnular = Geom.Geom.InchToUnit(double.Parse(minAnnular.Value, CultureInfo.InvariantCulture));
            }
            XElement maxDrillsSqIn = rules.Element("MaxDrillsSqIn");
            if (maxDrillsSqIn != null)
            {
                MaxDrillsSqIn = int.Parse(maxDrillsSqIn.Value, CultureInfo.InvariantCulture);
            }
            XElement minRoutingBitDiam = rules.Element("MinRoutingBitDiam");
            if(minRoutingBitDiam != null)
            {
                MinRoutingBitDiam = Geom.Geom.InchToUnit(double.Parse(minRoutingBitDiam.Value, CultureInfo.InvariantCulture));
            }
            XElement minDistToEdge = rules.Element("MinDistToEdge");
            if (minDistToEdge != null)
            {
                MinDistToEdge = Geom.Geom.InchToUnit(double.Parse(minDistToEdge.Value, CultureInfo.InvariantCulture));
            }
            // Options are loaded before ComputedParams, so the duplicate check in LoadOption
            // already sees every user option when the computed parameters are read.
            XElement options = root.Element("Options");
            if (options == null)
            {
                return false;
            }
            foreach (XElement option in options.Elements())
            {
                LoadOption(option);
            }

            XElement computedParams = root.Element("ComputedParams");
            if (computedParams == null)
            {
                return false;
            }
            foreach (XElement computedParam in computedParams.Elements())
            {
                LoadOption(computedParam, true);
            }

            // True means every required element was found. Options that were dropped during
            // loading are not reported.
            return true;
        }

      
    }
}
