/*
 * A WPF tooltip control that floats on a caller-supplied Canvas, moving itself there from any
 * earlier canvas and sitting above and to the right of a point, with its text rebuilt as one line
 * per string.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Framework {
    public partial class ToolTipCtrl : UserControl {
        /// <summary>
        /// Set by ShowToolTip so DismissToolTip removes the control from the canvas it was last
        /// shown on.
        /// </summary>
        private Canvas _canvas;

        public ToolTipCtrl() {
            InitializeComponent();
        }

        public void ShowToolTip(Canvas canvas, Point loc) {
            _canvas = canvas;
            // An element can have only one parent panel, so adding it to a new canvas without
            // first detaching it would throw.
            if (this.Parent != null && this.Parent is Canvas) {
                Canvas c = this.Parent as Canvas;
                c.Children.Remove(this);
            }
            _canvas.Children.Add(this);
            // Forces a layout pass so ActualHeight holds the measured height before it is used for
            // placement.
            this.UpdateLayout();
            Canvas.SetLeft(this, loc.X + 20.0);
            // For loc (100, 200) and height 40, left is 120 and top is 130, so the bottom edge
            // sits 30 above the point.
            Canvas.SetTop(this, loc.Y - (this.ActualHeight + 30.0));
        }

        public void DismissToolTip() {
            if (_canvas != null && _canvas.Children.Contains(this)) {
                _canvas.Children.Remove(this);
            }
        }

        public void SetTooltipText(List<string> strList) {
            this.TipText.Inlines.Clear();
            for (int i = 0; i < strList.Count; i++) {
                // A break goes before every line except the first, so the text never ends in a
                // blank line.
                if (i > 0) {
                    LineBreak br = new LineBreak();
                    this.TipText.Inlines.Add(br);
                }
                Run run = new Run();
                run.Text = strList[i];
                this.TipText.Inlines.Add(run);
            }
        }
    }
}
