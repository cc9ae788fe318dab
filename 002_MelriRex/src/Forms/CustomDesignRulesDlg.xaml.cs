/*
 * Shows and edits the custom design rules deck, whose service id is "0", as six text values in the
 * controller's current display units. The constructor pairs each value box with its description
 * panel and fills the boxes from the custom deck. Focus events show or hide the panel that belongs
 * to the focused box. The Presets button lists every rules deck in a context menu, and picking one
 * only rewrites the box texts. Nothing is stored until OK, which parses the six boxes back into
 * integer units, writes each changed value into the custom deck and marks the undo state as
 * modified when anything changed.
 */
namespace MelriRex.Forms
{
    #region Include
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Framework.CadObject;
    using Framework.Undo;
    using Framework;
    using Geom;
    #endregion

    /// <summary>
    /// Interaction logic for CustomDesignRulesDlg.xaml
    /// </summary>
    public partial class CustomDesignRulesDlg
    {
        #region Constants
        /// <summary>
        /// Custom rules deck service Id
        /// </summary>
        private const string CustomRulesDeckServiceId = "0";
        #endregion

        #region Private fields
            /// <summary>
            /// Contains rules deck description
            /// </summary>
            private readonly Dictionary<TextBox, StackPanel> _rulesDeckDescription = new Dictionary<TextBox, StackPanel>();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CustomDesignRulesDlg()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the named text boxes and panels are
            // created there; before that they are null, and Dictionary.Add throws on a null key.
            FillRulesDeckDescription();
            // The boxes start from the same deck that OK later writes into, so OK compares the
            // user's edits against these values.
            UpdateRulesDecksFields(CustomRulesDeckServiceId);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Fills rules deck description dictionary
        /// </summary>
        private void FillRulesDeckDescription()
        {
            // These six pairs are the only keys. The focus handlers index the dictionary directly,
            // so a text box wired to those handlers but not added here would throw
            // KeyNotFoundException when it gains or loses focus.
            _rulesDeckDescription.Add(MinTrackWidthTextBox, MinTrackWidthStackPanel);
            _rulesDeckDescription.Add(MinClearanceTextBox, MinClearanceStackPanel);
            _rulesDeckDescription.Add(MinDrillDiamTextBox, MinDrillDiamStackPanel);
            _rulesDeckDescription.Add(MaxDrillDiamTextBox, MaxDrillDiamStackPanel);
            _rulesDeckDescription.Add(MinAnnularTextBox, MinAnnularStackPanel);
            _rulesDeckDescription.Add(MinDistToEdgeTextBox, MinDistToEdgeStackPanel);
        }
        
        /// <summary>
        /// Updates textBoxes values
        /// </summary>
        /// <param name="serviceId">Rule deck service identifier</param>
        private void UpdateRulesDecksFields(string serviceId)
        {
            // Each deck value is stored as an integer in database units and is turned into text in
            // whatever units the current controller uses.
            var currentController = CadFramework.CurrentController;
            var rulesDeck = CadFramework.GetRulesDeck(serviceId);

            MinTrackWidthTextBox.Text = UnitFuncs.ToString(rulesDeck.MinTrace, currentController.CurrentUnits);
            MinClearanceTextBox.Text = UnitFuncs.ToString(rulesDeck.MinSpace, currentController.CurrentUnits);
            MinDrillDiamTextBox.Text = UnitFuncs.ToString(rulesDeck.MinDrillDiam, currentController.CurrentUnits);
            MaxDrillDiamTextBox.Text = UnitFuncs.ToString(rulesDeck.MaxDrillDiam, currentController.CurrentUnits);
            MinAnnularTextBox.Text = UnitFuncs.ToString(rulesDeck.MinAnnular, currentController.CurrentUnits);
            MinDistToEdgeTextBox.Text = UnitFuncs.ToString(rulesDeck.MinDistToEdge, currentController.CurrentUnits);
        }

