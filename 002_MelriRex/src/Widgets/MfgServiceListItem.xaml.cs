/*
 * Shows one manufacturer service as a list row. The constructor sets the manufacturer name once
 * and renders the price or errors, and afterwards only an "Errors" change on the model triggers a
 * rerender. UpdateErrors starts from the priced view with every message hidden, then switches to
 * the error panel when the model reports problems. A layer count error is shown alone. Otherwise
 * the board quantity, turn time, board size and drill size errors can show together, and the first
 * general error appears only when none of those is set.
 */
namespace MelriRex.Widgets
{
  using System.Windows;
  using System.Windows.Controls;

  // ================================================================================================

  public partial class MfgServiceListItem : UserControl
  {
    // ================================================================================================

    public MfgServiceCtrl MfgServiceCtrl { get; private set; }

    public bool SpecsClickHandling { get; set; }

    // ================================================================================================

    public MfgServiceListItem(MfgServiceCtrl mfgServiceCtrl)
    {
      this.InitializeComponent();
      this.MfgServiceCtrl = mfgServiceCtrl;

      // event handlers
      this.MfgServiceCtrl.Model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);

      // bind model to UI
      this.MfgNameTextBlock.Text = this.MfgServiceCtrl.Model.Manufacturer;
      this.UpdateErrors();
    }

    // ================================================================================================

    private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Other property names are ignored, so a price change alone does not refresh the row until
      // Errors changes.
      switch (e.PropertyName)
      {
        case "Errors":
          this.UpdateErrors();
          break;
      }
    }

    // ------------------------------------------------------------------------------------------------

    private void UpdateErrors()
    {
      
      // Each call starts from the priced state and hides all six message lines, so messages from
      // an earlier call don't linger; Hidden keeps their layout space, unlike Collapsed.
      this.PricePerUnitStackPanel.Visibility = Visibility.Visible;
      this.ErrorStackPanel.Visibility = Visibility.Hidden;

      this.PricePerUnitTextBlock.Text = this.MfgServiceCtrl.Model.PricePerBoard;

      this.LayerCountInfo.Visibility = Visibility.Hidden;
      this.DrillSizeInfo.Visibility = Visibility.Hidden;
      this.SizeInfo.Visibility = Visibility.Hidden;
      this.BoardQtyInfo.Visibility = Visibility.Hidden;
      this.TurnTimeInfo.Visibility = Visibility.Hidden;
      this.OtherErrorInfo.Visibility = Visibility.Hidden;

      var hasError = false;

      // A layer count error takes precedence: hasError becomes true and the four checks below are
      // skipped.
      if (!string.IsNullOrEmpty(this.MfgServiceCtrl.Model.LayerCountError))
      {
        this.LayerCountInfo.Text = this.MfgServiceCtrl.Model.LayerCountError;
        this.LayerCountInfo.Visibility = Visibility.Visible;
        this.BoardQtyInfo.Visibility = Visibility.Hidden;
        this.TurnTimeInfo.Visibility = Visibility.Hidden;
        this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
        this.ErrorStackPanel.Visibility = Visibility.Visible;
        hasError = true;
      }

      if (!hasError)
      {
        // These four checks are independent; for example, with both quantity and turn time errors
        // set, two lines show at once.
        if (!string.IsNullOrEmpty(this.MfgServiceCtrl.Model.BoardQtyError))
        {
          this.BoardQtyInfo.Visibility = Visibility.Visible;
          this.BoardQtyInfo.Text = this.MfgServiceCtrl.Model.BoardQtyError;
          this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
          this.ErrorStackPanel.Visibility = Visibility.Visible;
  
          hasError = true;
        }

        if (!string.IsNullOrEmpty(this.MfgServiceCtrl.Model.TurnTimeError))
        {
          this.TurnTimeInfo.Visibility = Visibility.Visible;
          this.TurnTimeInfo.Text = this.MfgServiceCtrl.Model.TurnTimeError;
          this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
          this.ErrorStackPanel.Visibility = Visibility.Visible;

          hasError = true;
        }

        if (!string.IsNullOrEmpty(this.MfgServiceCtrl.Model.BoardSizeError))
        {
          this.SizeInfo.Visibility = Visibility.Visible;
          this.SizeInfo.Text = this.MfgServiceCtrl.Model.BoardSizeError;
          this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
          this.ErrorStackPanel.Visibility = Visibility.Visible;

          hasError = true;
        }

        if (!string.IsNullOrEmpty(this.MfgServiceCtrl.Model.DrillSizeError))
        {
          this.DrillSizeInfo.Visibility = Visibility.Visible;
          this.DrillSizeInfo.Text = this.MfgServiceCtrl.Model.DrillSizeError;
          this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
          this.ErrorStackPanel.Visibility = Visibility.Visible;

          hasError = true;
        }
      }
      
      // This is the fallback for errors without a specific field. For example, with all five
      // specific messages empty and Errors holding two entries, only Errors[0] is shown. Errors
      // must be non-null.
      if (!hasError && this.MfgServiceCtrl.Model.Errors.Count > 0)
      {
        this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
        this.ErrorStackPanel.Visibility = Visibility.Visible;

        this.OtherErrorInfo.Visibility = Visibility.Visible;
        this.OtherErrorInfo.Text = this.MfgServiceCtrl.Model.Errors[0];
        this.PricePerUnitStackPanel.Visibility = Visibility.Hidden;
        this.ErrorStackPanel.Visibility = Visibility.Visible;
      }
    }

    private void SpecsButton_OnClick(object sender, RoutedEventArgs e)
    {
    }
  }
}
