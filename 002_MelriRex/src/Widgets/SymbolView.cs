using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MelriRex.View;

namespace MelriRex.Widgets {
    /// <summary>
    /// Callback that receives the answer to a yes/no question.
    /// </summary>
    public delegate bool YesNoCallback(bool yesNoResponse);
}
