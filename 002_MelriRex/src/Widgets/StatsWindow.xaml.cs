/*
 * Fills a statistics dialog for the current board when the window loads. The Loaded handler walks
 * every top-level child of the board recursively. It adds to counters for pads, components,
 * violations, nets, routes and vias, and records the board-outline area and the routed and
 * unrouted segment lengths. It then writes these into text fields scaled for the controller's
 * current units, along with the design time. Pressing Enter or the OK button sets DialogResult to
 * true.
 */
namespace MelriRex.Widgets
{
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows;
   using System.Windows.Input;

   using Framework;
   using Framework.CadObject;

   using Controllers;

   using Geom;

   public partial class StatsWindow : Window
   {
      /// <summary>
      /// Absolute area of the board-outline polygon as Poly.PolyArea returns it; stays 0 when no
      /// outline is found.
      /// </summary>
      private double _boardArea;
      private int _totalComps;
      private int _totalPins;
      private int _totalNets;
      private double _routedLen;
      private double _unrouteLen;
      private int _totalRouted;
      private int _totalUnroutes;
      private int _totalDrc;
      private int _totalVias;

      public StatsWindow()
      {
         InitializeComponent();

         // Register Loaded and Key Events
         Loaded += (StatsWindowLoaded);
         KeyDown += (StatsWindowKeyDown);
      }

