/*
 * Drives the top-level application of a schematic, PCB and bill-of-materials editor: it turns
 * framework messages into file, login, print, manufacturing and view actions and keeps the main
 * window in step. HandleMessage is the central dispatcher. Loading a file builds a DbDesign, the
 * DesignReady message makes SetActiveDesign create one controller per view, and saves go through
 * SaveLocalFile, which first backs up the old copy. The controllers' HasUndoChanged flags are the
 * shared dirty state: OnIdle reads them for the title asterisk, AskSaveDesign reads them before
 * anything replaces the design, and a save clears them. Recent files and a restart file are kept
 * under a per-user registry key named after the brand, and downloaded rules decks are cached in
 * the common application-data folder for offline use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Microsoft.Win32;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Models;
using MelriRex.Models.PartManagerModels;
using MelriRex.REST;
using MelriRex.Widgets;
using SLLocalSpooler;

namespace MelriRex
{
  /// <summary>
  /// Also registered as a message listener, so it hears connectivity changes that arrive through
  /// Framework.Dispatcher rather than through HandleMessage.
  /// </summary>
  public class PcbAppClass : CadApp, IMessageListener
  {
    /// <summary>
    /// Hooks the WPF idle event so the modified state and the title are recomputed whenever the
    /// dispatcher queue empties, then subscribes to the connection up and down messages.
    /// </summary>
    public PcbAppClass()
    {
      System.Windows.Interop.ComponentDispatcher.ThreadIdle += OnIdle;
      Framework.Dispatcher.AddListener("InternetConnectionUp", this);
      Framework.Dispatcher.AddListener("InternetConnectionDown", this);
      // The shared price models listen for "PartTypeLoaded" from the start, before any design loads.
      _ = PartManagerModel.PriceModels;
    }

    /// <summary>
    /// One manufacturing model shared by every instance. The static LoadRulesDecks reaches it
    /// through BoardModel to get a manufacturer model per rules deck.
    /// </summary>
    private static readonly BoardManufacturingModel _boardModel = new BoardManufacturingModel();

    internal static BoardManufacturingModel BoardModel
    {
      get { return _boardModel; }
    }

    /// <summary>
    /// Upper bound on the registry values File1 to File10 that are read back as recent files.
    /// </summary>
    private const int MaxRecentFiles = 10;
    /// <summary>
    /// Path of the design shown in the title. UpdateTitle overwrites it from the design's filename
    /// property on each refresh.
    /// </summary>
    private string _filename;
    /// <summary>
    /// Dirty flag recomputed on each idle pass. While it is true, UpdateTitle appends an asterisk
    /// to the design name.
    /// </summary>
    private bool _lastModifiedStatus;
    /// <summary>
    /// Viewer started for the last printed PDF, kept so the next print can close it first.
    /// </summary>
    private Process _pdfReaderProcess;
    /// <summary>
    /// Filled by GetPublishedProjectsCallback and handed to the publish dialog.
    /// </summary>
    private readonly List<PublishedProject> _publishedProjects = new List<PublishedProject>();
    /// <summary>
    /// Cursor that was in use when BeginBusyCursor arrived, restored by EndBusyCursor.
    /// </summary>
    private Cursor _savedCursor;
    /// <summary>
    /// Value stored and returned through the TaxonomyPopupDisabled message.
    /// </summary>
    private bool _taxonomyPopupDisabled;
    /// <summary>
    /// Assigned, together with the framework's copies, only in SetActiveDesign, so it is null until
    /// the first design becomes ready.
    /// </summary>
    public PcbController AppPcbController { get; private set; }
    public SchController AppSchController { get; private set; }
    public BOMController AppBomController { get; private set; }
    public System.Windows.Window MainPage { get; set; }

    /// <summary>
    /// Counts PCB and schematic undo frames only; the BOM controller is left out. It is reported as
    /// the Edits figure in analytics. Both controllers are dereferenced, so SetActiveDesign must
    /// have run first.
    /// </summary>
    public int UndoCount
    {
      get
      {
        return AppPcbController.UndoFrameCount + AppSchController.UndoFrameCount;
      }
    }

    /// <summary>
    /// Reacts to connectivity messages from the dispatcher. Going online retries whichever of the
    /// rules-deck download and the login has not yet succeeded, so a start-up without a network
    /// catches up later.
    /// </summary>
    public void ReceiveMessage(CadMsg msg)
    {
      switch (msg.Message)
      {
        case "InternetConnectionUp":
          if (!CadFramework.RulesDecksDownloaded)
          {
            LoadRulesDecks();
          }
          if (!CadFramework.LoggedIn)
          {
            login();
          }
          break;
        case "InternetConnectionDown":
          // The offline fallback runs only when nothing was downloaded and no deck is loaded at
          // all. It also needs an open DbDesign and the main window, because LoadRulesDecks fills
          // panes of that window.
          if (!CadFramework.RulesDecksDownloaded && CadFramework.RulesDeckCount() == 0)
          {
            if (null == CadFramework.CurrentDesign) return;
            DbDesign localDesign = CadFramework.CurrentDesign.Design as DbDesign;
            if (null == localDesign) return;
            MainWindow localMainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (null == localMainWindow) return;
            // When offline with no rules decks loaded, the cached copy saved by
            // ProcessGetRulesDecksResponse is used. Before the first download there is none.
            string cachedRulesDecks = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\RulesDecks.xml";
            if (!File.Exists(cachedRulesDecks)) return;
            XElement root = XElement.Load(cachedRulesDecks);
            // The cached copy is applied without setting RulesDecksDownloaded, so the next time
            // the connection comes up the decks are still downloaded.
            LoadRulesDecks(root);
          }
          break;
      }
    }

    /// <summary>
    /// Runs on every WPF idle pass and does nothing until all three controllers exist. It marks the
    /// design modified when any controller reports undo changes, then refreshes the title. The
    /// asterisk therefore appears right after an edit and disappears once SaveLocalFile clears the
    /// flags.
    /// </summary>
    private void OnIdle(object sender, EventArgs e)
    {
      if (AppSchController == null || AppPcbController == null || AppBomController == null)
      {
        return;
      }

      if (AppSchController.HasUndoChanged ||
          AppPcbController.HasUndoChanged ||
          AppBomController.HasUndoChanged)
      {
        _lastModifiedStatus = true;
      }
      else
      {
        _lastModifiedStatus = false;
      }

      UpdateTitle();
    }

    /// <summary>
    /// Registers command names with their key bindings and display text. One command may get
    /// several bindings: the arrow commands fire with or without Shift, and PgUp and PgDn double as
    /// zoom in and out on the main and keypad plus and minus keys. NextDRCError answers D with or
    /// without Shift. Return alone maps to Enter, while Ctrl+Return maps to Properties.
    /// </summary>
    public void DefineAppCommands()
    {
      CadFramework.Mapper.AddCommand("Cancel", CadFramework.Rm.GetString("PcbApp_Cancel"), new Accel(Key.Escape, ModifierKeys.None, "Esc"));
      CadFramework.Mapper.AddCommand("Left", CadFramework.Rm.GetString("PcbApp_Left"), new Accel(Key.Left, ModifierKeys.None, "Left"));
      CadFramework.Mapper.AddCommand("Right", CadFramework.Rm.GetString("PcbApp_Right"), new Accel(Key.Right, ModifierKeys.None, "Right"));
      CadFramework.Mapper.AddCommand("Up", CadFramework.Rm.GetString("PcbApp_Up"), new Accel(Key.Up, ModifierKeys.None, "Up"));
      CadFramework.Mapper.AddCommand("Down", CadFramework.Rm.GetString("PcbApp_Down"), new Accel(Key.Down, ModifierKeys.None, "Down"));
      CadFramework.Mapper.AddCommand("Left", CadFramework.Rm.GetString("PcbApp_Left"), new Accel(Key.Left, ModifierKeys.Shift, "Left"));
      CadFramework.Mapper.AddCommand("Right", CadFramework.Rm.GetString("PcbApp_Right"), new Accel(Key.Right, ModifierKeys.Shift, "Right"));
      CadFramework.Mapper.AddCommand("Up", CadFramework.Rm.GetString("PcbApp_Up"), new Accel(Key.Up, ModifierKeys.Shift, "Up"));
      CadFramework.Mapper.AddCommand("Down", CadFramework.Rm.GetString("PcbApp_Down"), new Accel(Key.Down, ModifierKeys.Shift, "Down"));
      CadFramework.Mapper.AddCommand("PgUp", "PgUp", new Accel(Key.Prior, ModifierKeys.None, "PgUp"));
      CadFramework.Mapper.AddCommand("PgUp", CadFramework.Rm.GetString("PcbApp_ZoomIn"), new Accel(Key.OemPlus, ModifierKeys.None, "+"));
      CadFramework.Mapper.AddCommand("PgUp", CadFramework.Rm.GetString("PcbApp_ZoomIn"), new Accel(Key.Add, ModifierKeys.None, "+"));
      CadFramework.Mapper.AddCommand("PgDn", "PgDn", new Accel(Key.Next, ModifierKeys.None, "PgDn"));
      CadFramework.Mapper.AddCommand("PgDn", CadFramework.Rm.GetString("PcbApp_ZoomOut"), new Accel(Key.OemMinus, ModifierKeys.None, "-"));
      CadFramework.Mapper.AddCommand("PgDn", CadFramework.Rm.GetString("PcbApp_ZoomOut"), new Accel(Key.Subtract, ModifierKeys.None, "-"));
      CadFramework.Mapper.AddCommand("ChangeSidebarState", CadFramework.Rm.GetString("PcbApp_ChangeSidebarState"), new Accel(Key.T, ModifierKeys.Control, "Ctrl+T"));
      CadFramework.Mapper.AddCommand("Home", CadFramework.Rm.GetString("PcbApp_Home"), new Accel(Key.Home, ModifierKeys.None, "Home"));
      CadFramework.Mapper.AddCommand("End", CadFramework.Rm.GetString("PcbApp_End"), new Accel(Key.End, ModifierKeys.None, "End"));
      CadFramework.Mapper.AddCommand("Enter", CadFramework.Rm.GetString("PcbApp_Enter"), new Accel(Key.Return, ModifierKeys.None, "Enter"));
      CadFramework.Mapper.AddCommand("EditCut", CadFramework.Rm.GetString("PcbApp_Cut"), new Accel(Key.X, ModifierKeys.Control, "Ctrl+X"));
      CadFramework.Mapper.AddCommand("EditCopy", CadFramework.Rm.GetString("PcbApp_Copy"), new Accel(Key.C, ModifierKeys.Control, "Ctrl+C"));
      CadFramework.Mapper.AddCommand("EditPaste", CadFramework.Rm.GetString("PcbApp_Paste"), new Accel(Key.V, ModifierKeys.Control, "Ctrl+V"));
      CadFramework.Mapper.AddCommand("Delete", CadFramework.Rm.GetString("PcbApp_Delete"), new Accel(Key.Delete, ModifierKeys.None, "Del"));
      CadFramework.Mapper.AddCommand("EditUndo", CadFramework.Rm.GetString("PcbApp_Undo"), new Accel(Key.Z, ModifierKeys.Control, "Ctrl+Z"));
      CadFramework.Mapper.AddCommand("EditRedo", CadFramework.Rm.GetString("PcbApp_Redo"), new Accel(Key.Y, ModifierKeys.Control, "Ctrl+Y"));
      CadFramework.Mapper.AddCommand("EditFind", CadFramework.Rm.GetString("PcbApp_Find"), new Accel(Key.F, ModifierKeys.Control, "Ctrl+F"));
      CadFramework.Mapper.AddCommand("FindNext", CadFramework.Rm.GetString("PcbApp_FindNext"), new Accel(Key.F3, ModifierKeys.None, "F3"));
      CadFramework.Mapper.AddCommand("ViewRefresh", "Refresh display", new Accel(Key.F5, ModifierKeys.None, "F5"));
      CadFramework.Mapper.AddCommand("Backspace", CadFramework.Rm.GetString("PcbApp_Backspace"), new Accel(Key.Back, ModifierKeys.None, "BkSp"));
      CadFramework.Mapper.AddCommand("NextDRCError", CadFramework.Rm.GetString("PcbApp_NextDRC"), new Accel(Key.D, ModifierKeys.Shift, "D"));
      CadFramework.Mapper.AddCommand("NextDRCError", CadFramework.Rm.GetString("PcbApp_NextDRC"), new Accel(Key.D, ModifierKeys.None, "D"));
      CadFramework.Mapper.AddCommand("NextGridPreset", CadFramework.Rm.GetString("PcbApp_NextGridPreset"), new Accel(Key.G, ModifierKeys.Alt, "Alt+G"));
      CadFramework.Mapper.AddCommand("SelectAll", CadFramework.Rm.GetString("PcbApp_SelectAll"), new Accel(Key.A, ModifierKeys.Control, "Ctrl+A"));
      CadFramework.Mapper.AddCommand("FileNewDesign", "New Project", new Accel(Key.N, ModifierKeys.Control, "Ctrl+N"));
      CadFramework.Mapper.AddCommand("FileOpenLocalDesign", "Open Project...", new Accel(Key.O, ModifierKeys.Control, "Ctrl+O"));
      CadFramework.Mapper.AddCommand("FileSaveLocalDesign", "Save Project", new Accel(Key.S, ModifierKeys.Control, "Ctrl+S"));
      CadFramework.Mapper.AddCommand("FilePrint", "Print to PDF", new Accel(Key.P, ModifierKeys.Control, "Ctrl+P"));
      CadFramework.Mapper.AddCommand("Properties", CadFramework.Rm.GetString("PcbApp_Properties"), new Accel(Key.Return, ModifierKeys.Control, "Ctrl+Enter"));
    }

    /// <summary>
    /// Handles DesignReady. It builds fresh PCB, schematic and BOM controllers for the current
    /// DbDesign, with the BOM controller working on the schematic, and publishes them to
    /// CadFramework. If the current design is not a DbDesign, it returns before changing anything.
    /// </summary>
    private void SetActiveDesign()
    {
      CadFramework.Mapper.SendMessage("Cancel", null);
      CadFramework.Mapper.SendMessage("Cancel", null);
      DbDesign kit = CadFramework.CurrentDesign.Design as DbDesign;
      if (kit == null) return;
      CadFramework.PcbController = AppPcbController = new PcbController(this, kit.PcbBoard);
      CadFramework.SchController = AppSchController = new SchController(this, kit.Schematic);
      CadFramework.BomController = AppBomController = new BOMController(this, kit.Schematic);
      MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
      mainWindow.DesignActiveDisplayState();
      mainWindow.SchDesignDisplayState(null);
      mainWindow._ViewTabs.SchematicTab.IsChecked = true;
      // AppSchController is a brand-new object at this point, so the SchematicTab case in
      // HandleMessage finds it differs from the current controller and makes it current.
      CadFramework.Mapper.SendMessage("SchematicTab", null);
      UpdateTitle();
      // DesignActive is sent last, once the controllers, the view state and the title are all in
      // place.
      CadFramework.Mapper.SendMessage("DesignActive", null);
    }

    /// <summary>
    /// Parses a projects/project response into PublishedProject entries and appends them to
    /// _publishedProjects. A failed request adds nothing. A project missing id, name, url or embed
    /// keeps that property at its default.
    /// </summary>
    private void GetPublishedProjectsCallback(object data)
    {
      var response = (EndpointResponse)data;
      if (response.Exception != null)
      {
        return;
      }
      var xml = response.Xml;
      if (xml != null)
      {
        var projectsElement = xml.Element("projects");
        {
          if (projectsElement != null)
          {
            foreach (var xElement in projectsElement.Elements("project"))
            {
              var prj = new PublishedProject();
              var idElement = xElement.Element("id");
              if (idElement != null)
              {
                prj.Id = idElement.Value;
              }
              var nameElement = xElement.Element("name");
              if (nameElement != null)
              {
                prj.Name = nameElement.Value;
              }
              var urlElement = xElement.Element("url");
              if (urlElement != null)
              {
                prj.Url = urlElement.Value;
              }
              var embedElement = xElement.Element("embed");
              if (embedElement != null)
              {
                // The embed snippet arrives HTML-encoded; decoding turns, for example,
                // &lt;iframe&gt; into <iframe>.
                prj.EmbedCode = System.Web.HttpUtility.HtmlDecode(embedElement.Value);
              }
              _publishedProjects.Add(prj);
            }
          }
        }
      }
    }

    /// <summary>
    /// Shows " - name" in the main window. It adds an asterisk while the design is modified and "
    /// (Read only)" when the saved file has the read-only attribute; for example, a modified
    /// read-only design named Board shows " - Board* (Read only)". The file path becomes the
    /// tooltip. Nothing changes when there is no DbDesign, no main window or no design name.
    /// </summary>
    private void UpdateTitle()
    {
      DbDesign kit = CadFramework.CurrentDesign.Design as DbDesign;
      MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
      if (kit != null && mainWindow != null)
      {
        var s = kit[SysPropId.DesignName] as String;
        if (s != null)
        {
          if (_lastModifiedStatus)
          {
            s += "*";
          }

          // Refreshing _filename from the design here means a Save As shows up on the next idle
          // pass.
          _filename = kit[SysPropId.DesignFilename] as String;
          if (!String.IsNullOrEmpty(_filename))
          {
            try
            {
              if (File.Exists(_filename) && (File.GetAttributes(_filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
              {
                mainWindow.ProjectNameText.Text = " - " + s + " (Read only)";
              }
              else
              {
                mainWindow.ProjectNameText.Text = " - " + s;
              }
              ToolTip toolTip = new ToolTip {Content = _filename};
              mainWindow.stackPanel1.ToolTip = toolTip;
            }
            catch (Exception)
            {
              mainWindow.ProjectNameText.Text = " - " + s;
            }
          }
          else
          {
            mainWindow.ProjectNameText.Text = " - " + s;
          }
        }
      }
    }

    /// <summary>
    /// Stores the absolute path as RestartFile under the brand's per-user registry key. Any failure
    /// is ignored, including a path that GetFullPath rejects.
    /// </summary>
    public void SetRestartFile(string filename)
    {
      try
      {
        filename = Path.GetFullPath(filename);
        RegistryKey baseKey = Registry.CurrentUser;
        RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName);
        if (regKey == null) return;
        regKey.SetValue("RestartFile", filename, RegistryValueKind.String);
        regKey.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns the stored path, or null when the value is absent or the registry can't be read.
    /// CreateSubKey is used even here, so reading also creates the key when it does not exist yet.
    /// </summary>
    public string GetRestartFile()
    {
      try
      {
        RegistryKey baseKey = Registry.CurrentUser;
        RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName);
        if (regKey != null)
        {
          return ((string)regKey.GetValue("RestartFile"));
        }
      }
      catch
      {
      }
      return null;
    }

    /// <summary>
    /// DeleteValue throws when the value is not there; the empty catch turns that case into a
    /// no-op.
    /// </summary>
    public void ClearRestartFile()
    {
      try
      {
        RegistryKey baseKey = Registry.CurrentUser;
        RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName);
        if (regKey != null)
        {
          regKey.DeleteValue("RestartFile");
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Moves the file to the front of the list kept as File1, File2 and so on. For example, a
    /// stored list A, B, C and a call for C gives C, A, B, written back over File1 to File3. The
    /// list is read through GetMostRecentFiles, so entries for missing files are pruned first. The
    /// path is made absolute, like the stored entries, so the same file is not listed twice.
    /// </summary>
    public void AddRecentFile(string filename)
    {
      try
      {
        filename = Path.GetFullPath(filename);
        RegistryKey baseKey = Registry.CurrentUser;
        RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName + "\\Recent Files");
        if (regKey == null) return;
        var files = GetMostRecentFiles();
        files.Remove(filename);
        files.Insert(0, filename);
        for (int i = 0; i < files.Count; ++i)
        {
          regKey.SetValue("File" + (i + 1), files[i], RegistryValueKind.String);
        }
        regKey.Close();

        var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        if (mainWindow != null)
        {
          mainWindow.PopulateRecentFiles();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reads the raw list up to the first empty slot, drops the file, rewrites the rest starting at
    /// File1 and deletes the surplus last value. For example, removing B from A, B, C writes A and
    /// C to File1 and File2 and deletes File3. It does not check whether files exist, so
    /// GetMostRecentFiles can call it while pruning without being re-entered.
    /// </summary>
    public void RemoveRecentFile(string filename)
    {
      var files = new List<string>();
      RegistryKey baseKey = Registry.CurrentUser;
      RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName + "\\Recent Files");
      if (regKey != null)
      {
        for (int i = 1; i <= MaxRecentFiles; ++i)
        {
          string filenameValue = (String)regKey.GetValue(("File" + i));
          if (String.IsNullOrEmpty(filenameValue))
          {
            break;
          }
          files.Add(filenameValue);
        }

        filename = Path.GetFullPath(filename);
        files.Remove(filename);

        for (int i = 0; i < files.Count; ++i)
        {
          regKey.SetValue(("File" + (i + 1)), files[i], RegistryValueKind.String);
        }

        // When the file was not in the list, no slot was freed and File(count+1) does not exist,
        // so DeleteValue throws; the catch absorbs that case.
        try
        {
          regKey.DeleteValue(("File" + (files.Count + 1)));
        }
        catch(Exception)
        {
        }

        regKey.Close();
        var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        if (mainWindow != null)
        {
          mainWindow.PopulateRecentFiles();
        }
      }
    }

    /// <summary>
    /// Null when no recent file still exists on disk.
    /// </summary>
    public string GetMostRecentFile()
    {
      var files = GetMostRecentFiles();
      if (files.Count > 0) return files[0];
      return null;
    }

    /// <summary>
    /// Returns the recent files that still exist, in stored order, stopping at the first empty slot
    /// or after MaxRecentFiles values. A registry error returns whatever was collected before it.
    /// </summary>
    public List<string> GetMostRecentFiles()
    {
      var files = new List<string>();
      try
      {
        RegistryKey baseKey = Registry.CurrentUser;
        RegistryKey regKey = baseKey.CreateSubKey("Software\\TalvoLix, LLC\\" + BrandUtils.BrandName + "\\Recent Files");
        if (regKey != null)
        {
          for (int i = 1; i <= MaxRecentFiles; ++i)
          {
            string filenameValue = (String)regKey.GetValue(("File" + i));
            if (String.IsNullOrEmpty(filenameValue))
            {
              break;
            }
            if (File.Exists(filenameValue))
            {
              files.Add(filenameValue);
            }
            else
            {
              // Removing a missing file shifts the later values down one slot, and decrementing i
              // makes the loop read the same slot again. For example, with File1=A, File2=B
              // deleted from disk and File3=C, at i=2 B is removed, C moves to File2, and i
              // returns to 2 to read C.
              RemoveRecentFile(filenameValue);
              --i;
            }
          }
        }
      }
      catch
      {
      }

      return files;
    }

    /// <summary>
    /// Common entry point for opening from the recent list, a file dialog, a drop or the backups
    /// folder. It hides the mini popup before loading.
    /// </summary>
    private void LoadFileOrBackup(string filename)
    {
      MiniPopupWnd.Hide();

      _filename = filename;

      UpdateBackupFilename();
      LoadLocalFile(_filename);
    }

    private void UpdateBackupFilename()
    {
    }

    /// <summary>
    /// Reads the XML design, requires an ElectronicDesign root, builds a DbDesign from it and
    /// records the filename and the name. Any failure shows the same not-a-valid-design message,
    /// whether the file is missing, the XML is malformed or the design constructor throws.
    /// </summary>
    private void LoadLocalFile(string fileName)
    {
      try
      {
        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
          // Part types are cleared before parsing, so they are gone even if the file then turns
          // out to be invalid.
          CadFramework.ClearPartTypes();
          var root = XElement.Load(stream);
          if (root.Name != "ElectronicDesign")
          {
            CadFramework.ErrorMessage(CadFramework.Rm.GetString("PcbApp_NotAValidDesign"));
          }
          else
          {
            CadFramework.Mapper.SendMessage("NewPartsKitQty", 1);
            CadFramework.Mapper.SendMessage("PartCountChanged");
            var kit = new DbDesign(root);
            kit[SysPropId.DesignFilename] = fileName;
            // The name comes from the file, not from the XML; for example, Boards\Amp.cad is
            // titled Amp.
            kit[SysPropId.DesignName] = Path.GetFileNameWithoutExtension(fileName);
            UpdateTitle();
            // Only reached for a valid design, so failed loads never enter the recent list.
            AddRecentFile(fileName);
            kit.PcbBoard.RunDrc(true);

          }
        }
      }
      catch (Exception)
      {
        CadFramework.ErrorMessage(CadFramework.Rm.GetString("PcbApp_NotAValidDesign"));
      }
    }

    /// <summary>
    /// Handles the user lookup response. It can only make the login link visible, never hide it,
    /// and does so only when a user element exists whose first and last names are both empty or
    /// absent.
    /// </summary>
    public void GetUserCallback(object data)
    {
      var response = (EndpointResponse)data;
      if (response.Exception != null)
      {
        return;
      }
      var xml = response.Xml;
      if (xml != null)
      {
        var xUser = xml.Element("user");
        {
          if (xUser != null)
          {
            string first = "";
            string last = "";
            var firstElement = xUser.Element("first");
            if (firstElement != null)
            {
              first = firstElement.Value.ToString(CultureInfo.InvariantCulture);
            }
            var lastElement = xUser.Element("last");
            if (lastElement != null)
            {
              last = lastElement.Value.ToString(CultureInfo.InvariantCulture);
            }
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (first.Length == 0 && last.Length == 0)
            {
              mainWindow.LoginLink.Visibility = Visibility.Visible;
            }
          }
        }
      }
    }

    /// <summary>
    /// Starts the asynchronous rules-deck request; ProcessGetRulesDecksResponse receives the
    /// result.
    /// </summary>
    public void LoadRulesDecks()
    {
      new GetRulesDecks(ProcessGetRulesDecksResponse, null);
    }

    /// <summary>
    /// Static callback for the rules-deck request. On success the decks are cached, applied and
    /// RulesDecksDownloaded is set. On failure, and only if no deck is loaded yet, the cached file
    /// is applied instead without setting that flag, so a later InternetConnectionUp retries the
    /// download. A missing or unreadable cache ends in the silent catch.
    /// </summary>
    public static void ProcessGetRulesDecksResponse(object obj)
    {
      var response = (EndpointResponse)obj;
      XElement root = response.Xml;
      try
      {
        if (response.Exception == null && root != null)
        {
          // A successful download is cached to the shared application-data folder for offline
          // start-up before it is applied. If the cache can't be written, the download is applied all the same.
          try { root.Save(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\RulesDecks.xml"); }
          catch (Exception) { }
          LoadRulesDecks(root);
          // The flag is set only after the decks were applied.
          CadFramework.RulesDecksDownloaded = true;
        }
        else if (CadFramework.RulesDeckCount() == 0)
        {
          root = XElement.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\RulesDecks.xml");
          LoadRulesDecks(root);
        }
      }
      catch (Exception)
      {
        // do nothing
      }
    }

    /// <summary>
    /// Rebuilds the manufacturing-service controls from list-item elements. The custom deck with id
    /// 0 gets its continuity-pane control before the others. Each item with an id element then
    /// either reparses the already registered deck with that id or creates a new one. Every parsed
    /// deck is registered and gets one control in the construction pane and one in the continuity
    /// pane.
    /// </summary>
    private static void LoadRulesDecks(XElement root)
    {
      if (root != null)
      {
        try
        {
          MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
          if (null != mainWindow)
          {
            // Cleared first because every call re-adds controls for all decks, for example when a
            // download follows the cached copy.
            mainWindow.PcbPanes.ClearMfgServiceCtrls();

            var customRulesDeck = CadFramework.GetRulesDeck("0");
            mainWindow.PcbPanes._PcbContinuityPane1.AddMfgServiceCtrl(new DrcViolationsMfgServiceCtrl(customRulesDeck));

            bool error = false;
            var items = root.Elements("list-item");
            foreach (var item in items)
            {
              // After the first bad item the loop stops. Decks handled before it stay registered,
              // and the message box is shown only once.
              if (error) break;

              XElement idElem = item.Element("id");
              if (idElem != null)
              {
                var id = idElem.Value;
                RulesDeck rulesDeck = null;
                // An empty id, or a deck whose Parse returns false, leaves rulesDeck null and
                // triggers the error path. An item without any id element is skipped silently.
                if (!string.IsNullOrEmpty(id))
                {
                  rulesDeck = CadFramework.GetRulesDeck(id);
                  if (null == rulesDeck)
                  {
                    // Existing decks are reparsed in place; only unknown ids get a new RulesDeck.
                    rulesDeck = new RulesDeck(id, false);
                  }
                  if (!rulesDeck.Parse(item))
                  {
                    rulesDeck = null;
                  }
                }
                if (null == rulesDeck)
                {
                  MessageBox.Show("Error loading rules deck.");
                  error = true;
                  continue;
                }
                CadFramework.AddRulesDeck(rulesDeck);
                var mfg = BoardModel.GetManufacturerModel(rulesDeck);
                mainWindow.PcbPanes._pcbConstructionPane1.AddMfgServiceCtrl(new MfgServiceCtrl(mfg));
                mainWindow.PcbPanes._PcbContinuityPane1.AddMfgServiceCtrl(new DrcViolationsMfgServiceCtrl(mfg.RulesDeck));
              }
            }
          }
        }
        catch (Exception)
        {
          // do nothing...
        }
      }
    }

    /// <summary>
    /// Asks user if they would like to save design before closing
    /// </summary>
    /// <returns>true if a new design can be designed (because design was saved or closed)</returns>
    public bool AskSaveDesign(bool allowNo = true)
    {
      // A prompt appears when allowNo is false and the design was never saved, when any controller
      // (including the current one) has undo changes, or when the recorded file no longer exists
      // on disk. With allowNo false the dialog offers only OK and Cancel, which is how Gerber
      // output and publishing require a saved project. With no design, or nothing to save, it
      // returns true at once.
      if (CadFramework.CurrentDesign != null)
      {
        var dbdesign = CadFramework.CurrentDesign.Design as DbDesign;
        var filename = dbdesign[SysPropId.DesignFilename] as String;
        if ((!allowNo && dbdesign != null && (dbdesign[SysPropId.DesignFilename] == null)) ||
            (AppPcbController != null && AppPcbController.HasUndoChanged) ||
            (AppSchController != null && AppSchController.HasUndoChanged) ||
            (AppBomController != null && AppBomController.HasUndoChanged) ||
            (CadFramework.CurrentController != null && CadFramework.CurrentController.HasUndoChanged) ||
            (!String.IsNullOrEmpty(filename) && !File.Exists(filename)))
        {
          MessageBoxResult result = MessageBox.Show(CadFramework.Rm.GetString("MainPage2_SaveChanges"),
                                                    CadFramework.Rm.GetString("MainPage2_ProjectChanged"),
                                                    allowNo ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel);
          switch (result)
          {
            case MessageBoxResult.OK:
            case MessageBoxResult.Yes:
              // Yes or OK hand over to the FileSaveLocalDesign case. A failed or cancelled save
              // returns false, so the caller keeps the current design.
              if (!CadFramework.Mapper.SendMessage("FileSaveLocalDesign")) return false;
              break;
            case MessageBoxResult.Cancel:
              return false;
            // Declining records a close-without-saving analytics event and then lets the caller go
            // ahead.
            case MessageBoxResult.No:
              {
                var detailsClose = new Dictionary<string, string>();
                if (dbdesign != null)
                {
                  detailsClose.Add("ProjectGuid", dbdesign.ProjectGuid.ToString());
                  detailsClose.Add("Operation", "Close without saving");
                  detailsClose.Add("Source", dbdesign[SysPropId.DesignFilename] == null ? "New" : "Existing");
                  // TimeSpent is formatted as days.hours:minutes:seconds; for example, 1 day 2 h 3
                  // min 4 s gives 1.02:03:04.
                  detailsClose.Add("TimeSpent", dbdesign.TimeSinceLoaded.ToString(@"d\.hh\:mm\:ss"));
                  detailsClose.Add("PartCount", dbdesign.Schematic.PartList.Count.ToString());
                }
                detailsClose.Add("Edits", ((PcbAppClass)CadFramework.App).UndoCount.ToString());
                var ploadAnalyticsEndpoint = new AnalyticsEndpoint("Project", detailsClose);
                break;
              }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Only sends the logout request; ProcessLogoutResponse does the local clean-up.
    /// </summary>
    private void logout_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      var logoutEndpoint = new LogoutEndpoint(ProcessLogoutResponse, this);
    }

    /// <summary>
    /// Callback of the logout request. It does not look at the response: login state, cookies and
    /// stored credentials are cleared and the link is reset either way. In the schematic view the
    /// company property goes back to a placeholder and the title block is redrawn. Finally,
    /// LoggedOut is broadcast.
    /// </summary>
    public static void ProcessLogoutResponse(object state)
    {
      CadFramework.LoggedIn = false;
      CadFramework.Cookies = new CookieCollection();
      BrandUtils.ClearLoginCredentials();
      MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
      if (mainWindow == null) return;
      mainWindow.LoginLink.Content = "Log in";
      mainWindow.LoginLink.IsEnabled = true;
      mainWindow.LoginLink.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["LoginStyle"];
      mainWindow.LoginLink.ContextMenu = null;

      if (CadFramework.CurrentController is SchController)
      {
        SchController schController = CadFramework.CurrentController as SchController;
        schController.Schematic[SysPropId.DesignCompany] = "Your Company";
        schController.Schematic.ActivePage.RefreshTitleBlock();
      }

      CadFramework.Mapper.SendMessage("LoggedOut");
    }

    private void myAccount_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Cookie.ToString renders the cookie as session=value, which becomes the query text of the
      // account address. Without a session cookie nothing happens.
      Cookie cookie = CadFramework.Cookies["session"];
      if (null != cookie)
      {
        BrandUtils.OpenURL(BrandUtils.AccountURL + "?" + cookie);
      }
    }

    /// <summary>
    /// Called when the connection comes back while not logged in. The link shows the logged-out
    /// state until a LoggedIn message updates it.
    /// </summary>
    private void login()
    {
      MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
      if (mainWindow == null) return;
      mainWindow.LoginLink.Content = "Log in";
      mainWindow.LoginLink.IsEnabled = true;
      mainWindow.LoginLink.ContextMenu = null;
      mainWindow.LoginLink.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["LoginStyle"];
      LoginDlg.LoginAsync(true);
    }

    /// <summary>
    /// Central command dispatcher. Names prefixed Can_ return a bool for the command of the same
    /// name, and the other cases perform the action and return true. Unknown names go to the base
    /// class. Several commands chain back into this method through Mapper.SendMessage; for example,
    /// FileOpenLocal3 sends FileOpenLocalDesign with the third recent path.
    /// </summary>
    public override bool HandleMessage(CadMsg msg)
    {
      switch (msg.Message)
      {
        case "Can_HelpAbout":
          return true;
        case "Can_SearchImage":
          return true;
        case "HelpAbout":
          var helpAbout = new About();
          helpAbout.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
          helpAbout.ShowDialog();
          return true;
        case "Can_LoginLink":
          return true;
        case "LoginLink":
          // When logged in, clicking the link opens a menu with log-out and account entries
          // instead of the login dialog.
          if (CadFramework.LoggedIn)
          {
            var contextMenu = new System.Windows.Controls.ContextMenu();
            contextMenu.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["ContextMenuStyle"];
            var mi = new MenuItem
            {
              Header = "Log out",
            };
            mi.Click += logout_Click;
            mi.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["CustomPopupMenuItemStyle"];
            contextMenu.Items.Add(mi);
            mi = new MenuItem
            {
              Header = "My account",
            };
            mi.Click += myAccount_Click;
            mi.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["CustomPopupMenuItemStyle"];
            contextMenu.Items.Add(mi);

            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.LoginLink.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
          }
          else
          {
            // Extra carries an optional boxed bool fast-logon flag; null means false.
            bool fastlogon = msg.Extra != null && (bool)msg.Extra;
            LoginDlg.Login(fastlogon);
          }
          return true;

        // Shows the stored email on the link when credentials are available, then refreshes
        // command states.
        case "LoggedIn":
          string email = "";
          string session = "";
          if (BrandUtils.GetLoginCredentials(out email, out session))
          {
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.LoginLink.Content = email;
            mainWindow.LoginLink.IsEnabled = true;
            mainWindow.LoginLink.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["LoggedInStyle"];
          }
          CadFramework.Mapper.UpdateUI();
          break;
        // Both cases leave no current controller and switch the window to its no-design state.
        case "DesignDeactivate":
        case "DesignFailed":
          CadFramework.CurrentController = null;
          MainWindow mainWindow0 = (MainWindow)System.Windows.Application.Current.MainWindow;
          mainWindow0.NoDesignDisplayState();
          return true;
        // Begin and End must alternate. A second Begin before End would save the wait cursor
        // itself, and End would then restore it.
        case "BeginBusyCursor":
          var busyMainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
          _savedCursor = busyMainWindow.Cursor;
          busyMainWindow.Cursor = System.Windows.Input.Cursors.Wait;
          busyMainWindow.UpdateLayout();
          return true;
        case "EndBusyCursor":
          var mainWindow3 = (MainWindow)System.Windows.Application.Current.MainWindow;
          mainWindow3.Cursor = _savedCursor;
          mainWindow3.UpdateLayout();
          return true;
        case "DesignActivate":
          return true;
        // Controllers are built when the design is ready, not on DesignActivate, which is only
        // acknowledged.
        case "DesignReady":
          SetActiveDesign();
          return true;
        case "Can_FileExit":
          return true;
        case "FileExit":
          var exitingWindow = System.Windows.Application.Current.MainWindow as MainWindow;
          if (exitingWindow != null)
          {
            exitingWindow.Close();
          }
          return true;
        // View tabs and related controls are unavailable while there is no current controller, as
        // after DesignDeactivate.
        case "Can_File":
        case "Can_SchematicTab":
        case "Can_PCBDesignTab":
        case "Can_FootprintTab":
        case "Can_BOMTab":
        case "Can_ExpanderButton":
          if (CadFramework.CurrentController == null) return false;
          return true;
        case "Can_FileMenu":
        case "Can_FileOpenLocalDesign":
        case "Can_FileOpenBackup":
        case "Can_PublishProject":
        case "Can_PublishedProjects":
          return true;
        // Each of these calls GetMostRecentFiles, which checks every entry on disk and prunes
        // missing ones from the registry. Availability therefore reflects files deleted outside
        // the application.
        case "Can_RecentProjects":
          return GetMostRecentFiles().Count > 0;
        case "Can_FileOpenLocal1":
          return GetMostRecentFiles().Count >= 1;
        case "Can_FileOpenLocal2":
          return GetMostRecentFiles().Count >= 2;
        case "Can_FileOpenLocal3":
          return GetMostRecentFiles().Count >= 3;
        case "Can_FileOpenLocal4":
          return GetMostRecentFiles().Count >= 4;
        case "Can_FileOpenLocal5":
          return GetMostRecentFiles().Count >= 5;
        case "Can_FileOpenLocal6":
          return GetMostRecentFiles().Count >= 6;
        case "Can_FileOpenLocal7":
          return GetMostRecentFiles().Count >= 7;
        case "Can_FileOpenLocal8":
          return GetMostRecentFiles().Count >= 8;
        case "Can_FileOpenLocal9":
          return GetMostRecentFiles().Count >= 9;
        case "Can_FileOpenLocal10":
          return GetMostRecentFiles().Count >= MaxRecentFiles;
        case "PCBDesignTab":
          // The switch happens only when a different controller is current, so DRC reruns on
          // entering the PCB view but not on repeated clicks.
          if (!ReferenceEquals(CadFramework.CurrentController, AppPcbController))
          {
            CadFramework.CurrentController = AppPcbController;
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow._ViewTabs.PCBDesignTab.IsChecked = true;
            mainWindow.SidebarStateButton.Margin = new Thickness(0, 0, -2, 0);

            var design = CadFramework.CurrentDesign.Design as DbDesign;
            if (design != null)
            {
              design.PcbBoard.RunDrc(true);
            }
          }
          return true;
        case "SchematicTab":
          if (!ReferenceEquals(CadFramework.CurrentController, AppSchController))
          {
            CadFramework.CurrentController = AppSchController;
            var mainWindow = (MainWindow)(System.Windows.Application.Current.MainWindow);
            mainWindow._ViewTabs.SchematicTab.IsChecked = true;
            mainWindow.SidebarStateButton.Margin = new Thickness(0, 0, -2, 0);
          }
          return true;
        case "BOMTab":
          if (!ReferenceEquals(CadFramework.CurrentController, AppBomController))
          {
            CadFramework.CurrentController = AppBomController;
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow._ViewTabs.BOMTab.IsChecked = true;
          }
          return true;
        case "Can_FileSaveDesignAs":
          // Read-only samples can't be saved under a new name or replaced by a new project.
          if (CadFramework.ProjectAccess == ProjectAccess.ReadOnlySample) return false;
          return true;
        case "FileSaveDesignAs":
          var dlg = new NewProjectDlg(false);
          dlg.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
          dlg.ShowDialog();
          return true;
        case "Can_FileNewDesign":
          if (CadFramework.ProjectAccess == ProjectAccess.ReadOnlySample) return false;
          return true;
        case "FileNewDesign":
          // Cancelling in AskSaveDesign still returns true, so the message counts as handled while
          // the old design stays open.
          if (!AskSaveDesign()) return true;
          MainWindow newDesignWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
          newDesignWindow.LoadingProjectText.Visibility = Visibility.Collapsed;
          newDesignWindow.fullTaxonomyCtrl1.taxonomyBrowser1.ClearManufacturerFilter();
          MiniPopupWnd.Hide();
          var newDesign = new DbDesign("NewProject");
          newDesign[SysPropId.DesignName] = "NewProject";
          CadFramework.Mapper.SendMessage("PartCountChanged");
          newDesign.PcbBoard.RunDrc(true);
          return true;
        case "Can_FileGerber":
          return true;
        case "FileGerber":
          // Manufacturing output requires a saved project, hence allowNo false. An empty path from
          // the spooler ends the command without analytics or a prompt.
          if (!AskSaveDesign(false))
            return true;
          DbDesign currentDesign = CadFramework.CurrentDesign.Design as DbDesign;
          var spooler = new Spooler();
          var path = spooler.GenerateManufacturingZipFile(currentDesign, AppPcbController);
          if (String.IsNullOrEmpty(path)) return true;
          var detailsGerber = new Dictionary<string, string>();
          if (currentDesign != null)
          {
            detailsGerber.Add("ProjectGuid", currentDesign.ProjectGuid.ToString());
            detailsGerber.Add("Operation", "Generate Gerber");
            detailsGerber.Add("Source", currentDesign[SysPropId.DesignFilename] != null ? "Existing" : "New");
            detailsGerber.Add("TimeSpent", currentDesign.TimeSinceLoaded.ToString(@"d\.hh\:mm\:ss"));
            detailsGerber.Add("PartCount", currentDesign.Schematic.PartList.Count.ToString());
          }
          detailsGerber.Add("Edits", ((PcbAppClass)CadFramework.App).UndoCount.ToString());
          var ploadAnalyticsEndpoint = new AnalyticsEndpoint("Project", detailsGerber);
          if (System.Windows.MessageBox.Show("Created manufacturing output in " + path + ".\n\nWould you like to browse to this file now?", "Generate Gerber", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
            BrandUtils.ExploreFile(path, true);
          }
          return true;
        case "Can_FileOpenDesign":
          return true;
        case "FileOpenDesign":
          if (!AskSaveDesign()) return true;
          var ofd = new OpenProjectDlg();
          ofd.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
          ofd.ShowDialog();
          return true;
        case "Can_FileOpenSample":
          return false;
        case "FileOpenSample":
          // Samples open from the Samples folder next to the executable. The design name is set to
          // the full chosen path rather than the bare file name that LoadLocalFile uses.
          if (!AskSaveDesign()) return true;
          MiniPopupWnd.Hide();
          Stream stream = null;
          string outfile = "";
          var sampleDialog = new OpenFileDialog();
          sampleDialog.Filter = "Design Files | *.cad;*.xml";
          sampleDialog.FilterIndex = 1;
          sampleDialog.Multiselect = false;
          var installDir = BrandUtils.GetExecutingDirectory();
          var samplesDir = System.IO.Path.Combine(installDir, "Samples");
          sampleDialog.InitialDirectory = samplesDir;
          var userClickedOk = sampleDialog.ShowDialog();
          if (userClickedOk == true)
          {
            stream = sampleDialog.OpenFile();
            outfile = sampleDialog.FileName;
          }
          if (stream != null)
          {
            var root = XElement.Load(stream);
            if (root.Name != "ElectronicDesign")
            {
              CadFramework.ErrorMessage(CadFramework.Rm.GetString("PcbApp_NotAValidDesign"));
            }
            else
            {
              var sampleDesign = new DbDesign(root);
              sampleDesign[SysPropId.DesignName] = outfile;
            }
            stream.Close();
          }
          return true;
        case "PublishProject":
          // Publishing requires a saved project. The published-projects request starts before the
          // modal dialog opens, and its callback fills the title list and enables the Publish
          // button.
          if (AskSaveDesign(false))
          {
            var publishDlg = new PublishProjectDlg(null);
            publishDlg.Owner = System.Windows.Application.Current.MainWindow;
            var dbKit = CadFramework.CurrentDesign.Design as DbDesign;
            publishDlg.ProjectTitleText.Text = (string)dbKit[SysPropId.DesignName];
            publishDlg.Owner = System.Windows.Application.Current.MainWindow as MainWindow;

            SendOrPostCallback cb = x =>
              {
                GetPublishedProjectsCallback(x);
                publishDlg.PublishedProjects = _publishedProjects;
                publishDlg.ProjectTitleText.ItemsSource =
                  _publishedProjects.Select(y => y.Name);
                publishDlg.PublishButton.IsEnabled = true;
              };
            new GetPublishedProjects(cb, publishDlg);
            publishDlg.ShowDialog();
          }
          return true;
        case "PublishedProjects":
          var pubDlg = new PublishedProjectsDlg();
          pubDlg.Owner = Application.Current.MainWindow;
          pubDlg.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
          pubDlg.ShowDialog();
          return true;
        case "FileOpenLocal1":
          // FileOpenLocalN takes entry N-1 of the pruned list, the same list the matching Can_
          // case counts.
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[0]);
          return true;
        case "FileOpenLocal2":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[1]);
          return true;
        case "FileOpenLocal3":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[2]);
          return true;
        case "FileOpenLocal4":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[3]);
          return true;
        case "FileOpenLocal5":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[4]);
          return true;
        case "FileOpenLocal6":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[5]);
          return true;
        case "FileOpenLocal7":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[6]);
          return true;
        case "FileOpenLocal8":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[7]);
          return true;
        case "FileOpenLocal9":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[8]);
          return true;
        case "FileOpenLocal10":
          CadFramework.Mapper.SendMessage("FileOpenLocalDesign", GetMostRecentFiles()[9]);
          return true;
        case "FileOpenLocalDesign":
          // When Extra is set, it is a path from the recent list; without it, the user picks a
          // file. An Extra that is not a string, or is empty, does nothing.
          if (!AskSaveDesign()) return true;
          string filename1 = "";
          if (msg.Extra != null)
          {
            filename1 = msg.Extra as string;
            if (!string.IsNullOrEmpty(filename1))
            {
              LoadFileOrBackup(filename1);
            }
          }
          else
          {
            var fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Design Files | *.cad;*.xml";
            fileDialog.FilterIndex = 1;
            fileDialog.Multiselect = false;
            var userClickedOk2 = fileDialog.ShowDialog();
            if (userClickedOk2 == true)
            {
              filename1 = fileDialog.FileName;
              LoadFileOrBackup(filename1);
            }
          }
          return true;
        case "FileOpenLocalDesignDrop":
        {
          if (!AskSaveDesign()) return true;
          if (msg.Extra is string)
          {
            var droppedFile = msg.Extra as string;
            LoadFileOrBackup(droppedFile);
          }
          return true;
        }
        case "FileOpenBackup":
        {
          // The backups root is created first so the dialog can open there; SaveLocalFile writes
          // per-project subfolders into the same folder.
          if (!AskSaveDesign()) return true;
          string backupFile = "";
          var fileDialog = new OpenFileDialog();
          fileDialog.Filter = "Design Files | *.cad;*.xml";
          fileDialog.FilterIndex = 1;
          fileDialog.Multiselect = false;
          fileDialog.InitialDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), BrandUtils.BrandName, "Backups");
          Directory.CreateDirectory(fileDialog.InitialDirectory);
          var userClickedOk2 = fileDialog.ShowDialog();
          if (userClickedOk2 == true)
          {
            backupFile = fileDialog.FileName;
            LoadFileOrBackup(backupFile);
          }
          return true;
        }
        case "Can_FileSaveLocalDesign":
          return true;
        case "FileSaveLocalDesign":
          // Saves in place only when the recorded file exists and is not read-only; a new, moved
          // or read-only project goes through Save As. Returning false on failure or cancel is
          // what lets AskSaveDesign abort.
          var kitLocal = CadFramework.CurrentDesign.Design as DbDesign;
          var filenameLocal = kitLocal[SysPropId.DesignFilename] as String;
          if (filenameLocal != null && File.Exists(filenameLocal) && (File.GetAttributes(filenameLocal) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
          {
            try
            {
              SaveLocalFile(filenameLocal);
            }
            catch (Exception)
            {
              MessageBox.Show(CadFramework.Rm.GetString("MainWindow_ProjectSaveFailed"), CadFramework.Rm.GetString("MainWindow_ProjectSaveFailed"));
              return false;
            }
            MessageBox.Show(CadFramework.Rm.GetString("MainWindow_ProjectSaved"), CadFramework.Rm.GetString("MainWindow_SaveProject"));
          }
          else
          {
            if (!SaveLocalFileAs()) return false;
          }
          return true;
        case "Can_FileSaveLocalDesignAs":
          return true;
        case "FileSaveLocalDesignAs":
          SaveLocalFileAs();
          return true;
        case "Can_FileLoadLib":
          if (CadFramework.CurrentDesign == null) return false;
          return true;
        case "Can_FilePrint":
          return true;
        case "FilePrint":
          // A viewer left open by the previous print is closed and awaited before the PDF is
          // created again. Process.Start opens the file with its associated program, and if that
          // throws, the user is offered the folder instead. Process.Start may return null when no
          // new process is started, leaving nothing to close next time.
          if (_pdfReaderProcess != null && !_pdfReaderProcess.HasExited)
          {
            _pdfReaderProcess.Kill();
            _pdfReaderProcess.WaitForExit();
          }
          var designToPrint = CadFramework.CurrentDesign.Design as DbDesign;
          var printSpooler = new Spooler();
          var printPath = printSpooler.CreatePDFDocumentation(designToPrint);
          if (!String.IsNullOrEmpty(printPath))
          {
            try
            {
              _pdfReaderProcess = Process.Start(printPath);
            }
            catch
            {
              if (System.Windows.MessageBox.Show("Created pdf document in " + printPath + ".\n\nWould you like to browse to this file now?", "Print to PDF", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
              {
                BrandUtils.ExploreFile(printPath, true);
              }
            }
          }

          return true;
        case "Can_FileLoadDemo":
          return false;
        case "FileLoadDemo":
          AskSaveDesign();
          return true;
        case "FileMenuPopup":
          return true;
        case "Can_OrderBoardsButton":
          // Ordering is unavailable for read-only samples, and also while the PCB view already
          // shows the expanded construction pane.
          MainWindow windowBoards = System.Windows.Application.Current.MainWindow as MainWindow;
          if (windowBoards == null) return false;
          if (CadFramework.ProjectAccess == ProjectAccess.ReadOnlySample || CadFramework.CurrentController is PcbController && windowBoards.PcbPanes._pcbConstructionPane1._Expander.IsExpanded) return false;
          return true;
        case "OrderBoardsButton":
          // Switches to the PCB view, asks the construction pane to start ordering and disables
          // the order button.
          CadFramework.Mapper.SendMessage("PCBDesignTab");
          MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
          if (window != null)
          {
            window._ViewTabs.PCBDesignTab.IsChecked = true;
            CadFramework.Mapper.SendMessage("PcbConstructionPaneOrderBoards");
            window.OrderBoardsButton.IsEnabled = false;
          }
          return true;
        case "Can_PartsKitButton":
          // Unavailable for read-only samples and while the BOM view is already current.
          if (CadFramework.ProjectAccess == ProjectAccess.ReadOnlySample || CadFramework.CurrentController is BOMController) return false;
          return true;
        case "PartsKitButton":
          CadFramework.Mapper.SendMessage("BOMTab");
          MainWindow mainWindow2 = System.Windows.Application.Current.MainWindow as MainWindow;
          if (mainWindow2 != null)
          {
            mainWindow2._ViewTabs.BOMTab.IsChecked = true;
          }
          return true;
        case "TaxonomyPopupDisabled":
          // Acts as a property: a non-null Extra sets the flag and returns true, while a null
          // Extra returns the stored value.
          if (!ReferenceEquals(msg.Extra, null))
          {
            _taxonomyPopupDisabled = (bool)msg.Extra;
            return true;
          }
          return _taxonomyPopupDisabled;
        case "Can_SidebarStateButton":
          return true;
        case "SidebarStateButton":
        case "ChangeSidebarState":
          // Toggles the sidebar, except in the BOM view. Collapsing stores the current width in
          // the column's Tag and restoring reads it back, so a restore needs an earlier collapse.
          if (CadFramework.CurrentController is BOMController) return true;
          MainWindow mainWindow1 = (MainWindow)System.Windows.Application.Current.MainWindow;
          if (mainWindow1.SideBarWidth.Width.Value > 0)
          {
            mainWindow1.SideBarWidth.Tag = mainWindow1.SideBarWidth.Width;
            mainWindow1.SideBarWidth.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            mainWindow1.ChangeSidebarState.Header= CadFramework.Rm.GetString("PcbApp_ShowSidebar");
            mainWindow1.SidebarStateButton.Margin = new System.Windows.Thickness(0, 0, -8, 0);
          }
          else
          {
            mainWindow1.SideBarWidth.Width = (System.Windows.GridLength)mainWindow1.SideBarWidth.Tag;
            mainWindow1.ChangeSidebarState.Header = CadFramework.Rm.GetString("PcbApp_HideSidebar");
            mainWindow1.SidebarStateButton.Margin = new System.Windows.Thickness(0, 0, -2, 0);
          }
          return true;

        default:
          return base.HandleMessage(msg);
      }
      // Reached only from the LoggedIn case, the one case that breaks instead of returning, so
      // LoggedIn is reported as false.
      return false;
    }

    /// <summary>
    /// Suggests the current filename, or the design name for a never-saved project, and starts in
    /// that file's folder when the folder exists. For NewProject the directory part is empty, so
    /// the dialog keeps its default folder. It returns true only after a successful save. Cancel
    /// returns false, and so does an exception, after a failure message.
    /// </summary>
    private bool SaveLocalFileAs()
    {
      DbDesign kit = CadFramework.CurrentDesign.Design as DbDesign;
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      var filenameLocal = kit[SysPropId.DesignFilename] as String;
      if (filenameLocal == null || filenameLocal.Length == 0)
        filenameLocal = kit[SysPropId.DesignName] as String;
      saveFileDialog.FileName = Path.GetFileName(filenameLocal);
      saveFileDialog.Filter = "Design Files | *.cad";
      saveFileDialog.DefaultExt = "cad";
      var localPath = System.IO.Path.GetDirectoryName(filenameLocal);
      if (localPath != null && Directory.Exists(localPath))
      {
        saveFileDialog.InitialDirectory = localPath;
      }

      try
      {
        var result = saveFileDialog.ShowDialog();
        if (result == true)
        {
          SaveLocalFile(saveFileDialog.FileName);
          MessageBox.Show(CadFramework.Rm.GetString("MainWindow_ProjectSaved"), CadFramework.Rm.GetString("MainWindow_SaveProject"));
          return true;
        }
      }
      catch (Exception)
      {
        MessageBox.Show(CadFramework.Rm.GetString("MainWindow_ProjectSaveFailed"), CadFramework.Rm.GetString("MainWindow_ProjectSaveFailed"));
      }

      return false;
    }

    /// <summary>
    /// Writes the design to filename, first copying any existing file into a timestamped, read-only
    /// backup. The design then takes the new filename and name and is serialized under an
    /// ElectronicDesign root, the root LoadLocalFile requires. Undo flags are cleared and the file
    /// joins the recent list. A null filename does nothing.
    /// </summary>
    private void SaveLocalFile(string filename)
    {
      if (filename != null)
      {
        // Only decides the Source value reported to analytics.
        bool projectExistsOnDisk = false;
        if (File.Exists(filename))
        {
          try
          {
            projectExistsOnDisk = true;
            // create a backup: extract the filename without path or extension, then save with date and
            // time and our backup extension
            string backupFilename = Path.GetFileNameWithoutExtension(filename) + DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss") + ".cad";
            // Backups are grouped in one folder per project name under the user's documents; for
            // example, Amp.cad is copied into Backups\Amp inside the brand folder.
            string backupFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), BrandUtils.BrandName, "Backups", Path.GetFileNameWithoutExtension(filename));
            Directory.CreateDirectory(backupFolder);
            var backupPath = System.IO.Path.Combine(backupFolder, backupFilename);
            File.Copy(filename, backupPath, true);
            // The backup copy is marked read-only after it is written.
            File.SetAttributes(backupPath, File.GetAttributes(backupPath) | FileAttributes.ReadOnly);
          }
          catch
          {
            // if we can't do a backup, let's not worry too much...
          }
        }

        try
        {
          DbDesign kit = CadFramework.CurrentDesign.Design as DbDesign;
          // Filename and name change before the write, so UpdateTitle already shows the new name.
          kit[SysPropId.DesignFilename] = filename;
          kit[SysPropId.DesignName] = Path.GetFileNameWithoutExtension(filename);
          UpdateTitle();

          // write local file in canonical format
          Stream stream = File.Create(filename);
          StreamWriter sw = new StreamWriter(stream);
          StringBuilder sb = new StringBuilder(5000);
          CadFramework.Mapper.SendMessage("Cancel");
          var xml = new XElement("ElectronicDesign");
          if (kit != null)
          {
            kit.Serialize(xml);
          }
          // The whole XML is built as one string and written with a trailing newline.
          sb.Append(xml + Environment.NewLine);
          sw.Write(sb.ToString());
          sw.Flush();
          sw.Close();
          // Only the schematic controller is remapped after a save, and only when it is the
          // current one.
          if (CadFramework.CurrentController is SchController)
          {
            SchController schController = (SchController)CadFramework.CurrentController;
            schController.RemapData();
          }

          // Clearing all three flags makes the next idle pass drop the asterisk, and AskSaveDesign
          // stops prompting until the next edit.
          AppSchController.HasUndoChanged = false;
          AppPcbController.HasUndoChanged = false;
          AppBomController.HasUndoChanged = false;
          AddRecentFile(filename);

          var details = new Dictionary<string, string>();
          if (kit != null)
          {
            details.Add("ProjectGuid", kit.ProjectGuid.ToString());
            details.Add("Operation", "Save");
            details.Add("Source", projectExistsOnDisk ? "Existing" : "New");
            details.Add("TimeSpent", kit.TimeSinceLoaded.ToString(@"d\.hh\:mm\:ss"));
            details.Add("PartCount", kit.Schematic.PartList.Count.ToString());
          }
          // Edits comes from UndoCount, so it counts PCB and schematic undo frames only.
          details.Add("Edits", ((PcbAppClass)CadFramework.App).UndoCount.ToString());
          var ploadAnalyticsEndpoint = new AnalyticsEndpoint("Project", details);
        }
        catch
        {
          // The callers report the failure and keep the design marked as changed.
          throw;
        }
      }
    }
  }
}
