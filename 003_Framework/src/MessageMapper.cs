/*
 * Turns events from named WPF controls into CadMsg sends. It walks a visual tree, attaches
 * handlers to named buttons, menu items, combo boxes and text boxes, and keeps one CadCommand per
 * control name, shared by every control with that name. UpdateUI asks each command's CanMsgName
 * and enables or disables its controls from the answer. MapAllCommands must run before controls
 * are linked; it removes earlier handlers and every command that came from a control before
 * walking again. Commands registered through AddCommand survive each remap and also serve keyboard
 * accelerators through TranslateKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Framework {
    public class MessageMapper {
        #region Fields

        /// <summary>
        /// Keyed by control Name, or by message name for AddCommand. The event handlers look up the
        /// sender's current Name here with the indexer, which throws KeyNotFoundException when the
        /// name is absent.
        /// </summary>
        private readonly Dictionary<string, CadCommand> _commandMap =
            new Dictionary<string, CadCommand>();

        /// <summary>
        /// Only the keys matter; every value stored is true. The keys are the controls that already
        /// carry handlers, so remapping never attaches a second copy, and UnhookHandlers knows what
        /// to detach.
        /// </summary>
        private readonly Dictionary<Control, bool> _handlerMap =
            new Dictionary<Control, bool>();

        /// <summary>
        /// Reverse index from each command to the controls mapped to it. UpdateUI and SetChecked
        /// read it, and MapAllCommands empties it and rebuilds it from the tree.
        /// </summary>
        private readonly Dictionary<CadCommand, List<DependencyObject>> _commandToControlsMap =
            new Dictionary<CadCommand, List<DependencyObject>>();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns -1 for anything that is not a ComboBox. That matches SelectedIndex for a combo
        /// with nothing selected, so the two cases look the same to callers.
        /// </summary>
        public static int GetComboSelectedIndex(Control ctl) {
            if (ctl is ComboBox) {
                ComboBox combo = (ComboBox)ctl;
                return combo.SelectedIndex;
            }
            return -1;
        }

        /// <summary>
        /// Anything that is not a TextBox gives an empty string.
        /// </summary>
        public static string GetEditText(Control ctl) {
            if (ctl is TextBox) {
                TextBox edit = (TextBox)ctl;
                return edit.Text;
            }
            return "";
        }

        /// <summary>
        /// For each mapped command, sends its CanMsgName and takes the returned bool as whether the
        /// command is available. It then sets IsEnabled on the command's controls through
        /// Dispatcher.BeginInvoke, so the change is queued on each control's own thread rather than
        /// applied inline.
        /// </summary>
        public void UpdateUI() {
            foreach (CadCommand cmd in _commandToControlsMap.Keys) {
                CadMsg msg = new CadMsg();
                bool result = msg.Send(cmd.CanMsgName);
                List<DependencyObject> ctrls;
                if (_commandToControlsMap.TryGetValue(cmd, out ctrls)) {
                    foreach (DependencyObject obj in ctrls) {
                        // Scroll bars, scroll viewers, tree views and tree items keep their
                        // enabled state whatever the command answers.
                        if (obj is ScrollBar) {
                            continue;
                        }
                        if (obj is ScrollViewer) {
                            continue;
                        }
                        if (obj is TreeView) {
                            continue;
                        }
                        if (obj is TreeViewItem) {
                            continue;
                        }
                        if (obj is Control) {
                            var ctrl = obj as Control;
                            if (ctrl.Name == "ExpanderButton") {
                                continue;
                            }
                            if (ctrl.Name == "ScrollBar") {
                                continue;
                            }
                            // Name is never empty here, because each Hook method returns null for
                            // an unnamed control and so keeps it out of the map.
                            if (ctrl.Name[0] == '_') {
                                continue;
                            }
                            // result and ctrl are declared inside the loops, so each queued
                            // delegate keeps the values from its own pass.
                            ctrl.Dispatcher.BeginInvoke(
                                (Action)delegate () {
                                    ctrl.IsEnabled = result;
                                }
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the whole main window; Application.Current.MainWindow must already be set.
        /// </summary>
        public void MapAllCommands() {
            MapAllCommands(Application.Current.MainWindow);
        }

        private void UnhookHandlers() {
            foreach (Control ctrl in _handlerMap.Keys) {
                if (ctrl is ButtonBase) {
                    ButtonBase btn = ctrl as ButtonBase;
                    // Removal works with a freshly made delegate because delegates to the same
                    // method on the same instance compare equal.
                    btn.Click -= new RoutedEventHandler(button_Click);
                } else if (ctrl is ComboBox) {
                    ComboBox cb = ctrl as ComboBox;
                    cb.SelectionChanged -= new SelectionChangedEventHandler(combo_SelectionChanged);
                } else if (ctrl is TextBox) {
                    TextBox tb = ctrl as TextBox;
                    tb.KeyDown -= new KeyEventHandler(edit_KeyDown);
                    tb.GotFocus -= new RoutedEventHandler(edit_GotFocus);
                    tb.LostFocus -= new RoutedEventHandler(edit_LostFocus);
                    tb.TextChanged -= new TextChangedEventHandler(edit_TextChanged);
                } else if (ctrl is MenuItem) {
                    MenuItem cm = ctrl as MenuItem;
                    cm.Click -= new RoutedEventHandler(menuItem_Click);
                }
            }
            // Emptied after detaching, so the next walk attaches handlers again.
            _handlerMap.Clear();
        }

        /// <summary>
        /// Full remap in a fixed order: detach the old handlers, drop the control lists, remove
        /// every command that is not ManuallyAdded, then walk the tree from root.
        /// </summary>
        public void MapAllCommands(DependencyObject root) {
            UnhookHandlers();
            _commandToControlsMap.Clear();
            // Names are collected first because removing entries from a Dictionary while
            // enumerating its Keys throws.
            var allCmds = new List<string>();
            foreach (var name in _commandMap.Keys) {
                CadCommand cm = _commandMap[name];
                if (!cm.ManuallyAdded) {
                    allCmds.Add(name);
                }
            }
            foreach (var cn in allCmds) {
                _commandMap.Remove(cn);
            }
            MapMyCommandTree(root);
        }

        /// <summary>
        /// Recursive. An element named ExpanderButton or ScrollBar, or with a name starting with
        /// '_', is skipped together with its whole subtree. The Length check lets unnamed elements
        /// through rather than indexing an empty name.
        /// </summary>
        public void MapMyCommandTree(DependencyObject obj) {
            CadCommand cmd = null;
            bool hookedMyChildren = false;
            if (obj is FrameworkElement) {
                FrameworkElement fobj = (FrameworkElement)obj;
                if (fobj.Name == "ExpanderButton") {
                    return;
                }
                if (fobj.Name == "ScrollBar") {
                    return;
                }
                if (fobj.Name.Length > 0 && fobj.Name[0] == '_') {
                    return;
                }
            }
            // Only the first matching branch hooks. ButtonBase covers Button, CheckBox and
            // RadioButton, while MenuItem is not a ButtonBase and reaches its own branch.
            if (obj is ButtonBase) {
                cmd = HookButton(obj as ButtonBase);
            } else if (obj is ComboBox) {
                cmd = HookCombo(obj as ComboBox);
                // A combo's own children, such as its items and drop-down, are never walked.
                hookedMyChildren = true;
            } else if (obj is TextBox) {
                cmd = HookTextBox(obj as TextBox);
            } else if (obj is MenuItem) {
                cmd = HookMenuItem(obj as MenuItem);
            }
            // Several controls with the same name share one command, and each control is listed
            // once even when the tree is walked again.
            if (cmd != null) {
                if (!_commandToControlsMap.ContainsKey(cmd)) {
                    var ctrl = new List<DependencyObject>();
                    _commandToControlsMap[cmd] = ctrl;
                }
                var coplist = _commandToControlsMap[cmd];
                if (!coplist.Contains(obj)) {
                    coplist.Add(obj);
                }
            }
            // Visual children are walked first. Then come a ContentControl's content, a Popup's
            // child or a MenuItem's items, which may not appear among the visual children. An
            // element reached both ways is harmless, because the _handlerMap and Contains checks
            // stop duplicates.
            if (!hookedMyChildren) { 
                int childCount = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < childCount; i++) {
                    MapMyCommandTree(VisualTreeHelper.GetChild(obj, i));
                }
                var cc = obj as ContentControl;
                if (cc != null) {
                    var ctent = cc.Content as DependencyObject;
                    if (ctent != null) {
                        MapMyCommandTree(ctent);
                        return;
                    }
                } else if (obj is Popup) {
                    var popup = obj as Popup;
                    if (popup.Child != null) {
                        MapMyCommandTree(popup.Child);
                        return;
                    }
                } else if (obj is MenuItem) {
                    var mi = obj as MenuItem;
                    if (mi.Items != null) {
                        foreach (var mic in mi.Items) {
                            // Items can be plain data objects; only DependencyObjects are walked.
                            if (mic is DependencyObject) {
                                MapMyCommandTree(mic as DependencyObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a tooltip set as a plain string is used; a ToolTip object or other content gives an
        /// empty string.
        /// </summary>
        public static string GetToolTipText(DependencyObject ctl) {
            var tip = ToolTipService.GetToolTip(ctl);
            string tipText = "";
            if (tip is string) {
                tipText = (string)tip;
            }
            return tipText;
        }

        /// <summary>
        /// Sets IsChecked on each CheckBox and RadioButton mapped to the command. Other control
        /// kinds and unknown names are ignored.
        /// </summary>
        public void SetChecked(string cmdString, bool isChecked) {
            CadCommand cmd;
            _commandMap.TryGetValue(cmdString, out cmd);
            if (cmd != null) {
                List<DependencyObject> ctrlList;
                _commandToControlsMap.TryGetValue(cmd, out ctrlList);
                if (ctrlList != null) {
                    foreach (var ctrl in ctrlList) {
                        if (ctrl is CheckBox) {
                            var cb = ctrl as CheckBox;
                            cb.IsChecked = isChecked;
                        } else if (ctrl is RadioButton) {
                            var rb = ctrl as RadioButton;
                            rb.IsChecked = isChecked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first control seen with a name creates its command, with the tooltip text as
        /// friendly name and accel as its accelerator. Later controls with the same name reuse that
        /// command, and their accel argument is not used. HookMenuItem, HookCombo and HookTextBox
        /// follow the same pattern.
        /// </summary>
        public CadCommand HookButton(ButtonBase button, Accel accel = null) {
            string name = button.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }
            CadCommand cmd;
            if (!_commandMap.ContainsKey(name)) {
                string tip = GetToolTipText(button);
                cmd = new CadCommand(name, tip, accel);
                _commandMap[name] = cmd;
            }
            cmd = _commandMap[name];
            // Attaches the handler at most once per control, even across repeated walks.
            if (!_handlerMap.ContainsKey(button)) {
                button.Click += new RoutedEventHandler(button_Click);
                _handlerMap[button] = true;
            }
            return cmd;
        }

        private void button_Click(object sender, RoutedEventArgs e) {
            ButtonBase btn = sender as ButtonBase;
            if (btn != null) {
                // Looks up the sender's current Name, so renaming a hooked control makes this
                // indexer throw.
                CadCommand cmd = _commandMap[btn.Name];
                if (cmd != null) {
                    ButtonClicked(btn, cmd);
                }
            }
        }

        public CadCommand HookMenuItem(MenuItem item, Accel accel = null) {
            string name = item.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }
            CadCommand cmd;
            if (!_commandMap.ContainsKey(name)) {
                string tip = GetToolTipText(item);
                cmd = new CadCommand(name, tip, accel);
                _commandMap[name] = cmd;
            }
            cmd = _commandMap[name];
            if (!_handlerMap.ContainsKey(item)) {
                item.Click += new RoutedEventHandler(menuItem_Click);
                _handlerMap[item] = true;
            }
            return cmd;
        }

        private void menuItem_Click(object sender, RoutedEventArgs e) {
            MenuItem item = sender as MenuItem;
            if (item != null) {
                CadCommand cmd = _commandMap[item.Name];
                if (cmd != null) {
                    MenuItemClicked(item, cmd);
                }
            }
        }

        /// <summary>
        /// Sends the click, then refreshes enabled states, since the command may have changed what
        /// is available.
        /// </summary>
        internal void MenuItemClicked(MenuItem item, CadCommand cmd) {
            CadMsg msg = new CadMsg();
            msg.Send(cmd.MsgName, MsgFlags.BtnClick, item);
            UpdateUI();
        }

        /// <summary>
        /// For a CheckBox or RadioButton, IsChecked at send time adds Checked or Unchecked. A null
        /// (indeterminate) value counts as Unchecked, so a checked CheckBox sends BtnClick|Checked
        /// and a cleared one sends BtnClick|Unchecked.
        /// </summary>
        internal void ButtonClicked(ButtonBase button, CadCommand cmd) {
            MsgFlags flags = MsgFlags.BtnClick;
            if (button is CheckBox) {
                CheckBox cb = (CheckBox)button;
                if (cb.IsChecked == true) {
                    flags |= MsgFlags.Checked;
                } else {
                    flags |= MsgFlags.Unchecked;
                }
            } else if (button is RadioButton) {
                RadioButton cb = (RadioButton)button;
                if (cb.IsChecked == true) {
                    flags |= MsgFlags.Checked;
                } else {
                    flags |= MsgFlags.Unchecked;
                }
            }
            CadMsg msg = new CadMsg();
            msg.Send(cmd.MsgName, flags, button);
            UpdateUI();
        }

        public CadCommand HookCombo(ComboBox combo, Accel accel = null) {
            string name = combo.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }
            CadCommand cmd;
            if (!_commandMap.ContainsKey(name)) {
                string tip = GetToolTipText(combo);
                cmd = new CadCommand(name, tip, accel);
                _commandMap[name] = cmd;
            }
            cmd = _commandMap[name];
            if (!_handlerMap.ContainsKey(combo)) {
                combo.SelectionChanged += new SelectionChangedEventHandler(combo_SelectionChanged);
                _handlerMap[combo] = true;
            }
            return cmd; 
        }

        private void combo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBox combo = sender as ComboBox;
            if (combo != null) {
                CadCommand cmd = _commandMap[combo.Name];
                if (cmd != null) {
                    ComboChanged(combo, cmd);
                }
            }
        }

        /// <summary>
        /// Unlike clicks, a selection change does not call UpdateUI afterwards.
        /// </summary>
        internal void ComboChanged(ComboBox combo, CadCommand cmd) {
            CadMsg msg = new CadMsg();
            msg.Send(cmd.MsgName, MsgFlags.ComboChanged, combo);
        }

        /// <summary>
        /// Hooks four events per text box: Return key, focus gained, focus lost and text change.
        /// </summary>
        public CadCommand HookTextBox(TextBox edit, Accel accel = null) {
            string name = edit.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }
            CadCommand cmd;
            if (!_commandMap.ContainsKey(name)) {
                string tip = GetToolTipText(edit);
                cmd = new CadCommand(name, tip, accel);
                _commandMap[name] = cmd;
            }
            cmd = _commandMap[name];
            if (!_handlerMap.ContainsKey(edit)) {
                edit.KeyDown += new KeyEventHandler(edit_KeyDown);
                edit.GotFocus += new RoutedEventHandler(edit_GotFocus);
                edit.LostFocus += new RoutedEventHandler(edit_LostFocus);
                edit.TextChanged += new TextChangedEventHandler(edit_TextChanged);
                _handlerMap[edit] = true;
            }
            return cmd;
        }

        /// <summary>
        /// Raised for every edit, so each keystroke sends an EditChanged message.
        /// </summary>
        private void edit_TextChanged(object sender, TextChangedEventArgs e) {
            TextBox edit = sender as TextBox;
            if (edit != null) {
                CadCommand cmd = _commandMap[edit.Name];
                if (cmd != null) {
                    CadMsg msg = new CadMsg();
                    msg.Send(cmd.MsgName, MsgFlags.EditChanged, edit);
                }
            }
        }

        private void edit_LostFocus(object sender, RoutedEventArgs e) {
            TextBox edit = sender as TextBox;
            if (edit != null) {
                CadCommand cmd = _commandMap[edit.Name];
                if (cmd != null) {
                    // Selects all text before sending EditLostFocus.
                    edit.SelectAll();
                    CadMsg msg = new CadMsg();
                    msg.Send(cmd.MsgName, MsgFlags.EditLostFocus, edit);
                }
            }
        }

        private void edit_GotFocus(object sender, RoutedEventArgs e) {
            TextBox edit = sender as TextBox;
            if (edit != null) {
                CadCommand cmd = _commandMap[edit.Name];
                if (cmd != null) {
                    edit.SelectAll();
                    CadMsg msg = new CadMsg();
                    msg.Send(cmd.MsgName, MsgFlags.EditGotFocus, edit);
                }
            }
        }

        /// <summary>
        /// Return commits the edit: it sends EditLostFocus under the box's Name itself, marks the
        /// key handled, then sends StealThisFocus. Keys already handled elsewhere are ignored, and
        /// no command lookup happens here.
        /// </summary>
        private void edit_KeyDown(object sender, KeyEventArgs e) {
            if(!e.Handled) {
                if (e.Key == Key.Return) {
                    var edit = sender as TextBox;
                    if (edit != null) {
                        var msg = new CadMsg();
                        msg.Send(edit.Name, MsgFlags.EditLostFocus, edit);
                        e.Handled = true;
                        msg.Send("StealThisFocus", MsgFlags.None, edit);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a command with no control behind it, or marks an existing one ManuallyAdded so
        /// MapAllCommands keeps it. For an existing command, accel is added to it and friendlyName
        /// is not used. A null or empty name throws ArgumentException.
        /// </summary>
        public void AddCommand(string msgName, string friendlyName = null, Accel accel = null) {
            if (string.IsNullOrEmpty(msgName)) {
                throw new ArgumentException("Message name can't be empty.");
            }
            CadCommand cmd;
            if (!_commandMap.ContainsKey(msgName)) {
                cmd = new CadCommand(msgName, friendlyName, accel, true);
                _commandMap[msgName] = cmd;
            } else {
                cmd = _commandMap[msgName];
                cmd.ManuallyAdded = true;
                cmd.AddAccel(accel);
            }
        }

        public bool SendCommand(CadCommand cmd) {
            var msg = new CadMsg();
            return msg.Send(cmd.MsgName, MsgFlags.FromMenu);
        }

        /// <summary>
        /// Sends with no flags and no control. The other overload builds a CadMsg with every field
        /// and hands it to Dispatcher.DispatchMessage directly rather than calling Send.
        /// </summary>
        public bool SendMessage(string msgName, object extra = null) {
            CadMsg msg = new CadMsg();
            return msg.Send(msgName, MsgFlags.None, null, "", extra);
        }

        public bool SendMessage(string msgName, MsgFlags flags, Control ctrl, string ctrlValue = "", object extra = null) {
            CadMsg msg = new CadMsg(msgName, flags, ctrl, ctrlValue, extra);
            return Dispatcher.DispatchMessage(msg);
        }

        /// <summary>
        /// The first command that has the accelerator gets it, in dictionary order; returns false
        /// if none has it or its message went unhandled, so the caller can still pass the key on.
        /// </summary>
        public bool TranslateKey(Key key, ModifierKeys modifiers = ModifierKeys.None) {
            Accel accel = new Accel(key, modifiers);
            foreach (CadCommand cmd in _commandMap.Values) {
                if (cmd.Accels != null && cmd.Accels.Contains(accel)) {
                    CadMsg msg = new CadMsg();
                    return msg.Send(cmd.MsgName, MsgFlags.FromAccel);
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as the Key overload, with the accelerator built from a raw key code;
        /// matching goes through List.Contains and so depends on how Accel compares.
        /// </summary>
        public bool TranslateKey(int keyCode, ModifierKeys modifiers = ModifierKeys.None) {
            Accel accel = new Accel(keyCode, modifiers);
            foreach (CadCommand cmd in _commandMap.Values) {
                if (cmd.Accels != null && cmd.Accels.Contains(accel)) {
                    CadMsg msg = new CadMsg();
                    return msg.Send(cmd.MsgName, MsgFlags.FromAccel);
                }
            }
            return false;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown name rather than returning null.
        /// </summary>
        public CadCommand Command(string cmdName) {
            return _commandMap[cmdName];
        }
        #endregion Methods
    }
}