      private void StatsWindowKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Enter)
            DialogResult = true;
      }

      /// <summary>
      /// Counts each via location among the net's direct route children once: locations are
      /// gathered from every route, then Distinct drops repeats under Pnt equality, so a via
      /// reported by two routes at the same point adds one.
      /// </summary>
      private void CountVias(DbBase net)
      {
         var locs = new List<Pnt>();
         
         var routes = net.ChildList.OfType<Route>().ToList();
         foreach (var route in routes)
            for (int i = 0; i < route.Count; i++)
            {
               if (route.IsVia(i)) locs.Add(route.GetCornerLoc(i));
            }

         int count = locs.Distinct().Count();
         _totalVias += count;
      }
      
      private void CountObject(DbBase obj)
      {
         var con = CadFramework.CurrentController;
         
         switch (obj.ClassId)
         {
            case DbClassId.PcbPoly:
               {
                  var poly = obj as PcbPoly;
                  if (poly == null) break;
                  PcbPolyType type = poly.Type;

                  // Assignment, not a sum: when several outlines exist, the last one visited
                  // supplies the area.
                  if (type == PcbPolyType.BoardOutline)
                     _boardArea = System.Math.Abs(Poly.PolyArea(poly.Corners, con.CurrentUnits));
               }
               break;

            case DbClassId.PcbPad:
               _totalPins++;
               break;

            case DbClassId.PcbComp:
               _totalComps++;
               break;

            case DbClassId.PcbViolation:
               _totalDrc++;
               break;

            case DbClassId.PcbNet:
               _totalNets++;
               // Vias are counted from the net, while its routes are still visited below through
               // the child recursion.
               CountVias(obj as PcbNet);
               break;

            case DbClassId.PcbRoute:
               var route = obj as Route;
               if (route != null)
               {
                  // Each route counts once, as routed or unrouted, according to
                  // IsCompletelyRouted.
                  if (!route.IsCompletelyRouted())
                     _totalUnroutes++;
                  else
                     _totalRouted++;

                  // The loop runs over indices 0 to Count - 2, so a route with n corners
                  // contributes n - 1 segments and one with fewer than two corners contributes
                  // none; corner j's layer decides whether segment j counts as unrouted (Rats) or
                  // routed.
                  for (int j = 0; j < route.Count - 1; j++)
                  {
                     if (route.GetCornerLayer(j) == Layer.Rats)
                        _unrouteLen += route.GetSegment(j).Length;
                     else
                        _routedLen += route.GetSegment(j).Length;
                  }
               }
               break;
         }

         // Recurses into every object's children whatever its class, so objects nested at any
         // depth are counted too.
         foreach (var child in obj.ChildList)
         {
            CountObject(child);
         }
      }
      
      private void StatsWindowLoaded(object sender, RoutedEventArgs e)
      {
         var con = CadFramework.CurrentController as PcbController;
         // Without a PcbController the handler returns before counting, leaving the fields as the
         // XAML defines them.
         if (con == null) return;

         //Count the stats
         foreach(var obj in con.PcbBoard.ChildList)
            CountObject(obj);

         // Show the values in the current units
         switch (con.CurrentUnits)
         {
            // Lengths are divided by a fixed factor for each unit. The format ###0.## keeps at
            // least one integer digit and up to two decimals, so 12.345 shows as 12.35 and 0.5 as
            // 0.5. Any units value not listed leaves these three fields unchanged.
            case Units.In:
               BoardAreaValue.Text = _boardArea.ToString("###0.##") + " Sq. In.";
               RoutedLengthValue.Text = (_routedLen / 10000000.0).ToString("###0.###") + "In.";
               UnroutedLengthValue.Text = (_unrouteLen / 10000000.0).ToString("###0.###") + "In.";
               break;
            case Units.Mm:
               BoardAreaValue.Text = (_boardArea / 10 / 10).ToString("###0.##") + " Sq. Cm.";
               RoutedLengthValue.Text = (_routedLen / 393700.7874015748).ToString("###0.##") + "Mm.";
               UnroutedLengthValue.Text = (_unrouteLen / 393700.7874015748).ToString("###0.##") + "Mm.";
               break;
            case Units.Mil:
               BoardAreaValue.Text = (_boardArea / 1000.0 / 1000.0).ToString("###0.##") + " Sq. In.";
               RoutedLengthValue.Text = (_routedLen / 10000.0).ToString("###0.##") + "Mil.";
               UnroutedLengthValue.Text = (_unrouteLen / 10000.0).ToString("###0.##") + "Mil.";
               break;
            case Units.Cm:
               BoardAreaValue.Text = _boardArea.ToString("###0.##") + " Sq. Cm.";
               RoutedLengthValue.Text = (_routedLen / 3937007.874015748).ToString("###0.###") + "Cm.";
               UnroutedLengthValue.Text = (_unrouteLen / 3937007.874015748).ToString("###0.###") + "Cm.";
               break;
         }

         // Counts use InvariantCulture, while the fixed-format values above use the current
         // culture's decimal separator.
         ComponentsValue.Text = _totalComps.ToString(System.Globalization.CultureInfo.InvariantCulture);
         TotalPinsValue.Text = _totalPins.ToString(System.Globalization.CultureInfo.InvariantCulture);
         PinsPerInchValue.Text = (_totalPins / _boardArea).ToString("###0.##");
         NetsValue.Text = _totalNets.ToString(System.Globalization.CultureInfo.InvariantCulture);
         RoutedConnsValue.Text = _totalRouted.ToString(System.Globalization.CultureInfo.InvariantCulture);
         UnroutedValue.Text = _totalUnroutes.ToString(System.Globalization.CultureInfo.InvariantCulture);
         ViasValue.Text = _totalVias.ToString(System.Globalization.CultureInfo.InvariantCulture);
         DRCValue.Text = _totalDrc.ToString(System.Globalization.CultureInfo.InvariantCulture);

         // TimeSpan(hours, minutes, seconds) with 0 hours: 135 minutes prints as 02:15:00, and
         // 1500 minutes as 1.01:00:00.
         var time = new System.TimeSpan(0, CadFramework.DesignTimeMinutes, 0);
         DesignTimeValue.Text = time.ToString();
      }

      private void OkButtonClick(object sender, RoutedEventArgs e)
      {
         // OK closes the dialog with a true result, the same as pressing Enter.
         DialogResult = true;
      }
   }
}
