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
	public partial class PcbRoundBoardPage : Window
	{
		int Radius;
		Framework.CadObject.PcbBoard board;

		PcbController doc;

		private PcbRoundBoardPage()
		{
			this.InitializeComponent();
			Radius = 0;
			radius.Text = UnitFuncs.ToString(0, CadFramework.CurrentController.CurrentUnits);

		}

		public PcbRoundBoardPage(PcbController doc )
			: this()
		{
			this.doc = doc;
			this.board = doc.PcbBoard;
			Framework.CadObject.PcbPoly bo = board.BoardOutline;
			// Only an outline of six corners laid out as two half-arcs (start, centre, end
			// each) is read as a circle; anything else keeps the radius at zero.
			if ( bo.Corners.Count == 6 && 
					bo.Corners[0].Flags == CrnFlags.Arcbeg &&
					bo.Corners [3].Flags == CrnFlags.Arcbeg &&
					bo.Corners [1].Flags == CrnFlags.Arcctr &&
					bo.Corners [4].Flags == CrnFlags.Arcctr &&
					bo.Corners [2].Flags == CrnFlags.Arcend &&
					bo.Corners [5].Flags == CrnFlags.Arcend )
			{
				// Corners 0 and 3 are the two arc starts, opposite each other, so half their
				// distance is taken as the radius, e.g. 2000 apart gives 1000.
				Radius = ((Pnt)bo.Corners[0]).Distance((Pnt)bo.Corners[3]) / 2;
				radius.Text = UnitFuncs.ToString(Radius, CadFramework.CurrentController.CurrentUnits);
			}
		}

		void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (TryAccept())
			{
				doc.OpenUndoFrame("Board outline to Circle");
				// Centre at (Radius, Radius) keeps the circle's bounding box starting at the
				// origin, e.g. radius 500 spans 0 to 1000.
				Circle cir = new Circle(Radius,Radius,Radius);
				Framework.CadObject.PcbPoly bo = board.BoardOutline;
				bo.LocalCorners = cir.ToPoly();
				this.DialogResult = true;
				doc.CloseUndoFrame(true);
			}
		}
		void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			doc.ClearDraggingAndSelected();
			this.DialogResult = false;
		}

		void radius_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter only validates and reformats; the board is changed only by OK.
			if (e.Key == Key.Enter)
				TryAccept();
		}
	
		// validations
		bool TryAccept()
		{
			int x = UnitFuncs.Parse(radius.Text.Trim(),CadFramework.CurrentController.CurrentUnits);
			if( x == UnitFuncs.BadValue || x <= 0)
			{
				MessageBox.Show("Invalid value");
				radius.Text = "";
				radius.Focus();
				return false;
			}
			radius.Text = UnitFuncs.ToString(x, CadFramework.CurrentController.CurrentUnits );
			Radius = x;
			return true;
		}

			
		

		void LayoutRoot_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.OKButton.Focus();
		}

	}
}
