/*
 * Dialog that reshapes the board outline into a rectangle of a typed width and height. The
 * constructor fills both boxes from the current outline, and all values are parsed and shown in
 * the controller's current units. OK validates both fields, then replaces the outline's local
 * corners with a rectangle anchored at the origin inside one undo frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Geom;
using Framework;
using MelriRex.Controllers;
using Framework.CadObject;



namespace MelriRex.Forms
{
	public partial class PcbRectBoardPage : Window
	{
		int propWidth;
		int propHeight;
		PcbController doc;
		Framework.CadObject.PcbBoard board;

		private PcbRectBoardPage( )
		{
			this.InitializeComponent();
			propWidth = propHeight = 0;
		}

		public PcbRectBoardPage(PcbController doc)
			: this()
		{
			this.doc = doc;
			board = doc.PcbBoard;
			Framework.CadObject.PcbPoly bo = board.BoardOutline;

			// Reads local corners 0, 1 and 3, so the outline needs at least four corners in
			// rectangle order.
			width.Text = UnitFuncs.ToString( bo.LocalCorners[1].Pnt.X - bo.LocalCorners[0].Pnt.X, CadFramework.CurrentController.CurrentUnits);
			height.Text =  UnitFuncs.ToString(bo.LocalCorners[3].Pnt.Y - bo.LocalCorners[0].Pnt.Y, CadFramework.CurrentController.CurrentUnits );
		}

		void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (TryAccept())
			{
				doc.OpenUndoFrame("Board outline to Rectangle");
				// For example, a width of 1000 and a height of 500 give corners at (0,0) and
				// (1000,500).
				Poly p = new Poly(new Rct(new Pnt(0, 0), new Pnt(propWidth, propHeight)), true);
				Framework.CadObject.PcbPoly bo = board.BoardOutline;
				bo.LocalCorners = p;
				doc.CloseUndoFrame(true);

				this.DialogResult = true;
			}	
		}

		void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			doc.ClearDraggingAndSelected();
			this.DialogResult = false;
		}


		// validations
		bool TryAccept()
		{
			// The check short-circuits, so height is neither checked nor stored when width fails,
			// and only one error box appears.
			return TryAcceptWidth() && TryAcceptHeight();
		}

		bool TryAcceptWidth()
		{
			int x = UnitFuncs.Parse(width.Text.Trim(), CadFramework.CurrentController.CurrentUnits);
			// Unparsable, zero and negative values are rejected; an accepted value is written back
			// in formatted units and kept for OK.
			if( x == UnitFuncs.BadValue || x <= 0)
			{
				MessageBox.Show("Invalid value");
				width.Text = "";
				width.Focus();
				return false;
			}
			width.Text = UnitFuncs.ToString(x, CadFramework.CurrentController.CurrentUnits );
			propWidth = x;
			return true;
		}
			
		bool TryAcceptHeight()
		{
			int x = UnitFuncs.Parse(height.Text.Trim(), CadFramework.CurrentController.CurrentUnits );
			if (x == UnitFuncs.BadValue || x <= 0)
			{
				MessageBox.Show("Invalid value");
				height.Text = "";
				height.Focus();
				return false;
			}
			height.Text = UnitFuncs.ToString(x, CadFramework.CurrentController.CurrentUnits);
			propHeight = x;
			return true;
		}

		void LayoutRoot_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.OKButton.Focus();
		}

	}
}
