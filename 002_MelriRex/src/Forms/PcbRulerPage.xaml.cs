/*
 * User control for ruler readouts: UpdateData takes a start point and an end point and writes the
 * X and Y offsets, the straight distance and the slope angle into three text blocks, using the
 * current controller's units.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Framework;





namespace MelriRex.Forms
{
	public partial class PcbRulerPage : UserControl
	{
		
		public PcbRulerPage()
		{
			this.InitializeComponent();
			this.XYDistanceTextBlock.Text = "DX:\nDY";
			this.DistanceTextBlock.Text = "Distance";
			this.AngleTextBlock.Text = "Angle";
		}

		double toInch(int x)
		{
			return Geom.Geom.UnitToInch(x);
		}

		public void UpdateData(Geom.Pnt start, Geom.Pnt end)
		{
			CadController doc = CadFramework.CurrentController;

			// Offsets are signed as end minus start, so an end point left of or below the start
			// gives negative values.
			int dx = end.X-start.X;
			int dy = end.Y-start.Y;
			int xyDistance = end.Distance(start);

			XYDistanceTextBlock.Text = "DX: " + Geom.UnitFuncs.ToString(dx, doc.CurrentUnits) 
				+ "\nDY: " + Geom.UnitFuncs.ToString(dy, doc.CurrentUnits);
			DistanceTextBlock.Text = "Distance\n" + Geom.UnitFuncs.ToString(xyDistance, doc.CurrentUnits);
			AngleTextBlock.Text = String.Format("Angle\n{0:0.000}", start.SlopeTo(end));
		}

	}
}
