/*
 * Holds process-wide application state as static members: the active design and controller, the
 * message mapper, resource strings, session values, a map of rules decks keyed by service id, and
 * a cache of part types keyed by upper-cased name. InitFramework must run before most other
 * members, because it creates the mapper, the clipboard list, the tooltip and the custom rules
 * deck that they dereference. Setting CurrentDesign or CurrentController sends a deactivate
 * message before the swap and an activate message after it. AddPartType announces each type with a
 * PartTypeLoaded message, and FlushNotReadyParts prunes entries that lack a symbol set or
 * footprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.Windows;
using Framework.CadObject;
using Geom;
using CadCore;


namespace Framework
{
    /// <summary>
    /// Wrapper for a potentially GUI-owning object
    /// </summary>
    public class CadDesign
    {
        /// <summary>
        /// The design object is held only through its uid-generating interface; FlushNotReadyParts
        /// tests it for DbDesign before asking it which part types it uses.
        /// </summary>
        public IGenerateUids Design { set; get; }
    }


        public static class CadFramework
    {

        #region Fields

        /// <summary>
        /// Keyed by RulesDeck.ServiceId, so adding a deck with an id that is already present
        /// replaces the earlier deck.
        /// </summary>
        private static readonly Dictionary<string, RulesDeck> _rulesDecksMap = new Dictionary<string, RulesDeck>();

        /// <summary>
        /// Keys are part names converted with ToUpper, so lookups through GetPartType ignore case.
        /// </summary>
        private static readonly Dictionary<string, PartType> _partTypes = new Dictionary<string, PartType>();

        private static Assembly _mainAssembly;

        /// <summary>
        /// Created once by InitFramework and re-added by ClearRulesDecks, so it survives every
        /// clear; ClearRulesDecks therefore needs InitFramework to have run first.
        /// </summary>
        private static RulesDeck _customDeck;
        #endregion

        #region Properties

        public static double PopupXLoc { get; set; }

        public static double PopupYLoc { get; set; }

        public static string CompanyName { get; set; }

        public static PlatformID Platform { get; set; }

        public static bool LoggedIn { get; set; }

        public static int UserPermissionLevel { get; set; }

        public static string ProjectId { get; set; }

        public static int DesignTimeMinutes { get; set; }

        public static ProjectAccess ProjectAccess { get; set; }

        public static String ProjectLock { get; set; }

        public static String StartupAction { get; set; }

        public static String Cookie { get; set; }

        public static CookieCollection Cookies { get; set; }

        public static System.Version ExeVersion { get; set; }

        public static ToolTipCtrl ToolTip { get; private set; }

        //-----------
        // The current design consists of two virtual cad controller layers. Managing design data and methods 
        // count for the "design layer" of CadFramework. CadFramework also includes a virtual "net list layer" 
        // where connectivity analysis is presented, and a pin layer as well. The CurrentController represents 
        // the uppermost layer, where many things can occur: editing, routing, analysis, view and tool actions, 
        // etc. Can be the current design has no higher level controller and thus the current controller is null.

        private static CadDesign _currentDesign = null; 

        public static CadDesign CurrentDesign
        {
            get { return _currentDesign; }
            // Both messages are skipped while Mapper is null, so a design assigned before
            // InitFramework changes silently. The deactivate message goes out while the old design
            // is still current, and the activate message goes out after the new one is stored.
            set
            {
                if (_currentDesign != null && Mapper != null)
                { Mapper.SendMessage("DesignDeactivate", null); }

                _currentDesign = value;
                
                if (_currentDesign != null && Mapper != null) 
                { Mapper.SendMessage("DesignActivate", null); }
            }
        }

        private static CadController _currentController = null;

        public static CadController CurrentController
        {
            get { return _currentController; }
            // Same ordering as CurrentDesign: DocDeactivate is sent while the old controller is
            // still current, then DocActivate once the new controller and its display units are in
            // place.
            set
            {
                if (_currentController != null && Mapper != null)
                { Mapper.SendMessage("DocDeactivate", null); }

                _currentController = value;
                // Geom's one-argument UnitFuncs.ToString writes in the current controller's units.
                if (_currentController != null) UnitFuncs.DisplayUnits = _currentController.CurrentUnits;

                if (_currentController != null && Mapper != null) 
                { Mapper.SendMessage("DocActivate", null); }
            }
        }

        public static CadController SchController { set; get; }

        public static CadController PcbController { set; get; }

        public static CadController BomController { set; get; }

        public static ResourceManager Rm { get; private set; }

        /// <summary>
        /// Created empty by InitFramework; ClearClipboard empties it in place rather than replacing
        /// the list.
        /// </summary>
        public static List<Object> ClipboardList { get; private set; }

        public static IResizeable PartWiz { get; set; }

        public static Boolean RulesDecksDownloaded { set; get; }

        /// <summary>
        /// Null until InitFramework runs; the property setters check for that, but AddPartType and
        /// the framework's message sends do not.
        /// </summary>
        public static MessageMapper Mapper;
        public static CadApp App;
        #endregion

        #region Script support
        public static void ScriptOutput(String str)
        {
            DebugString(str);
        }

        public static void ScriptError(String msg, int line, int col)
        {
            ErrorMessage(msg);
        }
        #endregion

        #region Framework management
        /// <summary>
        /// Stores the controller without sending DocDeactivate or DocActivate and without updating
        /// UnitFuncs.DisplayUnits, unlike the CurrentController setter.
        /// </summary>
        public static void SilentlySetCurrentController(CadController doc)
        {
            _currentController = doc;
        }

        public static void InitFramework(Assembly mainAssy, CadApp app, Version exeVersion,
                                         String cookie, String action, String projectId, PlatformID platform)
        {
            // Throws ArgumentException before any static state is touched, so a failed call leaves
            // the framework as it was.
            if (app == null) { throw new ArgumentException("Must supply a valid CadApp."); }

            _mainAssembly = mainAssy;

            Rm = new ResourceManager("MelriRex.StringLibrary", _mainAssembly);

            Mapper = new MessageMapper();

            ClipboardList = new List<object>(); 

            Platform = platform;

            ExeVersion = exeVersion;
            
            App = app;

            #region Startup assy
            StartupAction = action;

            ProjectLock = "";

            // Keeps only the session entry of the cookie string. For "a=1; session=abc; b=2", the
            // text from "session=" gives "session=abc; b=2", and the cut at ';' gives
            // "session=abc". With no session entry, only the text before the first ';' is kept, so
            // "a=1; b=2" becomes "a=1".
            int pos = cookie.IndexOf("session=");
            if (pos >= 0) { cookie = cookie.Substring(pos); }
            pos = cookie.IndexOf(';');
            if (pos >= 0) { cookie = cookie.Substring(0, pos); }
            Cookie = cookie;
            #endregion

            ToolTip = new ToolTipCtrl();

            ProjectId = projectId;

            // Registered through AddRulesDeck like any downloaded deck, so RulesDeckCount is at
            // least one after initialization.
            _customDeck = new RulesDeck("0", true);

            AddRulesDeck(_customDeck);

            RulesDecksDownloaded = false;
        }

        //----------
        // App-level access to utility functions (centralized here to be portable)
        // These calls mostly relocate C# framework functions and make them availible to SCRIPT as well

        public static void ErrorMessage(String msg)
        {
            MessageBox.Show(msg);
        }

        public static void ClearClipboard()
        {
            ClipboardList.Clear();
        }
        /// <summary>
        /// Used both by script and GUI property editor. This function returns
        /// a value in Microns after accounting for the conversion of an incoming
        /// millimeter or inch figure.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="defaultUnits"></param>
        /// <returns></returns>
        public static int ParseUnitString(String str, Units defaultUnits)
        {
            return UnitFuncs.Parse(str, defaultUnits);
        }

        public static void DebugString(String msg)
        {

        }
        #endregion

        #region Rules Decks

        public static void ClearRulesDecks()
        {
            _rulesDecksMap.Clear();
            // The custom deck is put back right after the map is cleared, so GetRulesDeck can
            // still find it by its service id.
            AddRulesDeck(_customDeck);// Always want to keep this one
        }

        public static void AddRulesDeck(RulesDeck rd)
        {
            _rulesDecksMap[rd.ServiceId] = rd;
        }

        public static IEnumerable<RulesDeck> GetRulesDecks()
        {
            // Returns the dictionary's live value collection, so adding or clearing decks while a
            // caller enumerates it throws InvalidOperationException.
            return _rulesDecksMap.Values;
        }
        

        public static RulesDeck GetRulesDeck(string serviceId)
        {
            return (_rulesDecksMap.ContainsKey(serviceId)) ? _rulesDecksMap[serviceId] : null;
        }

        public static Int32 RulesDeckCount()
        {
            return _rulesDecksMap.Count;
        }
        #endregion

        #region Parts
        public static void ClearPartTypes()
        {
            _partTypes.Clear();
        }

        /// <summary>
        /// Removes every cached type that lacks a symbol set or a footprint. Then, if partName is
        /// still cached, it re-checks that name against the current DbDesign's used types.
        /// </summary>
        public static void FlushNotReadyParts(String partName)
        {
            // ToList copies the matches first, because removing keys from _partTypes while
            // enumerating its Values would throw.
            List<PartType> removeThese = _partTypes.Values.Where(partType => partType.SymbolSet == null || partType.Footprint==null).ToList();

            foreach(PartType type in removeThese)
            {
                _partTypes.Remove(type.Name.ToUpper());
            }

            PartType liveCheck = GetPartType(partName);
            if (liveCheck != null)
            {
                if (CurrentDesign != null)
                {
                    // When there is no design, or it is not a DbDesign, a cached partName is left
                    // untouched.
                    if (CurrentDesign.Design is DbDesign design)
                    {
                        HashSet<PartType> usedInDesign = design.FindUsedPartTypes();
                        foreach (PartType type in usedInDesign)
                        {
                            // This name test is case-sensitive, unlike the upper-cased keys. On a
                            // match, the cached entry is replaced by the design's own PartType
                            // instance. If no used type matches, the name is dropped from the
                            // cache.
                            if (type.Name == partName)
                            {
                                // The key is removed before AddPartType, because AddPartType keeps
                                // an existing entry and would otherwise ignore the design's
                                // instance.
                                _partTypes.Remove(partName.ToUpper());
                                AddPartType(type);
                                return;
                            }
                        }

                        // Not used in design 
                        _partTypes.Remove(partName.ToUpper());
                    }
                }
            }
            
        }

        public static void AddPartType(PartType type)
        {
            // The first type registered under a name wins. For a duplicate name, the new object is
            // not stored.
            if (!_partTypes.ContainsKey(type.Name.ToUpper()))
            {
                _partTypes[type.Name.ToUpper()] = type;
            }

            // The message carries the stored entry, which for a duplicate name is the earlier
            // object rather than the argument. This line runs even for duplicates.
            Mapper.SendMessage("PartTypeLoaded", _partTypes[type.Name.ToUpper()]);
        }


        public static Framework.CadObject.PartType GetPartType(string partName)
        {
            // Returns null for unknown names. A null partName throws NullReferenceException at
            // ToUpper.
            return (_partTypes.ContainsKey(partName.ToUpper())) ? _partTypes[partName.ToUpper()] : null;
        }
        #endregion
    }
}
