/*
 * Shows a clickable colour swatch with a visibility checkbox and reports changes through
 * ColorChanged. Clicking the swatch opens a ColorPicker2 popup beside it. Leaving the picker
 * starts a half-second timer that closes the popup, and re-entering the picker cancels that timer.
 * ChangeColor stores the colour, closes the popup, drops any timer and raises ColorChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using CadCore;
using System.Windows.Threading;

namespace MelriRex.Widgets
{
    public partial class DisplaySettingsColorRect : UserControl, IColorable
    {
        public CadColor Color
        {
            get { return _color; }
            // Only this setter repaints the swatch; assigning _color directly would leave the
            // border showing the old brush.
            set
            {
                _color = value;

                ColorRectBorder.Background = new SolidColorBrush(_color.ToSilverlightColor());
            }
        }
        private CadColor _color = new CadColor(235, 251, 0, 0);

        public delegate void ColorEventHandler(object sender, ColorEventArgs e);
        public event ColorRect.ColorEventHandler ColorChanged;

        private Popup _popup;
        private DispatcherTimer _popupTimer;

        public DisplaySettingsColorRect()
        {
            InitializeComponent();

            ColorRectBorder.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ColorRect_MouseLeftButtonDown);
            VisibleCheckBox.Click += new RoutedEventHandler(_VisibleCheck_Click);
        }

        /// <summary>
        /// Raises ColorChanged with the unchanged colour, so toggling the checkbox notifies the
        /// same listeners as a colour change.
        /// </summary>
        void _VisibleCheck_Click(object sender, RoutedEventArgs e)
        {
            ColorEventArgs args = new ColorEventArgs(Color);
            OnColorChanged(args);
        }

        private void ColorRect_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Closes any popup left open by an earlier click before the field is replaced;
            // otherwise it would stay open with no reference left to close it.
            if (_popup != null)
                _popup.IsOpen = false;

            _popup = new Popup();
            var col = new ColorPicker2(Color, this);
            // The picker's Tag holds the popup that hosts it.
            col.Tag = _popup;

            col.MouseEnter += new System.Windows.Input.MouseEventHandler(cp_MouseEnter);
            col.MouseLeave += new System.Windows.Input.MouseEventHandler(cp_MouseLeave);

            _popup.Child = col;

            _popup.Placement = PlacementMode.Relative;
            _popup.PlacementTarget = ColorRectBorder;
            _popup.IsOpen = true;
        }

        void cp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= _popupTimer_Tick;
                _popupTimer = null;
            }
        }

        /// <summary>
        /// Any running countdown is discarded first, so only one timer exists and each leave
        /// restarts the full 500 ms delay.
        /// </summary>
        void cp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= _popupTimer_Tick;
                _popupTimer = null;
            }

            _popupTimer = new DispatcherTimer();
            _popupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _popupTimer.Tick += new EventHandler(_popupTimer_Tick);
            _popupTimer.Start();
        }

        /// <summary>
        /// Closes the popup, then stops and unhooks the timer so it fires only once per countdown.
        /// </summary>
        void _popupTimer_Tick(object sender, EventArgs e)
        {
            if (_popup != null)
                _popup.IsOpen = false;

            _popupTimer.Stop();
            _popupTimer.Tick -= new EventHandler(_popupTimer_Tick);
            _popupTimer = null;
        }

        public virtual void OnColorChanged(ColorEventArgs e)
        {
            if (ColorChanged != null)
            {
                ColorChanged(this, e);
            }
        }

        /// <summary>
        /// Closes the popup and cancels a pending close timer before notifying listeners, so the
        /// picker goes away once a colour is set.
        /// </summary>
        public void ChangeColor(CadColor newColor)
        {
            Color = newColor;

            if (_popup != null)
                _popup.IsOpen = false;

            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= _popupTimer_Tick;
                _popupTimer = null;
            }

            ColorEventArgs args = new ColorEventArgs(Color);
            OnColorChanged(args);
        }
    }
}
