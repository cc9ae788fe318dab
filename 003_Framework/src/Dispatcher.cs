using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Framework
{
    public static class Dispatcher
    {
        private const int JOURNAL_LIMIT = 25;
        private static String[] _journal;
        private static int _journalPos;

        //-----------
        //Tool Stack 
        private static Stack<IHandleMessages> _toolStack = new Stack<IHandleMessages>();

        //----------
        // Message Listener Collection
        private static Dictionary<String, HashSet<IMessageListener>> _messageListeners =
            new Dictionary<string, HashSet<IMessageListener>>();

        //----------
        // Background idle timer for updating the mouse tooltip.
        // (This is done in a background thread to ensure the tooltip function is non-blocking)
        private static System.Threading.Timer _backgroundTimer;


        static Dispatcher()
        {
            _journal = new String[JOURNAL_LIMIT];
            for (int i = 0; i < JOURNAL_LIMIT; i++) { _journal[i] = ""; }
            _journalPos = 0; 

            _backgroundTimer = new System.Threading.Timer(BackgroundProc);
        }

        #region "Method to record the action journal"
        /// <summary>
        /// There's a lot of dispatching going on. Journalling helps trace the last N items to 
        /// aid in debugging. 
        /// </summary>
        /// <param name="message"></param>
        public static void RecordToJournal(String message)
        {
            if (message.StartsWith("Can_")) { return; }

            // Consecutive duplicate messages are collapsed into one journal entry.
            if (message == _journal[_journalPos]) { return; }

            // The journal is a circular buffer: _journalPos always points at the newest entry, and
            // it wraps after JOURNAL_LIMIT (25).
            _journalPos++;
            if (_journalPos == JOURNAL_LIMIT) { _journalPos = 0; }

            _journal[_journalPos] = message;
        }

        /// <summary>
        /// This function will return a string containing the comma delimited list of most recent
        /// dispatched action messages. The result doesn't account for any event handlers that 
        /// process the message and choose to handle and redispatch it, but by the time the
        /// logging function is invoked, the event processing that it's trying to log has already
        /// been completed. 
        /// </summary>
        /// <returns></returns>
        public static String GetJournalLog()
        {
            String result = "";
            // Starts one past the newest entry, which is the oldest slot, and walks forward to the
            // newest, skipping slots that are still empty.
            int pos = _journalPos+1; 
            while (true)
            {
                if (pos >= JOURNAL_LIMIT) { pos = 0; }
                if (_journal[pos].Length > 0)
                {
                    if (result.Length > 0) { result += ",\n"; }
                    result += _journal[pos];
                }
                if (pos == _journalPos) { break; }
                pos++;

            }
            return result;
        }

        #endregion

        #region Listener Management

        public static void AddListener(String message, IMessageListener listener)
        {
            if (!_messageListeners.ContainsKey(message))
            {
                HashSet<IMessageListener> listeners = new HashSet<IMessageListener>();
                listeners.Add(listener);
                _messageListeners.Add(message, listeners);
            }
            else
            {
                _messageListeners[message].Add(listener);
            }
        }


        public static void RemoveListener(String message, IMessageListener listener)
        {
            if (_messageListeners.ContainsKey(message))
            {
                _messageListeners[message].Remove(listener);
            }
        }
        #endregion

        #region ToolStack Management

        /// <summary>
        /// Tool Stack Management
        /// </summary>
        /// <param name="tool"></param>
        /// <returns></returns>
        public static IHandleMessages PushTool(IHandleMessages tool)
        {
            IHandleMessages replacedTool = null; 

            // Returns the previous top tool, or null when the stack was empty.
            if (_toolStack.Count > 0) { replacedTool = _toolStack.Peek(); }

            _toolStack.Push(tool);
            RecordToJournal("PushTool: " + tool.ToString());
            CadFramework.Mapper.UpdateUI();
            return replacedTool;
        }

        public static int ToolCount { get { return _toolStack.Count; } }

        public static IHandleMessages PopTool()
        {
            if (_toolStack.Count == 0) { throw new Exception("No tool to pop."); }

            IHandleMessages tool = _toolStack.Pop();
            RecordToJournal("PopTool");
            CadFramework.Mapper.UpdateUI();
            return tool;
        }
        
        public static void PopAllTools()
        {
            // Unlike PopTool, this neither journals nor updates the UI.
            while (_toolStack.Count > 0) { _toolStack.Pop(); }
        }

        #endregion
        #region DispatchMessage
        /// <summary>
        /// This function performs the dispatch processing of message objects. 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool DispatchMessage(CadMsg msg)
        {
            // With no WPF application, messages count as handled and go nowhere.
            if (Application.Current == null) { return true; }

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Dispatch call into the UI thread
                Application.Current.Dispatcher.BeginInvoke(new Action(() => DispatchMessage(msg)));
                // The cross-thread call is queued on the UI thread and reports true at once,
                // before it has actually been handled.
                return true;
            }

            if (msg.Message == "MouseMove")
            {
                CadFramework.ToolTip.DismissToolTip();
                // Each mouse move restarts a one-shot 1000 ms timer, so ShowToolTip fires only
                // after the mouse has been still for a second.
                _backgroundTimer.Change(1000, -1);
            }

            RecordToJournal(msg.Message);

            if (_messageListeners.ContainsKey(msg.Message))
            {
                HashSet<IMessageListener> listeners = _messageListeners[msg.Message];

                // Listeners always receive the message, whether or not a handler later claims it;
                // adding or removing a listener for this message inside the callback throws.
                foreach (IMessageListener listener in listeners)
                {
                    listener.ReceiveMessage(msg);
                }
            }

            // Dispatch Tools
            bool handled = false;

            // Only the top tool sees the message. If it is unhandled, it passes to the current
            // view, then the controller, then the app.
            if (_toolStack.Count > 0)
            {
                IHandleMessages tool = _toolStack.Peek();
                handled = tool.HandleMessage(msg);
            }

            if (!handled)
            {
                // Dispatch controller calls
                if (CadFramework.CurrentController != null)
                {
                    // Dispatch controller view calls
                    if (CadFramework.CurrentController.CurrentView != null)
                    {
                        handled = CadFramework.CurrentController.CurrentView.HandleMessage(msg);
                    }

                    if (!handled)
                    {
                        handled = CadFramework.CurrentController.HandleMessage(msg);
                    }
                }

                if (!handled && CadFramework.App != null)
                {
                    handled = CadFramework.App.HandleMessage(msg);
                }
            }

            return handled;
        }
        #endregion

        #region "Mouse Timer" sorta kinda Idle support
        //--------------
        // The background proc handles requests that are generated by mouse moves for cursor 
        // movement aids. As long as mouse movement continues, the info is never updated. It 
        // resets its timer every time a mouse move is fired from the UI. 
        private static void BackgroundProc(Object state)
        {
            CadFramework.Mapper.SendMessage("ShowToolTip", null);
        }

        private static void IdleTimerProc(Object state, EventArgs args)
        {
        }
        #endregion
    }
}
