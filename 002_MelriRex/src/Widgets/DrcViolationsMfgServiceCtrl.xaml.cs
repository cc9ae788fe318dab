/*
 * Lists the design-rule violations of one rules deck and highlights the selected one on the board.
 * Selecting a row hides every violation marker on the board, then shows and zooms to the chosen
 * marker and makes its layer the current layer. The "SelectNextViolation" listener is added in the
 * constructor and removed on Unloaded. It only steps the selection while IsActive is set.
 * ShowDesignViolations rebuilds the list with deck errors first, keeping the earlier selection
 * where it can.
 */
namespace MelriRex.Widgets
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Controllers;
	using Framework;
	using Framework.CadObject;
	using Forms;

	/// <summary>
	/// Interaction logic for DrcViolationsMfgServiceCtrl.xaml
	/// </summary>
	public partial class DrcViolationsMfgServiceCtrl : IMessageListener
	{
		private readonly RulesDeck _rulesDeck;

		public DrcViolationsMfgServiceCtrl( RulesDeck rd )
		{
			Framework.Dispatcher.AddListener( "SelectNextViolation", this );
			_rulesDeck = rd;
			this.InitializeComponent();
			_MfgNameText.Text = this.MfgName;
			// A custom deck gets an edit label; a boardhouse deck gets a view label.
			this.RulesButton.Content = CadFramework.Rm.GetString( _rulesDeck.IsCustom ? "DrcViolationsMfgServiceCtrl_EditRules" : "DrcViolationsMfgServiceCtrl_ViewRules" );
			this.Unloaded += _Unloaded;
		}

		public string MfgName
		{
			get { return this._rulesDeck.Manufacturer; }
		}

		public string SvcName
		{
			get { return this._rulesDeck.ServiceName; }
		}

		public int ViolationCount
		{
			// Counts the rows in the list, so it grows while ShowDesignViolations adds them.
			get { return this._VioListBox.Items.Count; }
		}

		public bool IsActive
		{
			get;
			set;
		}

		#region Message Receiving

		public void ReceiveMessage( CadMsg msg )
		{
			switch ( msg.Message )
			{
				case "SelectNextViolation":
				{
					this.SelectNextViolation();
				}
					break;
			}
		}

		private void _Unloaded( object sender, RoutedEventArgs e )
		{
			Framework.Dispatcher.RemoveListener( "SelectNextViolation", this );
		}

		private void SelectNextViolation()
		{
			if ( this.IsActive )
			{
				int index = this._VioListBox.SelectedIndex;
				// Stepping wraps around: with 3 rows, index 2 goes to 0, no selection (-1) goes to
				// 0, and 0 goes to 1. With no rows, nothing is applied.
				if ( ( index < 0 && this.ViolationCount > 0 ) || ( index == this.ViolationCount - 1 ) )
				{
					index = 0;
				}
				else
				{
					++index;
				}

				if ( this.ViolationCount > 0 )
				{
					this._VioListBox.SelectedIndex = index;
					this._VioListBox.Focus();
				}
			}
		}

		#endregion

		private void _VioListBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			OneViolation selectedVio = this._VioListBox.SelectedItem as OneViolation;
			// All visible markers are hidden first, so a cleared selection leaves no marker shown.
			this.HideViolations();
			if ( selectedVio != null )
			{
				PcbController pcbController = CadFramework.CurrentController as PcbController;
				if ( pcbController == null )
					return;

				View.PcbDesignView.PcbDesignView view = pcbController.CurrentView as View.PcbDesignView.PcbDesignView;
				if ( view == null )
					return;

				// The marker is unmapped, changed and mapped again, the same sequence
				// HideViolations uses for each violation whose Hidden flag it changes.
				pcbController.UnmapObject( selectedVio.Marker, -1 );
				selectedVio.Marker.Hidden = false;
				pcbController.MapObject( selectedVio.Marker, -1, true );
				// Zooms to the marker with a 0.2-inch extent converted to board units.
				view.ZoomTo( selectedVio.Marker.Location, Geom.Geom.InchToUnit( 0.2 ) );

				pcbController.PcbBoard[SysPropId.PcbCurrentLayer] = selectedVio.Marker.Layer;
			}
		}

		private void HideViolations()
		{
			PcbController pcbController = CadFramework.CurrentController as PcbController;
			if ( pcbController != null )
			{
				Framework.CadObject.PcbBoard pcbBoard = pcbController.PcbBoard;
				if ( pcbBoard != null )
				{
					foreach ( PcbViolation vio in pcbBoard.Violations )
					{
						if ( !vio.Hidden )
						{
							pcbController.UnmapObject( vio, -1 );
							vio.Hidden = true;
							pcbController.MapObject( vio, -1, true );
						}
					}
				}
			}
		}

		/// <summary>
		/// Boards marked with design conflicts are passed here.
		/// </summary>
		internal void ShowDesignViolations( PcbBoard board )
		{
			// The selected marker is saved before the list is cleared so it can be reselected.
			PcbViolation selectedVio = null;
			if ( this._VioListBox.SelectedIndex >= 0 )
			{
				OneViolation selectedItem = this._VioListBox.SelectedItem as OneViolation;
				if ( selectedItem != null )
				{
					selectedVio = selectedItem.Marker;
				}
			}
			this._VioListBox.Items.Clear();
			List<OneViolation> contractors = new List<OneViolation>();
			List<OneViolation> errors = new List<OneViolation>();
			SolidColorBrush colorA = new SolidColorBrush( Color.FromArgb( 100, 210, 210, 210 ) );
			SolidColorBrush colorB = new SolidColorBrush( Color.FromArgb( 100, 250, 250, 250 ) );
			foreach ( PcbViolation vio in board.Violations )
			{
				// Keeps violations with no rules deck and those from this deck; violations from
				// other decks are skipped.
				if ( vio.RulesDeck == null || vio.RulesDeck == this._rulesDeck )
				{
					OneViolation v = new OneViolation()
					{
						Marker = vio,
						IconColor = new SolidColorBrush( Colors.DarkRed ),
						Msg = vio.Description,
						IsError = vio.RulesDeck != null,
					};
					if ( v.IsError )
					{
						errors.Add( v );
					}
					else
					{
						contractors.Add( v );
					}
				}
			}
			foreach ( OneViolation vio in errors )
			{
				// Before this row is added, ViolationCount is the number of rows so far, so
				// background colours alternate: the first row gets colorB, the second colorA, and
				// so on.
				vio.BackColor = ( ViolationCount & 1 ) == 1 ? colorA : colorB;
				this._VioListBox.Items.Add( vio );
				// The earlier selection is found by comparing hash codes of the markers.
				if ( selectedVio != null && vio.Marker.GetHashCode() == selectedVio.GetHashCode() )
				{
					this._VioListBox.SelectedItem = vio;
				}
			}
			foreach ( OneViolation vio in contractors )
			{
				vio.BackColor = ( ViolationCount & 1 ) == 1 ? colorA : colorB;
				this._VioListBox.Items.Add( vio );
				if ( selectedVio != null && vio.Marker.GetHashCode() == selectedVio.GetHashCode() )
				{
					this._VioListBox.SelectedItem = vio;
				}
			}
			// The tip shows the violation count, or a no-conflicts message when the list is empty.
			TipTextBlock.Text = ViolationCount > 0 ? string.Format( CadFramework.Rm.GetString( "DrcViolationsMfgServiceCtrl_Tip" ), ViolationCount ) : string.Format( CadFramework.Rm.GetString( "DrcViolationsMfgServiceCtrl_NoDesignConflicts" ) );
		}

		private void RulesButton_OnClick( object sender, RoutedEventArgs e )
		{
			// A custom deck opens the custom rules dialog; otherwise the boardhouse dialog opens
			// for this deck. Both are modal and owned by the main window.
			if ( this._rulesDeck.IsCustom )
			{
				CustomDesignRulesDlg dlg = new CustomDesignRulesDlg();
				dlg.Owner = Application.Current.MainWindow as MainWindow;
				dlg.ShowDialog();
			}
			else
			{
				BoardhouseDesignRulesDlg dlg = new BoardhouseDesignRulesDlg( this._rulesDeck );
				dlg.Owner = Application.Current.MainWindow as MainWindow;
				dlg.ShowDialog();
			}
		}
	}
}
