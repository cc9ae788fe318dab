using System.Linq;
using System.Windows.Controls;

namespace Framework
{
    public class CadApp:IHandleMessages
    {
        public FWGrid RootVisual { get; set; }
        public FWGrid AppSite { get; set; }
        public FWGrid ViewSite { get; set; }
        public FWGrid BottomSite { get; set; }

        /// <summary>
        /// This class is used from script to start the app and tracks the visual
        /// grid that holds the app. When "ReportTimers" is called it returns 
        /// true, otherwise returns false (meaning it hasn't
        /// handled the message and should be forwarded).
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public virtual bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "ReportTimers":
                    {
                        return true;
                    }
            }
            return false;
        }
    }
}
