/*
 * Builds a plain-text netlist from a schematic controller and shows it in the dialog's output box.
 * ConstructNetlist walks every page, then each sub-net on that page, and writes a "*NET_" header
 * with the sub-net's Uid followed by its part pins as RefDes.PinNum entries. The OK handler only
 * sets the dialog result.
 */
namespace MelriRex.Widgets
{
   using Framework.CadObject;
   using Framework.CadObject.Sch;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Ink;
   using System.Windows.Media.Animation;
   public partial class NetlistDlg : Window
   {
      public NetlistDlg()
      {
         this.InitializeComponent();
      }

      public void ConstructNetlist(Controllers.SchController doc)
      {
         // Clearing first keeps a repeated call from appending a second copy of the netlist.
         OutputBox.Text = "";
         foreach (var page in doc.Schematic.ChildList)
         {
            if (page is SchPage)
            {
               var pg = page as SchPage;
               foreach (var subnet in pg.ChildList)
               {
                  if (subnet is SchSubNet)
                  {
                     var subn = subnet as SchSubNet;
                     string SubNetLine = "*NET_" + subn.Uid.ToString();
                     OutputBox.Text += SubNetLine + "\n";
                     string ConnectLines = "";

                     int cnt = 0;
                     foreach (var child in subn.TieList)
                     {
                        if (child is SchPin)
                        {
                           var pin = child as SchPin;
                           var part = pin.Part as SchPart;
                           // A port's pin (ground, power, off-page) belongs to no part and gives no connection.
                           if (part == null)
                              continue;
                           // The wrap check runs before appending, so ten pins give eight on the
                           // first row and two on the next.
                           if (cnt >= 8)
                           {
                              ConnectLines += "\n";
                              cnt = 0;
                           }
                           if (cnt > 0)
                           {
                              ConnectLines += "    ";
                           }
                           string refdes = part.RefDes + "." + pin.PinNum;
                           ConnectLines += refdes;
                           cnt++;
                        }
                     }
                     // Ends the last row and leaves a blank line between nets; a sub-net without
                     // part pins still gets its header.
                     ConnectLines += "\n\n";
                     OutputBox.Text += ConnectLines;
                  }
               }
            }
         }
      }

      private void OKButton_Click(object sender, RoutedEventArgs e)
      {
         // Setting DialogResult closes a window opened with ShowDialog.
         DialogResult = true;
      }
   }
}