        /// <summary>
        /// Reset manufacturer rules decks fields
        /// </summary>
        /// <param name="serviceId">Rule deck service identifier</param>
        private void ResetDefaultRulesDecksFields(string serviceId)
        {
            // A deck marked as custom takes its values from the design's PCB board properties
            // instead of from the deck object. Any other deck is copied from its own stored
            // values.
            var rulesDeck = CadFramework.GetRulesDeck(serviceId);
            if (rulesDeck.IsCustom)
            {
                var currentController = CadFramework.CurrentController;
                var design = CadFramework.CurrentDesign.Design as DbDesign;
                int units;

                // Each board property is formatted as a string and parsed as an int, so it must
                // print as a plain integer. If a parse throws, the boxes filled before it keep
                // their new text and the later boxes keep their old text.
                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMinTrace].ToString());
                MinTrackWidthTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);
                
                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMinSpace].ToString());
                MinClearanceTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);

                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMinDrillDiam].ToString());
                MinDrillDiamTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);

                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMaxDrillDiam].ToString());
                MaxDrillDiamTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);

                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMinAnnular].ToString());
                MinAnnularTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);

                units = int.Parse(design.PcbBoard[SysPropId.PcbRulesMinDistToEdge].ToString());
                MinDistToEdgeTextBox.Text = UnitFuncs.ToString(units, currentController.CurrentUnits);
            }
            else
            {
                // A manufacturer deck refreshes the boxes the same way the constructor does, but
                // from the chosen deck instead of the custom one.
                UpdateRulesDecksFields(serviceId);
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Rules deck value control OnGotFocus event handler
        /// </summary>
        /// <param name="sender">Control</param>
        /// <param name="e">Event args</param>
        private void RulesDeckValue_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The sender is cast to TextBox and used as the key, so the description panel stays
            // visible only while its own box has focus.
            _rulesDeckDescription[sender as TextBox].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rules deck value control OnLostFocus event handler
        /// </summary>
        /// <param name="sender">Control</param>
        /// <param name="e">Event args</param>
        private void RulesDeckValue_OnLostFocus(object sender, RoutedEventArgs e)
        {
            _rulesDeckDescription[sender as TextBox].Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Rules deck value control OnKeyDown event handler
        /// </summary>
        /// <param name="sender">Control</param>
        /// <param name="e">Event args</param>
        private void RulesDeckValue_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Pressing Enter does not move focus. It calls the lost-focus handler directly, which
            // only collapses the description panel while the caret stays in the box.
            if (e.Key == System.Windows.Input.Key.Return) RulesDeckValue_OnLostFocus(sender, e);
        }

        /// <summary>
        /// Presets button click handler
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Event args</param>
        private void Presets_OnClick(object sender, RoutedEventArgs e)
        {
            // The decks are copied to a list so IndexOf can find the first entry. That entry gets
            // the localized default-rules header and a separator after it, and every other entry
            // shows its Manufacturer.
            var rulesDecks = CadFramework.GetRulesDecks().ToList();
            var contextMenu = new ContextMenu();
            foreach (var rulesDeck in rulesDecks)
            {
                var menuItem = new MenuItem
                {
                    Header = rulesDecks.IndexOf(rulesDeck) == 0
                        ? CadFramework.Rm.GetString("CustomDesignRulesDlg_DefaultRules")
                        : rulesDeck.Manufacturer,
                    Tag = rulesDeck.ServiceId
                };
                // The chosen deck's ServiceId is kept in the item's Tag, and the handler reads it
                // back from the clicked MenuItem.
                menuItem.Click += (o, args) => ResetDefaultRulesDecksFields((o as MenuItem).Tag as string);
                contextMenu.Items.Add(menuItem);
                if(rulesDecks.IndexOf(rulesDeck) == 0) contextMenu.Items.Add(new Separator { Margin = new Thickness(20, 0, 0, 0) });
            }
            // A new menu replaces the old one on every click, so the list always reflects
            // GetRulesDecks at that moment. The target and placement are set before IsOpen so that
            // the menu opens under the button.
            PresetsButton.ContextMenu = contextMenu;
            PresetsButton.ContextMenu.PlacementTarget = PresetsButton;
            PresetsButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            PresetsButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// OK click handler
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            var currentController = CadFramework.CurrentController;
            var rulesDeck = CadFramework.GetRulesDeck(CustomRulesDeckServiceId);

            var isModified = false;
            // convert from display units to database integer units
            var minTrackWidth = UnitFuncs.Parse(MinTrackWidthTextBox.Text, currentController.CurrentUnits);
            var minClearance = UnitFuncs.Parse(MinClearanceTextBox.Text, currentController.CurrentUnits);
            var minDrillDiam = UnitFuncs.Parse(MinDrillDiamTextBox.Text, currentController.CurrentUnits);
            var maxDrillDiam = UnitFuncs.Parse(MaxDrillDiamTextBox.Text, currentController.CurrentUnits);
            var minAnnular = UnitFuncs.Parse(MinAnnularTextBox.Text, currentController.CurrentUnits);
            var minDistToEdge = UnitFuncs.Parse(MinDistToEdgeTextBox.Text, currentController.CurrentUnits);

            // Each parsed value is assigned only if it differs from the deck, and isModified
            // records whether any of the six changed. For example, if only the clearance box
            // differs from MinSpace, only MinSpace is written and isModified becomes true.
            if (rulesDeck.MinTrace != minTrackWidth)
            {
                rulesDeck.MinTrace = minTrackWidth;
                isModified = true;
            }

            if (rulesDeck.MinSpace != minClearance)
            {
                rulesDeck.MinSpace = minClearance;
                isModified = true;
            }

            if (rulesDeck.MinDrillDiam != minDrillDiam)
            {
                rulesDeck.MinDrillDiam = minDrillDiam;
                isModified = true;
            }

            if (rulesDeck.MaxDrillDiam != maxDrillDiam)
            {
                rulesDeck.MaxDrillDiam = maxDrillDiam;
                isModified = true;
            }

            if (rulesDeck.MinAnnular != minAnnular)
            {
                rulesDeck.MinAnnular = minAnnular;
                isModified = true;
            }

            if (rulesDeck.MinDistToEdge != minDistToEdge)
            {
                rulesDeck.MinDistToEdge = minDistToEdge;
                isModified = true;
            }
            
            // The modification time moves only when at least one value changed, so pressing OK
            // without edits leaves it untouched.
            if (isModified)
                UndoManager.ModifiedTime = System.DateTime.Now;
            
            // Setting DialogResult to true reports acceptance to the caller. It is reached only
            // when every box parsed without throwing.
            DialogResult = true;
        }
        #endregion
    }
}
