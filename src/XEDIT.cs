/*
 * Wraps an ActiveX text editor control as a plug-in for the robot model. Most properties and
 * methods go straight to the COM interface held in ocx, and the control's callbacks are turned
 * into .NET events. OnConnection ties the editor to the robot: it replays queued technology
 * packages, subscribes to operation-mode and interpreter program-state changes, loads the stored
 * configuration and registers the command items; OnDisconnection undoes this and saves the
 * configuration. The cached operation mode, the two interpreter states, the debug mode and the
 * control's edit mode decide which menu bar and softkey bar are used and which features are
 * enabled. Opening a file for full editing goes through OpenBuffer, which may first save or close
 * the current buffer; the file only becomes FullEditFileName when the control later reports that
 * the retrieve is complete.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn.XEditor;
using BelneVel.PlugIn.Editor;
using BelneVel.KRCModel.Elements;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Interpreter;
using BelneVel.PlugIn;

using PrimaryInterOp.xedit;
using BelneVel.AxWrapper;


namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// Registered as a hidden editor plug-in for the listed extensions and for the "*" entry. The
	/// ClsidAttribute GUID is the same value the second constructor passes to the wrapper base.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(true),
	BelneVel.PlugIn.PlugInPlacement(BelneVel.PlugIn.DispPlacement.Unspecified, DisplayMode = BelneVel.PlugIn.DispMode.Hidden),
	BelneVel.PlugIn.PlugInEditor(new string[]{"SRC", "SUB", "DAT", "INI", "LOG", "*"}, CanProgramCorrection=true, CanDebug=true),
	System.Windows.Forms.AxHost.ClsidAttribute("{6a298efa-145d-11cf-a7ed-0020af468f81}"),
	BelneVel.PlugIn.PlugInQuality(BelneVel.PlugIn.PlugInRole.BaseKr60)]
	public class XEDIT : AxWrapperBase, IXEditor, ITechPackages, IEditorDebug
	{
  #region domainvariables
    // Backing field for InitialProName; it changes only through that property's setter, so the
    // setter's transition rules always hold.
    string initialProName = string.Empty;
    // Only two transitions take effect. Empty to non-empty stores the name. Non-empty to empty
    // clears it and raises BufferClosed for the old name, in EditOnlyDirectMemory mode with
    // changed set to true. Replacing one non-empty name with another, say "A" with "B", is
    // ignored, so the first name stays until an empty name is assigned.
    string InitialProName
    { 
      get
      { 
        return initialProName;
      }
      set
      { 
        if ((InitialProName.Length > 0) && (value.Length == 0))
          {
            // The field is cleared before the event is raised, so handlers that read
            // InitialProName already see it empty, while the event itself still gets the old name.
            string currName = InitialProName;
            initialProName = string.Empty;

            RaiseBufferClosed(currName, EditModes.EditOnlyDirectMemory, true);
          }
        else if ((InitialProName.Length == 0) && (value.Length > 0))
          {
            initialProName = value;
          }
      }
    } 
   
    // COM interface of the hosted control, assigned in AttachInterfaces. Almost every member below
    // dereferences it; only SelectBuffer, GetBufferName and InitTechPack check it for null first.
    PrimaryInterOp.xedit._DXedit ocx;
    // Receives the control's event interface; it is created in CreateSink and attached through the
    // connection point cookie.
    AxEventMulticaster eventMulticaster;
    // Stored settings, loaded in OnConnection and saved in OnDisconnection. They are indexed by an
    // EditorState built from the user mode and the edit mode, and there is also a separate
    // RootConfig set.
    XEditConfigurations config;
    UserDialogs userDialogs;
    IRobot robot;
    // Last operation mode reported by ModeOperationChanged; menus, softkeys and most feature
    // enables are decided from it.
    OperationModes currentModeOp;

    // Last program states of the Go interpreter (0) and the Co interpreter (1), kept up to date by
    // the state-change handlers and by RefreshProStates.
    ProStates currentProState0, currentProState1;
    // Program name last reported through RaiseIPNameChanged; it is cleared when the Co interpreter
    // is reset.
    string currentProName = String.Empty;
    // Backing field of FullEditFileNameInternal; empty while no file is open for full editing.
    string fullEditFileName = String.Empty;
    // Name of a file just passed to OpenBufferEx. When the control later reports RetrieveComplete
    // for the same name, it becomes the full-edit file name. It is cleared on that report or on a
    // matching FileDlgComplete.
    string FileSomeoneWantToEdit = String.Empty;

    // Feature table created in InitializeCommands. It is null until then, which is why every
    // feature update first checks it.
    Features UsedFeatures;

    #endregion

    #region EditorVariables

    // Last edit mode announced through EditModeChanged. It starts as a cast of -1 rather than as
    // one of the modes named in this code, and it is compared with _EditMode before each
    // announcement.
    private EditModes currentEditMode = (EditModes)(-1);
    // Technology packages registered before the control exists; OnConnection sends them to the
    // control and then clears the list.
    private ArrayList techPackages = new ArrayList(10);

    #endregion

    #region constructor...

    // Parameterless constructor; the plug-in starts hidden, with the command bar mode value 512.
    public XEDIT():this(DispMode.Hidden, (CmdBarMode)512)
		{
		}
      
    // Hands the control's CLSID string, the display state and the command bar mode to the wrapper
    // base.
    public XEDIT(DispMode displayState, CmdBarMode commandBarMode) : base("6a298efa-145d-11cf-a7ed-0020af468f81",displayState,commandBarMode)
		{
      }

    #endregion

    #region overrides

    // Order matters here: robot, dialogs and configuration must exist before the subscriptions and
    // SetConfiguration, and the feature table made by InitializeCommands must exist before
    // UpdateCommandStates can set any enable flag.
    protected override void OnConnection()
    {
      base.OnConnection();

      // Lets the static message helper send its messages through this model.
      MessageHelper.krcModel = krcModel;
      
      robot = (IRobot)((IServiceProvider)krcModel).GetService(typeof(IRobot));
      userDialogs = new UserDialogs(this);

      // Restores the configuration that OnDisconnection serialized for this plug-in.
      config = (XEditConfigurations)krcModel.Persistence.Deserialize(this, typeof(XEditConfigurations));

      // Sends the packages that InitTechPack queued while ocx was still null, then empties the
      // queue so they are not sent twice.
      for (int i = 0; i < techPackages.Count; i++)
      {
      	TechPackageItem tpi = (TechPackageItem)techPackages[i];
        ocx.InitTechPack(tpi.Name, ref tpi.Parameter);
      }
      techPackages.Clear();

      // These handlers are removed in OnDisconnection with new delegates of the same target and
      // method; delegate equality makes those removals match.
      robot.ModeOperationChanged += new ModeOperationChangedEventHandler(OnModeOPChanged);
      robot.Interpreters[InterpreterTypes.GoInterpreter].ProgramStateChanged += new ProgramStateChangedEventHandler(OnProgramState0Changed);
		  robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramStateChanged += new ProgramStateChangedEventHandler(OnProgramState1Changed);

      // Pushes the stored view settings for the current user mode and edit mode into the control.
      SetConfiguration();
      // Publishes this editor as the model's ITechPackages service.
      krcModel.AddService(typeof(ITechPackages), this);

      InitializeCommands();
      UpdateCommandStates();
    }

    // Closes the active buffer without saving, detaches from the robot events and saves the
    // configuration before the base class ends the connection.
    protected override void OnDisconnection()
    {
      CloseBuffer(false);
      robot.ModeOperationChanged -= new ModeOperationChangedEventHandler(OnModeOPChanged);
      robot.Interpreters[InterpreterTypes.GoInterpreter].ProgramStateChanged -= new ProgramStateChangedEventHandler(OnProgramState0Changed);
      robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramStateChanged -= new ProgramStateChangedEventHandler(OnProgramState1Changed);

      krcModel.Persistence.Serialize(this, config);
      base.OnDisconnection();
    }

    // Applies the config set for the current user mode and edit mode through the protected
    // setters. These write to the control and update the feature check marks, but unlike the
    // public setters they do not write back into the configuration.
    private void SetConfiguration()
    {
      XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];

     _LineBreak = set.LineWrap;
    _ShowDEFLine = set.ShowDEFLine;
    // The configuration stores the positive ShowDetails flag, while the control stores its
    // inverse, LimitedVisibility.
    _LimitedVisibility = !set.ShowDetails;
    _EnableBlockFunktions = set.EnableBlockFunktions;
    _DisplayStatusBar = set.DisplayStatusBar;
    _ShowLineNumbers = set.ShowLineNumbers;
    _ShowSeparatorLines = set.ShowSeparatorLines;
    _UseIPAsLineNumber = set.UseIPAsLineNumber;
    _BackGroundBitmapName = set.BackGroundBitmap;
    }

    // A user-mode change selects a different config set, so the settings are applied again.
    protected override void OnUserModeChanged(object sender, EventArgs ea)
    { 
      base.OnUserModeChanged(sender, ea);
      SetConfiguration();
    }

    // Stores the new mode first, because the menu bar, the softkey bar request and the command
    // states that follow all read currentModeOp.
    void OnModeOPChanged(object sender, ModeOperationChangedEventArgs e)
    {
      currentModeOp = e.NewModeOp;
      SetMenuBar(BuildMenuBar());
      IWantANewSoftkeybarNow();
      UpdateCommandStates();
    }

    // The details and DEF-line toggles are disabled in Ext mode and enabled in every other mode.
    private void SetEnableViewDetailCommand()
    {
    	bool enabled = currentModeOp != OperationModes.Ext;
    	if (UsedFeatures != null)
    	{
    	   UsedFeatures[Features.Name.ToggleShowDetails].Enabled = enabled;
    	   UsedFeatures[Features.Name.ToggleShowDefinitionLine].Enabled = enabled;
    	}
    }

    // Moving the marker to the cursor is allowed only in T1 and T2.
    private void SetEnableMarker2CursorCommand()
    {
      bool enable = false;
      if ((currentModeOp == OperationModes.T1) || (currentModeOp == OperationModes.T2))
      {
        enable = true;
      }
      if (UsedFeatures != null)
      {
        UsedFeatures[Features.Name.MoveMarkerToCursor].Enabled = enable;
      }
    }

    // Only stores the Go interpreter state; menus and commands are refreshed by the Co interpreter
    // handler.
    void OnProgramState0Changed(object sender, ProgramStateChangedEventArgs e)
    {
      currentProState0 = e.NewProState;
    }

    // A reset of the Co interpreter ends debugging and forgets the program name. Every change then
    // rebuilds the menu bar, re-evaluates the commands and hides the editor if no buffer is left.
    void OnProgramState1Changed(object sender, ProgramStateChangedEventArgs e)
    {
      currentProState1 = e.NewProState;
      if (currentProState1 == ProStates.Resetted)
      {
        DebugMode = DebugModes.NoDebug;
        currentProName = String.Empty;
      }
      SetMenuBar(BuildMenuBar());
      UpdateCommandStates();
      HideIfNothingToDisplay();
    }

    #endregion

		#region Abstracts

    protected override void _InitOCX()
		{
      ocx.InitOCX();
		}

		protected override void _ExitOCX()
		{
      ocx.ExitOCX();
		}

    protected override short _ModulProc(short procID, string parameterList)
		{
      return ocx.ModulProc(procID, parameterList);
    }

		// Only index -1 is passed on to the control; every other index is ignored.
		protected override void _IncParam(short nIndex, bool bPlus, short nStep)
		{
			if (nIndex == -1)
			{
        ocx.IncParam(bPlus, nStep);
			}
		}

		// Empty overrides: nothing is done for these notifications.
		protected override void _NewConDB()
		{}

		protected override void _NewLanguage()
		{}

		// Makes a hidden plug-in sizeable before showing it, but only when the control holds at
		// least one buffer. The menu bar is rebuilt so that it matches the current state.
		public override void Show(object[] parameter)
		{
      if ((NumberOfBuffers > 0) && (thisPlugInDisplay.DisplayMode == DispMode.Hidden))
      {
        thisPlugInDisplay.DisplayMode = DispMode.SizeableInPlugInArea;
      }
      SetMenuBar(BuildMenuBar());
      base.Show(parameter);
    }

    // Connects the event multicaster to the control's _DXeditEvents connection point; DetachSink
    // disconnects the same cookie.
    protected override void CreateSink()
    {
      eventMulticaster = new AxEventMulticaster(this);
      cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(_DXeditEvents));
    }

		protected override void DetachSink()
		{
			cookie.Disconnect();
    }

		// Must run before ocx is used; the wrapper base supplies the control object.
		protected override void AttachInterfaces()
		{
      ocx = (PrimaryInterOp.xedit._DXedit) GetOcx();
    }

    // For this plug-in's own module, the requested bar name is replaced according to state, except
    // for names ending in DLG. Example: with a program selected and debugging on, "SKB_READONLY"
    // becomes "SKB_READONLY_SEL". With no program or no debugging, a data file in the active
    // buffer gives "SKB_DATFILE", a text file gives "SKB_ASCII_TEXT", and other file types keep
    // the requested name.
    protected override void SetSoftKeyBar(string module, string name)
    { 
      if (thisPlugIn.ModuleName == module)
      {

        if (currentModeOp == OperationModes.Ext)
        { 
          // Ext mode ignores the requested name: the full Ext bar is used unless the control is in
          // EditOnlyDirectMemory mode.
          name = (_EditMode != EditModes.EditOnlyDirectMemory) ? "SKB_FULL_EXT" : "SKB_EXT";
        }
        else if (!name.EndsWith("DLG"))
        {
          if ((currentProState1 != ProStates.Resetted) && (DebugMode != DebugModes.NoDebug))
            {
              if (name.StartsWith("SKB_READONLY")) name += "_SEL";
            } 
          else
            {
              // GetKernName(-1) returns the name of the active buffer, and its file type picks the
              // bar.
              switch (EditorFile.GetFileType(ocx.GetKernName(-1)))
              {
                case EditorFile.FileType.Data:
                  name = "SKB_DATFILE";
                  break;
                case EditorFile.FileType.Text:
                  name = "SKB_ASCII_TEXT";
                  break;
                default:
                  break;
              }
          }
        }
      }
      else if (name.Length == 0)
      {
       // Another module that requests no bar name gets the empty standard bar instead.
       module = "STANDARD";
       name = "sklEMPTY";
      }
      base.SetSoftKeyBar(module, name);

      // The new bar is only pushed to the screen while the editor is visible and holds the focus.
      if (Visible && ContainsFocus)
      {
      	RaiseShowRequest(true);
      }
    }

    // Makes the base class's parameterless show request available to other classes in this
    // assembly and to subclasses.
    internal protected void RaiseShowRequest()
    {
      base.RaiseShowRequest();        
    }
    #endregion

    #region Befehle
    // Log level and user mode pass straight through to the control.
    protected override short _LogLevel
    {
      get { return ocx.LogLevel; }
      set { ocx.LogLevel = value; }
    }

    // Repaints after the color changes; Invalidate(true) includes the child controls.
    protected override uint _BackColor
    {
      get { return ocx.BackColor; }
      set 
      { 
        ocx.BackColor = value; 
        Invalidate(true);
      }
    }

    protected override short _UserMode
    {
      get { return ocx.UserMode; }
      set { ocx.UserMode = value; }
    }

    // Reports a default width of 0 to the base class.
    protected override int _DefaultWidth 
    { 
      get 
      { 
        return 0;
      } 
    }


    #endregion

    #region Ereignisse

    // Each event below keeps its handlers in a private delegate field, so the internal Raise
    // methods can test that field for null and call it directly.
    private LineSelectChangedEventHandler lineSelectChangedEvent;
    public event LineSelectChangedEventHandler LineSelectChanged
    {
      add { lineSelectChangedEvent += value; }
      remove { lineSelectChangedEvent -= value; }
    }

    private InsertLineProblemEventHandler insertLineProblemEvent;
    public event InsertLineProblemEventHandler InsertLineProblem
    {
      add { insertLineProblemEvent += value; }
      remove { insertLineProblemEvent -= value; }
    }

    private DeleteLineProblemEventHandler deleteLineProblemEvent;
    public event DeleteLineProblemEventHandler DeleteLineProblem
    {
      add { deleteLineProblemEvent += value; }
      remove { deleteLineProblemEvent -= value; }
    }

    private ChangeLineProblemEventHandler changeLineProblemEvent;
    public event ChangeLineProblemEventHandler ChangeLineProblem
    {
      add { changeLineProblemEvent += value; }
      remove { changeLineProblemEvent -= value; }
    }

    private ActiveBufferChangedEventHandler activeBufferChangedEvent;
    public event ActiveBufferChangedEventHandler ActiveBufferChanged
    {
      add { activeBufferChangedEvent += value; }
      remove { activeBufferChangedEvent -= value; }
    }

    private DoAutoLoadEventHandler doAutoLoadEvent;
    public event DoAutoLoadEventHandler DoAutoLoad
    {
      add { doAutoLoadEvent += value; }
      remove { doAutoLoadEvent -= value; }
    }

    private DisableStartProblemEventHandler disableStartProblemEvent;
    public event DisableStartProblemEventHandler DisableStartProblem
    {
      add { disableStartProblemEvent += value; }
      remove { disableStartProblemEvent -= value; }
    }

    private TransferCompleteExEventHandler transferCompleteExEvent;
    public event TransferCompleteExEventHandler TransferCompleteEx
    {
      add { transferCompleteExEvent += value; }
      remove { transferCompleteExEvent -= value; }
    }

    private FileNotLoadedEventHandler fileNotLoadedEvent;
    public event FileNotLoadedEventHandler FileNotLoaded
    {
      add { fileNotLoadedEvent += value; }
      remove { fileNotLoadedEvent -= value; }
    }

    private MarkerSet2SatzEventHandler markerSet2SatzEvent;
    public event MarkerSet2SatzEventHandler MarkerSet2Satz
    {
      add { markerSet2SatzEvent += value; }
      remove { markerSet2SatzEvent -= value; }
    }

    private IPNameChangedEventHandler ipNameChangedEvent;
    public event IPNameChangedEventHandler IPNameChanged
    {
      add { ipNameChangedEvent += value; }
      remove { ipNameChangedEvent -= value; }
    }

    private IPChangedEventHandler ipChangedEvent;
    public event IPChangedEventHandler IPChanged
    {
      add { ipChangedEvent += value; }
      remove { ipChangedEvent -= value; }
    }

    private ReplaceBufferEventHandler replaceBufferEvent;
    public event ReplaceBufferEventHandler ReplaceBuffer
    {
      add { replaceBufferEvent += value; }
      remove { replaceBufferEvent -= value; }
    }

    private LineChangedEventHandler lineChangedEvent;
    public event LineChangedEventHandler LineChanged
    {
      add { lineChangedEvent += value; }
      remove { lineChangedEvent -= value; }
    }
    #endregion

    #region Properties...
    // Each color pair converts between the control's OLE color value and System.Drawing.Color in
    // the protected virtual member. The public property only forwards to it, so a subclass can
    // change the conversion.
    [
      DispId(2), ComAliasName("System.UInt32"),       //Kanten- und Textfarben
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _StandardColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.StandardColor);
      }
      set 
      { 
        ocx.StandardColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color StandardColor
    {
      get
      {
        return this._StandardColor;
      }
      set
      {
        this._StandardColor = value;
      }
    }


    [
      DispId(3), ComAliasName("System.UInt32"),       //Zeilenfarbe eines eingeklappten Parents
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _FoldColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.FoldColor);
      }
      set 
      { 
        ocx.FoldColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color FoldColor
    {
      get
      {
        return this._FoldColor;
      }
      set
      {
        this._FoldColor = value;
      }
    }

    [
      DispId(4), ComAliasName("System.UInt32"),       //Zeilenfarbe eines geklappten Parents
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _OpenFoldColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.OpenFoldColor);
      }
      set 
      { 
        ocx.OpenFoldColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color OpenFoldColor
    {
      get
      {
        return this._OpenFoldColor;
      }
      set
      {
        this._OpenFoldColor = value;
      }
    }

    [
      DispId(5), ComAliasName("System.UInt32"),       //Zeilenfarbe im eingeklappten Zustand
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _InFoldColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.InFoldColor);
      }
      set 
      { 
        ocx.InFoldColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color InFoldColor
    {
      get
      {
        return this._InFoldColor;
      }
      set
      {
        this._InFoldColor = value;
      }
    }

    [
      DispId(6), ComAliasName("System.UInt32"),       //Zeilenfarbe eines eingeklappten Child_Parents
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _ChildFoldColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.ChildFoldColor);
      }
      set 
      { 
        ocx.ChildFoldColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color ChildFoldColor
    {
      get
      {
        return this._ChildFoldColor;
      }
      set
      {
        this._ChildFoldColor = value;
      }
    }

    [
      DispId(7), ComAliasName("System.UInt32"),       //Zeilenfarbe eines geklappten Child_Parents
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _OpenChildFoldColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.OpenChildFoldColor);
      }
      set 
      { 
        ocx.OpenChildFoldColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color OpenChildFoldColor
    {
      get
      {
        return this._OpenChildFoldColor;
      }
      set
      {
        this._OpenChildFoldColor = value;
      }
    }

    [
      DispId(8), ComAliasName("System.UInt32"),
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _CursorBackColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.CursorBackColor);
      }
      set 
      { 
        ocx.CursorBackColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color CursorBackColor
    {
      get
      {
        return this._CursorBackColor;
      }
      set
      {
        this._CursorBackColor = value;
      }
    }

    [
      DispId(11), ComAliasName("System.UInt32"),       //Markerfarbe bei auf dem Cursor liegendem Marker
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _CursorAndMarkerColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.CursorAndMarkerColor);
      }
      set 
      { 
        ocx.CursorAndMarkerColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color CursorAndMarkerColor
    {
      get
      {
        return this._CursorAndMarkerColor;
      }
      set
      {
        this._CursorAndMarkerColor = value;
      }
    }

    [
      DispId(1), ComAliasName("System.UInt32"),       //Markerfarbe
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    ]
    protected virtual Color _MarkerColor
    {
      get 
      {
        return AxHost.GetColorFromOleColor(ocx.MarkerColor);
      }
      set 
      { 
        ocx.MarkerColor = AxHost.GetOleColorFromColor(value);
      }
    }

    public Color MarkerColor
    {
      get
      {
        return this._MarkerColor;
      }
      set
      {
        this._MarkerColor = value;
      }
    }
    #endregion

    #region Commands

		#region ShowDEFLine
		// Flips the DEF-line display. Like the other Toggel handlers, it goes through the public
		// property, so the change is also stored in the configuration.
		void ToggelShowDefline(object[] arguments)
    {
      ShowDEFLine = !ShowDEFLine;
    }

    // The control is written first, and the check mark then reads the value back from it, so the
    // mark shows what the control accepted.
    protected bool _ShowDEFLine
    {
      get { return ocx.DEFVisible; }
      set 
      { 
        ocx.DEFVisible = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleShowDefinitionLine].Checked = ocx.DEFVisible;
        }
      } 
    }

    // Unlike the other view settings, this one is stored in the RootConfig set rather than in the
    // set for the current user mode and edit mode. It is written only when it differs.
    public bool ShowDEFLine
    { 
      get { return _ShowDEFLine; }
      set 
      { 
        _ShowDEFLine = value;
        XEditConfigSet set = config.RootConfig;
        if (set.ShowDEFLine != value) set.ShowDEFLine = value;
      }
    }
		#endregion

		#region EnableBlockFunktions
		void ToggelEnableBlockFunktions(object[] arguments)
    {
      EnableBlockFunktions = !EnableBlockFunktions;
    }

    // The getter reads the control, but the setter never writes ocx itself. SetEnableBlockCommands
    // stores the final value in the control, and the check mark then reads it, so these two steps
    // must stay in this order.
    protected bool _EnableBlockFunktions
    {
      get { return ocx.EnableBlockFunktions; }
      set 
      { 
        SetEnableBlockCommands(value);
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleEnableBlockfunctions].Checked = ocx.EnableBlockFunktions;
        }  
      } 
    }

    // The value is stored in the current config set before it is applied; SetEnableBlockCommands
    // without arguments later reads that stored flag.
    public bool EnableBlockFunktions
    { 
      get { return _EnableBlockFunktions; }
      set 
      { 
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        set.EnableBlockFunktions = value;
        _EnableBlockFunktions = value;
      }
    }
		#endregion

		#region LimitedVisibility
		// Inverting LimitedVisibility switches the details on or off.
		void ToggelShowDetails(object[] arguments)
    {
      LimitedVisibility = !LimitedVisibility;
    }

    protected bool _LimitedVisibility
    {
      get { return ocx.LimitedVisibility; }
      set 
      { 
        ocx.LimitedVisibility = value;
        if (UsedFeatures != null)
        {
          // The feature is named after showing details, so its check mark is the inverse of
          // LimitedVisibility.
          UsedFeatures[Features.Name.ToggleShowDetails].Checked = !ocx.LimitedVisibility;
        }  
      } 
    }

    // The config keeps ShowDetails as the inverse of this property. When the two are equal they
    // are out of step, so ShowDetails is set to the inverse. Example: value true (details hidden)
    // with ShowDetails true stores false.
    public bool LimitedVisibility
    { 
      get { return _LimitedVisibility; }
      set 
      { 
        _LimitedVisibility = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.ShowDetails == value) set.ShowDetails = !value;
      }
    }
		#endregion

		#region ShowSeparatorLines
		void ToggelShowSeparatorLines(object[] arguments)
    {
      ShowSeparatorLines = !ShowSeparatorLines;
    }

    protected bool _ShowSeparatorLines
    {
      get { return ocx.DrawSeparatorLines; }
      set 
      { 
        ocx.DrawSeparatorLines = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleShowSeparatorLines].Checked = ocx.DrawSeparatorLines;
        }      
     } 
    }

    public bool ShowSeparatorLines
    { 
      get { return _ShowSeparatorLines; }
      set 
      { 
        _ShowSeparatorLines = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.ShowSeparatorLines != value) set.ShowSeparatorLines = value;
      }
    }
		#endregion

		#region UseIPAsLineNumber
		void ToggelUseIPAsLineNumber(object[] arguments)
    {
      UseIPAsLineNumber = !UseIPAsLineNumber;
    }

    // The control's property for this setting is DisplaySatznummern; the check mark follows the
    // value read back from it.
    protected bool _UseIPAsLineNumber
    {
      get { return ocx.DisplaySatznummern; }
      set 
      { 
        ocx.DisplaySatznummern = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleUseInstructionPointerAsLineNumber].Checked = ocx.DisplaySatznummern;
        }     
      } 
    }

    public bool UseIPAsLineNumber
    { 
      get { return _UseIPAsLineNumber; }
      set 
      { 
        _UseIPAsLineNumber = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.UseIPAsLineNumber != value) set.UseIPAsLineNumber = value;
      }
    }
		#endregion

		#region DisplayStatusBar
		void ToggelDisplayStatusBar(object[] arguments)
    {
      DisplayStatusBar = !DisplayStatusBar;
    }

    protected bool _DisplayStatusBar
    {
      get { return ocx.DisplayStatusBar; }
      set 
      {
        ocx.DisplayStatusBar = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleDisplayStatusBar].Checked = ocx.DisplayStatusBar;
        } 
      }  
    }

    public bool DisplayStatusBar
    { 
      get { return _DisplayStatusBar; }
      set 
      { 
        _DisplayStatusBar = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.DisplayStatusBar != value) set.DisplayStatusBar = value;
      }
    }
		#endregion

		#region LineBreak
		void ToggelLineWrap(object[] arguments)
    {
      LineBreak = !LineBreak;
    }

    protected bool _LineBreak
    {
      get { return ocx.LineBreak; }
      set 
      { 
        ocx.LineBreak = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleLineWrap].Checked = ocx.LineBreak;
        } 
      } 
    }

    // Stored in the config set under the name LineWrap.
    public bool LineBreak
    { 
      get { return _LineBreak; }
      set 
      { 
        _LineBreak = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        {
          if (set.LineWrap != value) set.LineWrap = value;
        }
      }
    }
		#endregion

		#region ShowLineNumbers
		void ToggelShowLineNumbers(object[] arguments)
    {
      ShowLineNumbers = !ShowLineNumbers;
    }

    protected bool _ShowLineNumbers
    {
      get { return ocx.LineNumbers; }
      set 
      { 
        ocx.LineNumbers = value;
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ToggleShowLineNumbers].Checked = ocx.LineNumbers;
        } 
      } 
    }

    public bool ShowLineNumbers
    { 
      get { return _ShowLineNumbers; }
      set 
      {
        _ShowLineNumbers = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.ShowLineNumbers != value) set.ShowLineNumbers = value;
      }
    }
		#endregion

		#region background bitmap

    // The background bitmap has no feature check mark; only the control and the config set are
    // updated.
    protected string _BackGroundBitmapName
    { 
      get { return ocx.BackGroundBitmapName; }
      set 
      {
        ocx.BackGroundBitmapName = value;
      }
    }

    public string BackGroundBitmapName
    { 
      get { return _BackGroundBitmapName; }
      set 
      { 
        _BackGroundBitmapName = value;
        XEditConfigSet set = config[new EditorState(krcModel.UserMode, _EditMode)];
        if (set.BackGroundBitmap != value) set.BackGroundBitmap = value;
      }
    }
		#endregion

    public bool BufferModified	{ get { return ocx.BufferModified; } }
    // Returns the name of the active buffer (index -1), or an empty string when the control has no
    // buffers.
    public string BufferName
    {
      get 
      {
        if (NumberOfBuffers > 0)
        {
          return GetBufferName(-1);
        }
        return string.Empty;
      }
    }
    // The setter throws a KRCException before anything is written when OnlineOptimization is
    // requested but CanOnlineOptimization is false. OnlineOptimizationChanged is raised only when
    // entering or leaving that mode. The file handler feature is updated on every assignment, even
    // an unchanged one, and is disabled only during OnlineOptimization.
    public DebugModes DebugMode
    {
      get { return (DebugModes)ocx.ExDebug; }
      set 
      {
        DebugModes oldValue = (DebugModes)ocx.ExDebug;
        if (oldValue != value)
        {
          if ((value == DebugModes.OnlineOptimization) && (!CanOnlineOptimization))
          {
            throw new KRCException(MessageHelper.CreateInfo(Messages.InvalidModeForOnlineOpt));
          }
          ocx.ExDebug = (short)value;
          if ((oldValue == DebugModes.OnlineOptimization) || (value == DebugModes.OnlineOptimization))
          {
            RaiseOnlineOptimizationChanged();
          }
        }
        if (UsedFeatures != null)
        {
          UsedFeatures[Features.Name.ShowFileHandler].Enabled = (value != DebugModes.OnlineOptimization);
        }
      }
    }
	  public bool SearchOnlyVisibleLines	
    {
      get { return ocx.SearchOnlyVisibleLines; }
      set { ocx.SearchOnlyVisibleLines = value; }
    }
    public short NumberOfReplacements	{ get { return ocx.NumberOfReplacements; } }
	  public short CursorIPLine
    {
      get { return ocx.CursorIPLine;  }
      set { ocx.CursorIPLine = value; }
    }
	  public void FlushLineBuffer() { ocx.FlushLineBuffer(); }
    public string LineContents
    {
      get { return ocx.LineContents; }
      set { ocx.LineContents = value; }
    }
	  public bool Folded
    {
      get { return ocx.Folded; }
      set { ocx.Folded = value; }
    }
    public short NumberOfBuffers	{ get { return ocx.NumberOfBuffers; } }
    public bool TextSelected
    {
      get { return ocx.TextSelected; }
      set { ocx.TextSelected = value; }
    }
	  public string LastLineContents
    {
      get { return ocx.LastLineContents; }
      set { ocx.LastLineContents = value; }
    }
	  public short CursorLine
    {
      get { return ocx.CursorLine;  }
      set { ocx.CursorLine = value; }
    }
    public short CursorColumn 
    {
      get { return ocx.CursorColumn;  }
      set { ocx.CursorColumn = value; }
    }
	  public short InstrPointer
    {
      get { return ocx.InstrPointer;  }
      set { ocx.InstrPointer = value; }
    }
	  public string InstrLine
    {
      get { return ocx.InstrLine;  }
      set { ocx.InstrLine = value; }
    }
    // The control returns an object that is cast to a string array; the cast throws if it is
    // anything else.
    public string[] SelectedLines	{ get { return (string[])ocx.SelectedLines; } }
    public void IWantANewSoftkeybarNow() { ocx.IWantANewSoftkeybarNow(); }
    public bool Marker2Cursor() { return ocx.Marker2Cursor(); }
	  public bool RemoveSelection() { return ocx.RemoveSelection(); }
	  public bool ExtendSelection(short line) { return ocx.ExtendSelection(line); }
	  public bool StartSelection(short line) { return ocx.StartSelection(line); }
	  public bool CloseParent() { return ocx.CloseParent(); }
	  // Looks up a buffer number by the file name the control uses for that buffer.
	  public short GetBufferNummerByName(string name) { return ocx.GetNummerByKernName(name); }
    public short IP2LineNumber(short iP) 	{ return ocx.IP2LineNumber(iP); }
	  public bool Jump2Marker() { return ocx.Jump2Marker(); }
    public short SetInstrPtr(short nr) { return ocx.SetInstrPtr(nr); }
    public void UnFoldAll(bool foldThem) { ocx.UnFoldAll(foldThem); }
	  public bool InsertLineOrDescr(string text) { return ocx.InsertLineOrDescr(text); }
	  public bool DeleteLineOrDescr() { return ocx.DeleteLineOrDescr(); }
	  // The control's out parameter is routed through the ref argument, so whatever text held
	  // before is overwritten.
	  public short GetLineOrDescr(ref string text) { return ocx.GetLineOrDescr(out text); }
	  public bool SetMarker(bool showIt, short record) { return ocx.SetMarker(showIt, record); }
	  public bool EditDelete() { return ocx.EditDelete(); }
	  public bool EditPaste() { return ocx.EditPaste(); }
	  public bool EditCut() { return ocx.EditCut(); }
	  public bool EditCopy() { return ocx.EditCopy(); }
	  // Returns false instead of throwing when the control is not yet attached; GetBufferName
	  // likewise returns an empty string.
	  public bool SelectBuffer(string name) { return ((ocx != null) && ocx.SelectBufferByKernName(name)); }
	  public bool SelectBuffer(short bufferNumber) { return ((ocx != null) && ocx.SelectBufferByNumber(bufferNumber)); }
	  public string GetBufferName(short number) { return (ocx != null) ? ocx.GetKernName(number) : String.Empty; }
	  public bool FindNext(string findThis) { return ocx.FindNext(findThis); }
	  public bool CloseFindForm() { return ocx.CloseFindForm(); }
    public void DisplayFindForm() { ocx.DisplayFindForm(); }
    public void UnFoldAllParentsAndChilds(bool foldThem, bool foldChilds) { ocx.UnFoldAllParentsAndChilds(foldThem, foldChilds); }
    public bool ReplaceAll() { return ocx.ReplaceAll(); }
    public bool ReplaceNext() { return ocx.ReplaceNext(); }
    public bool CloseReplaceForm() { return ocx.CloseReplaceForm(); }
    public void DisplayReplaceForm() { ocx.DisplayReplaceForm(); }
    public bool IsLinked(string fileName) { return ocx.IsLinked(fileName); }
    // MarkedLines and OpendLinesOnly are cleared before the call, so the control never receives
    // those two flags. They only steer the dialog choice in the PrintBuffer and PrintFiles
    // commands.
    public bool PrintFile(PrintFlags flags) 
    { 
      flags &= ~(PrintFlags.MarkedLines | PrintFlags.OpendLinesOnly);
      return ocx.PrintFile((short)flags); 
    }

    public short PrintFiles(String[] fileNames, PrintFlags flags) 
    {
      flags &= ~(PrintFlags.MarkedLines | PrintFlags.OpendLinesOnly);
      // The names are joined with semicolons into one string, e.g. {"A.SRC","B.DAT"} becomes
      // "A.SRC;B.DAT", the same form that the string overload passes on unchanged.
      return ocx.PrintFiles(String.Join(";", fileNames), (short)flags); 
    }
    public short PrintFiles(String fileNames, PrintFlags flags) 
    {
      flags &= ~(PrintFlags.MarkedLines | PrintFlags.OpendLinesOnly);
      return ocx.PrintFiles(fileNames, (short)flags); 
    }

    // Creates a new file in the control and unhides the plug-in if that leaves at least one
    // buffer.
    public bool NewFile()
    { 
        bool val = ocx.NewFile();
        if ((NumberOfBuffers > 0) && (thisPlugInDisplay.DisplayMode == DispMode.Hidden))
           {
              thisPlugInDisplay.DisplayMode = DispMode.SizeableInPlugInArea;
           }
        return val; 
    }

    #region OpenBuffer Methods

    // Opens with both cursor arguments set to -1, which the later checks treat as keeping the
    // cursor where it is, and with no open mode.
    public void OpenBuffer(string strFullName, EditModes editMode)
    {
      OpenBuffer(strFullName, editMode, -1, -1, OpenModes.None);
    }

    // If a full-edit file is open, it is selected first. A different requested file goes through
    // CloseBuffer(oba), which closes, saves or asks first and then opens oba. The same file only
    // gets its cursor moved and is shown.
    public void OpenBuffer(string strFullName, EditModes editMode, short nCursorSatz, short nCursorColumn, OpenModes mode)
    {
      // Hides the plug-in first if no buffer is open.
      DeleteUnusedBuffers();
      OpenBufferArgs oba = new OpenBufferArgs(strFullName, editMode, nCursorSatz, nCursorColumn, mode);
      if (FullEditFileName.Length != 0)
      {
        SelectBuffer(FullEditFileName);
        if (EditorFile.CompareKRCFileName(strFullName, FullEditFileName) != 0)
        {
          CloseBuffer(oba);
          return;
        }
        // A column of 0 or more and a line above 0 are applied; -1 leaves that part of the cursor
        // unchanged.
        if (oba.CursorColumn >= 0) CursorColumn = oba.CursorColumn;
        if (oba.CursorSatz > 0) CursorLine = oba.CursorSatz;
        RaiseShowRequest();
      }
      else
      {
        OpenBuffer(oba);
      }
    }

    // BufferOpening handlers may change the edit mode and open mode. The checks below still read
    // the requested oba.EditMode, but they act on the possibly changed copies.
    internal void OpenBuffer(OpenBufferArgs oba)
    {
      OpenModes oModeP = oba.OpenMode;
      EditModes eModeP = oba.EditMode;
      RaiseBufferOpening(oba.FullName, ref eModeP, oba.CursorSatz, oba.CursorColumn, ref oModeP);
      // A file linked into the Go interpreter's program gets open mode 355 and CanEdit when all of
      // these hold: no handler chose an open mode, the operation mode is T1, T2 or Auto, the Co
      // interpreter is reset and the Go interpreter is not.
      if (oba.EditMode == EditModes.CanEdit || oba.EditMode == EditModes.ReadOnly)
      {
        if (oModeP == OpenModes.None)
        {
          if (currentModeOp == OperationModes.T1 || currentModeOp == OperationModes.T2 || currentModeOp == OperationModes.Auto)
          {
            if (currentProState1 == ProStates.Resetted && currentProState0 != ProStates.Resetted)
            {
              if (IsFileLinked(oba.FullName, InterpreterTypes.GoInterpreter))
              {
                oModeP = (OpenModes)355;
                eModeP = EditModes.CanEdit;
              }
            }
          }
        }
      }
      // An EditOnlyDirectMemory request for the buffer that is already active reopens nothing. The
      // buffer is selected, debugging is set to ReadOnly if it was off, the cursor is moved and
      // the editor is shown.
      if (oba.EditMode == EditModes.EditOnlyDirectMemory)
      {
        if (EditorFile.CompareKRCFileName(BufferName, oba.FullName) == 0)
        {
          SelectBuffer(oba.FullName);
          if (DebugMode == DebugModes.NoDebug)
          {
            DebugMode = DebugModes.ReadOnly;
          }
          if (oba.CursorColumn >= 0)
          {
            CursorColumn = oba.CursorColumn;
          }
          if (oba.CursorSatz > 0)
          {
            CursorLine = oba.CursorSatz;
          }
          if (!Visible)
          {
            RaiseShowRequest();
          }
          return;
        }
      }
      // Every other open ends debugging first.
      DebugMode = DebugModes.NoDebug;
      if (eModeP == EditModes.EditOnlyDirectMemory || eModeP == EditModes.ReadOnly)
      {
        // Tells the user the file can't be edited when it will open in EditOnlyDirectMemory or
        // ReadOnly mode; the open still goes ahead.
        MessageHelper.SendInfo(BofMessages.FileCannotBeEdited);
      }
      short bufferNumber = ocx.OpenBufferEx(oba.FullName, (int)eModeP, oba.CursorSatz, oba.CursorColumn, (int)oModeP);
      // Only a return value of 1 unhides the plug-in and records the file as pending.
      // RaiseTransferCompleteEx turns it into the full-edit file on RetrieveComplete.
      if (bufferNumber == 1)
      {
        if (thisPlugInDisplay.DisplayMode == DispMode.Hidden)
        {
          thisPlugInDisplay.DisplayMode = DispMode.SizeableInPlugInArea;
        }
        FileSomeoneWantToEdit = oba.FullName;
      }
    }

    // Checks each entry of the interpreter's link list with CompareKRCFileName; an empty list
    // gives false.
    private bool IsFileLinked(string fullName, InterpreterTypes type)
    {
      string[] linkList = robot.Interpreters[type].LinkList;
      foreach (string linkedFilename in linkList)
      {
        if (EditorFile.CompareKRCFileName(linkedFilename, fullName) == 0) return true;
      }
      return false;
    }
    
    // Three cases. First, an open full-edit buffer outside EditOnlyDirectMemory that is modified
    // and whose data list may be modified: an info message is sent and the buffer is saved without
    // a dialog. Second, such a buffer that is modified otherwise: the user is asked, and oba is
    // passed along with the question. Third, everything else: the active buffer is closed without
    // saving. After the first and third cases the program states are reread and oba, if given, is
    // opened.
    private void CloseBuffer(OpenBufferArgs oba)
    {
      if (FullEditFileName.Length > 0 && _EditMode != EditModes.EditOnlyDirectMemory && BufferModified && ocx.DataListPossiblyModified)
      {
        MessageHelper.SendInfo(BofMessages.SaveDialogSuppressed);
        CloseBuffer(true);
        // Rereads the interpreter states, so that the following OpenBuffer(oba) decides on current
        // values.
        RefreshProStates();
        if (oba != null) OpenBuffer(oba);
      }
      else if (FullEditFileName.Length > 0 && _EditMode != EditModes.EditOnlyDirectMemory && BufferModified)
      {
        userDialogs.ConfirmFileChanges(ocx.GetKernName(-1), oba);
      }
      else
      {
        CloseBuffer(false);
        RefreshProStates();
        if (oba != null) OpenBuffer(oba);
      }
    }

    // Only hides the plug-in when no buffers remain; no buffer is closed here.
    public void DeleteUnusedBuffers()
    {
      HideIfNothingToDisplay();
    }

    // When a program starts running and no buffer is open, BufferClosed is raised for the current
    // program name.
    internal void PROStateChanged(int newState)
    {
      if (newState == (int)ProStates.Running)
      {
        if (NumberOfBuffers == 0)
        {
          RaiseBufferClosed(currentProName, _EditMode, BufferModified);
        }
      }
      HideIfNothingToDisplay();
    }

    // Name, edit mode and modified flag are captured before ocx.CloseBuffer, because afterwards
    // the control reports another active buffer or none. Clearing FullEditFileNameInternal raises
    // FullEditFileNameChanged before the close itself. Nothing happens when no buffer is active.
    public void CloseBuffer(bool bSave)
    {
      string currentBufferName = ocx.GetKernName(-1);
      if (currentBufferName.Length != 0)
      {
        EditModes editMode = _EditMode;
        FullEditFileNameInternal = String.Empty;
        bool changed = BufferModified;
        ocx.CloseBuffer(bSave);
        RaiseBufferClosed(currentBufferName, editMode, changed);
        HideIfNothingToDisplay();
      }
    }

    public void HideIfNothingToDisplay()
    {
      if (NumberOfBuffers == 0)
      {
        thisPlugInDisplay.DisplayMode = DispMode.Hidden;
      }
    }

    // Reads both interpreter states directly instead of waiting for their change events.
    public void RefreshProStates()
    {
      currentProState0 = robot.Interpreters[InterpreterTypes.GoInterpreter].ProgramState;
      currentProState1 = robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState;
    }

    // Goes through the same close logic, with no file to open afterwards.
    public void CloseBuffer() 
    { 
      CloseBuffer(null); 
    }

    #endregion

    internal bool OnConfirmBufferModification(ConfirmData cd)
    {
      return userDialogs.ConfirmBufferModification(cd);
    }

    // Passes the user's answer back to the control, together with the confirmation type cast to
    // short and its handle.
    internal bool ContinueBufferModification(ConfirmData cd, bool doIt)
    {
      return ocx.ContinueBufferModification((short)cd.Type, cd.Handle, doIt);
    }

    #region XEditorEvents

    private BufferClosedEventHandler bufferClosedEvent;
    public event BufferClosedEventHandler BufferClosed
    {
      add { bufferClosedEvent += value; }
      remove { bufferClosedEvent -= value; }
    }

    // Any pending edit-mode change is announced first, so EditModeChanged listeners see it before
    // BufferClosed. The event arguments carry 0 as their third value.
    private void RaiseBufferClosed(string fileName, EditModes editMode, bool changed)
    {
      if (currentEditMode != _EditMode)
      {
        currentEditMode = _EditMode;
        RaiseEditModeChanged(currentEditMode);
      }
      if (bufferClosedEvent != null)
      {
        BufferClosedEventArgs args = new BufferClosedEventArgs(fileName, editMode, 0, changed);
        bufferClosedEvent(this, args);
      }
    }

    private BufferOpeningEventHandler bufferOpeningEvent;
    public event BufferOpeningEventHandler BufferOpening
    {
      add { bufferOpeningEvent += value; }
      remove { bufferOpeningEvent -= value; }
    }

    // With no handler attached, the ref arguments keep their values; otherwise the edit mode and
    // open mode that the handlers leave in the arguments are copied back.
    private void RaiseBufferOpening(string fullName, ref EditModes editMode, short cursorLine, short cursorColumn, ref OpenModes openMode)
    {
      if (bufferOpeningEvent != null)
      {
        BufferOpeningEventArgs args = new BufferOpeningEventArgs(fullName, editMode, cursorLine, cursorColumn, openMode);
        bufferOpeningEvent(this, args);
        editMode = args.EditMode;
        openMode = args.CurrentOpenMode;
      }
    }

    // Command handler. The first argument is trimmed and its meta names are expanded. The optional
    // second argument chooses the mode, trimmed and case-insensitive. Example: {"X.SRC", " r "}
    // opens read-only, while {"X.SRC", "foo"} or a missing second argument opens with CanEdit. An
    // empty argument list does nothing.
    void OpenFulleditEditorBuffer(object[] arguments)
    {
      if (arguments.Length < 1) return;
      string sData = krcModel.ExpandMetaPath(arguments[0].ToString().Trim());

      EditModes editMode = EditModes.CanEdit;
      if (arguments.Length > 1)
      {
        switch (arguments[1].ToString().Trim().ToUpper(CultureInfo.InvariantCulture))
        {
          case "FULLEDIT":
          case "F":
            break;
          case "READONLY":
          case "R":
            editMode = EditModes.ReadOnly;
            break;
          default: 
            editMode = EditModes.CanEdit;
            break;
        }
      }
      OpenBuffer(sData, editMode);
    }

    // Closes only when the active buffer is the full-edit file, so a program buffer in front stays
    // open.
    void CloseFulleditEditorBuffer(object[] arguments)
    {
      if (FullEditFileName.Length != 0 && EditorFile.CompareKRCFileName(BufferName, FullEditFileName) == 0)
      {
        CloseBuffer();
      }
    }

    // Leaves debugging, then selects the full-edit buffer. Showing is requested only when the
    // selection worked and the editor is hidden.
    void ShowFullEditEditorBuffer(object[] arguments)
    {
      if (FullEditFileNameInternal.Length != 0)
      {
        DebugMode = DebugModes.NoDebug;
        if (SelectBuffer(FullEditFileNameInternal) && !Visible)
        {
          RaiseShowRequest();
        }
      }
    }

    // Does nothing without a selected program. Otherwise it switches to read-only debugging,
    // brings the program buffer forward if its name is known and shows the editor.
    void ShowProgramEditorBuffer(object[] arguments)
    {
      if (currentProState1 == ProStates.Resetted || currentProState1 == ProStates.Disconnected) return;

      DebugMode = DebugModes.ReadOnly;
      if (currentProName.Length != 0)
      {
        SelectBuffer(currentProName);
      }
      if (!Visible)
      {
        RaiseShowRequest();
      }
    }

    // The cast to string[] requires the arguments to be a string array. After CheckPrintArguments,
    // index 0 holds the flags and the rest are file names, copied into fileList. Without
    // OpendLinesOnly, or with no flags at all, a dialog decides about open folds; otherwise the
    // files are printed directly.
    void PrintFiles(object[] arguments)
    {
      string[] cmdArgs = (string[])arguments;
      PrintFlags flags = CheckPrintArguments(ref cmdArgs);

      String[] fileList = new String[cmdArgs.Length - 1];
      Array.Copy(cmdArgs, 1, fileList, 0, cmdArgs.Length - 1);

      if (((flags & PrintFlags.OpendLinesOnly) != PrintFlags.OpendLinesOnly) || (flags == PrintFlags.NoFlags))
      {
        userDialogs.PrintWithOpendFolds(fileList, flags);
        return;
      }
      PrintFiles(fileList, flags);
    }

    // Prints the active buffer. When MarkedLines is not requested and text is selected, a dialog
    // offers to print only the selection instead.
    void PrintBuffer(object[] arguments)
    {
      string[] cmdArgs = (string[])arguments;
      PrintFlags flags = CheckPrintArguments(ref cmdArgs);

      if (((flags & PrintFlags.MarkedLines) != PrintFlags.MarkedLines) || flags == PrintFlags.NoFlags)
      {
        if (TextSelected)
        {
          userDialogs.PrintOnlySelectedText(flags);
          return;
        }
      }
      PrintFile(flags);
    }

    private PrintFlags CheckPrintArguments(ref string[] arguments)
    {
      // Aufruf PrintBuffer;<Flags> <FileName>
      // Aufruf PrintBuffer;<Flags>
      // Aufruf PrintBuffer;<FileName>
      PrintFlags flags = PrintFlags.NoFlags;

      // If there is no argument or the first one is not a flag value, the NoFlags number is put
      // in front so that index 0 always holds the flags. For example, {"A.SRC","B.SRC"} becomes
      // {"<NoFlags>","A.SRC","B.SRC"}, and PrintFiles then copies the two names from index 1.
      if ((arguments.Length == 0) || (!IsInPrintFlags(arguments[0], out flags)))
      {
        string[] cmdArgs = new String[arguments.Length + 1];
        Array.Copy(arguments, 0, cmdArgs, 1, arguments.Length);
        cmdArgs[0] = ((int)PrintFlags.NoFlags).ToString(CultureInfo.InvariantCulture);
        arguments = cmdArgs;
      }

      return flags;
    }

    // A string is parsed case-insensitively as a PrintFlags name or number; a failed parse leaves
    // NoFlags and returns false. Any other object counts only if Enum.IsDefined accepts it as a
    // PrintFlags value.
    private bool IsInPrintFlags(object argument, out PrintFlags flags)
    {
      flags = PrintFlags.NoFlags;
      bool retValue = false;
      if (argument != null)
      {
        if (argument is string)
        {
          try
          {
            flags = (PrintFlags)Enum.Parse(typeof(PrintFlags), (string)argument, true);
            retValue = true;
          }
          catch (System.ArgumentException)
          {
          }
        }
        else if (Enum.IsDefined(typeof(PrintFlags), argument))
        {
          retValue = true;
          flags = (PrintFlags)argument;
        }
      }
      return retValue;
    }

    // Only error id 2 produces a message; every other id is ignored.
    internal void OnBofMessage(short errorId)
    {
      switch (errorId)
      {
        case 2: MessageHelper.SendInfo(BofMessages.XEditNoInsertInOpenFold);
          break;
        default:
          break;
      }
    }

    internal void OnBufferTooLarge(string bufferName)
    {
      MessageHelper.SendInfo(BofMessages.FileToLarge, bufferName);
    }

    // Maps the control's search result codes to messages. Codes 1, 2 and 6 are silent; 3 and 8
    // send SearchRegion; 4 and 9 send SearchNoFind; 0 and 5 send SearchNotfound; 7 reports the
    // replacement count. All other codes are ignored.
    internal void OnFindResult(short resultCode)
    {
      switch (resultCode)
      {
        case 1:
        case 2:
        case 6:
          break;
        case 3:
        case 8:
          MessageHelper.SendInfo(BofMessages.SearchRegion);
          break;
        case 4:
        case 9:
          MessageHelper.SendInfo(BofMessages.SearchNoFind);
          break;
        case 0:
        case 5:
          MessageHelper.SendInfo(BofMessages.SearchNotfound);
          break;
        case 7:
          MessageHelper.SendInfo(BofMessages.ReplaceCount, ocx.NumberOfReplacements.ToString(CultureInfo.InvariantCulture));
          break;
        default:
          break;
      }
    }

    internal void RaiseLineSelectChanged(bool selectMode)
    {
      if (lineSelectChangedEvent != null)
      {
        LineSelectChangedEvent args = new LineSelectChangedEvent(selectMode);
        lineSelectChangedEvent(this, args);
      }
    }

    // The reload flag goes to the handlers, and their value is copied back so the control learns
    // whether to reload. The delete and change variants below work the same way.
    internal void RaiseInsertLineProblem(string fileName, short recordNumber, string contents, ref bool reload)
    {
      if (insertLineProblemEvent != null)
      {
        InsertLineProblemEvent args = new InsertLineProblemEvent(fileName, recordNumber, contents, reload);
        insertLineProblemEvent(this, args);
        reload = args.reload;
      }
    }

    internal void RaiseDeleteLineProblem(string fileName, short recordNumber, ref bool reload)
    {
      if (deleteLineProblemEvent != null)
      {
        DeleteLineProblemEvent args = new DeleteLineProblemEvent(fileName, recordNumber, reload);
        deleteLineProblemEvent(this, args);
        reload = args.reload;
      }
    }

    internal void RaiseChangeLineProblem(string fileName, short recordNumber, string contents, ref bool reload)
    {
      if (changeLineProblemEvent != null)
      {
        ChangeLineProblemEvent args = new ChangeLineProblemEvent(fileName, recordNumber, contents, reload);
        changeLineProblemEvent(this, args);
        reload = args.reload;
      }
    }

    // After the new buffer is announced, its edit mode is compared with the cached one, since
    // another buffer may have a different mode; EditModeChanged is raised if it differs.
    internal void RaiseNewActiveBuffer(string bufferName, short bufferNumber)
    {
      if (activeBufferChangedEvent != null)
      {
        ActiveBufferChangedEventArgs args = new ActiveBufferChangedEventArgs(bufferName, bufferNumber);
        activeBufferChangedEvent(this, args);
      }
      if (currentEditMode != _EditMode)
      {
        currentEditMode = _EditMode;
        RaiseEditModeChanged(currentEditMode);
      }
    }

    // Uses the stored EnableBlockFunktions flag for the current user mode and edit mode.
    private void SetEnableBlockCommands()
    {
      XEditConfigSet ecs = config[new EditorState(krcModel.UserMode, _EditMode)];
      SetEnableBlockCommands(ecs.EnableBlockFunktions);
    }

    // Cut, copy, paste and delete come from the edit mode, from test mode (T1, T2 or Auto) and
    // from whether the Co interpreter is in online optimization. Example: CanEdit in T1 with
    // bEnable true enables all four; with bEnable false only delete. ReadOnly enables only copy,
    // following bEnable. EditOnlyDirectMemory while the Co interpreter is optimizing disables all
    // four. Any other mode also switches off the control's block functions.
    private void SetEnableBlockCommands(bool bEnable)
    {
      bool notInRun = (currentProState1 != ProStates.Program_OnlineOptMode);
      bool inTestMode = currentModeOp == OperationModes.T1 || currentModeOp == OperationModes.T2 || currentModeOp == OperationModes.Auto;
      bool cut = false;
      bool copy = false;
      bool paste = false;
      bool delete = false;
      switch (_EditMode)
      {
        case EditModes.CanEdit:
          cut = copy = paste = (bEnable && inTestMode);
          delete = inTestMode;
          break;
        case EditModes.ReadOnly:
          copy = bEnable;
           cut = paste = delete = false;
          break;
        case EditModes.EditOnlyDirectMemory:
        case EditModes.TemporaryUneditAble:
          cut = copy = paste = (bEnable && notInRun && inTestMode);
          delete = (notInRun && inTestMode);
          break;
        default: 
          bEnable = false;
          break;
      }
      if (UsedFeatures != null)
      {
        UsedFeatures[Features.Name.EditCut].Enabled = cut;
        UsedFeatures[Features.Name.EditCopy].Enabled = copy; 
        UsedFeatures[Features.Name.EditPaste].Enabled = paste; 
        UsedFeatures[Features.Name.EditDelete].Enabled = delete;
      }
        // The control receives the final value, which the _EnableBlockFunktions setter then reads
        // back for its check mark.
        ocx.EnableBlockFunktions = bEnable;
    }

    // Set when an auto-load is accepted by default; cleared by FileSelected or RetrieveComplete.
    bool autoloadActive = false;
    // Default answer: any non-.DAT file (extension compared case-insensitively) with number -1 is
    // loaded and displayed; everything else is not loaded, and displayIt keeps its incoming value.
    // Example: "P.SRC" with -1 gives true and true; "P.DAT" with -1 gives doIt false. Handlers may
    // then override both values.
    internal void RaiseDoAutoLoad(ref bool doIt, string name, short number, ref bool displayIt)
    {
      if (String.Compare(Path.GetExtension(name), ".DAT", true, CultureInfo.InvariantCulture) != 0 && number == -1)
      {
        autoloadActive = true;
        displayIt = true;
        doIt = true;
      }
      else
      {
        doIt = false;
      }

      if (doAutoLoadEvent != null)
      {
        DoAutoLoadEventArgs args = new DoAutoLoadEventArgs(doIt, name, number, displayIt);
        doAutoLoadEvent(this, args);
        doIt = args.DoIt;
        displayIt = args.DisplayIt;
      }
    }

    // Passes the control's start-lock notice and its counter on to listeners unchanged.
    internal void RaiseDisableStartProblem(bool doDisable, int internalLockCounter)
    {
      if (disableStartProblemEvent != null)
      {
        DisableStartProblemEvent args = new DisableStartProblemEvent(doDisable, internalLockCounter);
        disableStartProblemEvent(this, args);
      }
    }

    // The raw type is cast to Notify. Retrieve, new, delete and select notifications first unhide
    // the plug-in if buffers exist. The second switch then handles each type, and the event is
    // raised last.
    internal void RaiseTransferCompleteEx(short typ, string name)
    {
      Notify notify = (Notify)typ;

      switch (notify)
      {
        case Notify.RetrieveComplete:
        case Notify.NewComplete:
        case Notify.FileDelete:
        case Notify.FileSelected:
          if ((NumberOfBuffers > 0) && (thisPlugInDisplay.DisplayMode == DispMode.Hidden))
          {
            thisPlugInDisplay.DisplayMode = DispMode.SizeableInPlugInArea;
          }
          break;
        default:
          break;
      }

      switch (notify)
      {
        case Notify.FileDelete:
          DeleteUnusedBuffers();
          break;
        case Notify.FileSelected:
          // Selecting a file ends any auto-load, shows the editor and applies the settings for the
          // new edit mode.
          autoloadActive = false;
          if (!Visible)
          {
            RaiseShowRequest();
          }
          SetConfiguration();
          break;
        case Notify.RetrieveComplete:
          // A retrieve of the pending file makes it the full-edit file. The finally clears the
          // pending name even if a FullEditFileNameChanged handler throws.
          if (EditorFile.CompareKRCFileName(name, FileSomeoneWantToEdit) == 0)
          {
            try
            {
              FullEditFileNameInternal = name;
            }
            finally
            {
              FileSomeoneWantToEdit = String.Empty;
            }
          }
          if (autoloadActive)
          {
            autoloadActive = false;
          }
          break;
        case Notify.FileDlgComplete:
          // A file dialog that finishes for the pending name drops it without making it the
          // full-edit file.
          if (name == FileSomeoneWantToEdit)
          {
            FileSomeoneWantToEdit = String.Empty;
          }
          break;
        case Notify.RetrieveIncomplete:
          break;
        case Notify.FileSaveAsComplete:
          break;
        default:
          break;
      }

      if (transferCompleteExEvent != null)
      {
        TransferCompleteExEventArgs args = new TransferCompleteExEventArgs(notify, name);
        transferCompleteExEvent(this, args);
      }
    }

    // Tells listeners which file could not be loaded.
    internal void RaiseFileNotLoaded(string missingFile)
    {
      if (fileNotLoadedEvent != null)
      {
        FileNotLoadedEvent args = new FileNotLoadedEvent(missingFile);
        fileNotLoadedEvent(this, args);
      }
    }

    internal void RaiseInlineFormClosed(string szModule, string szCmd, string szVariant, bool bAccepted)
    {
      if (inlineFormClosedEvent != null)
      {
        InlineFormClosedEventArgs args = new InlineFormClosedEventArgs(szModule, szCmd, szVariant, bAccepted);
        inlineFormClosedEvent(this, args);
      }
    }

    private InlineFormClosedEventHandler inlineFormClosedEvent;
    public event InlineFormClosedEventHandler InlineFormClosed
    {
      add { inlineFormClosedEvent += value; }
      remove { inlineFormClosedEvent -= value; }
    }

    private ShowParamListEventHandler showParamListEvent;
    public event ShowParamListEventHandler ShowParamList
    {
      add { showParamListEvent += value; }
      remove { showParamListEvent -= value; }
    }

    private InlineFormReadyEventHandler inlineFormReadyEvent;
    public event InlineFormReadyEventHandler InlineFormReady
    {
      add { inlineFormReadyEvent += value; }
      remove { inlineFormReadyEvent -= value; }
    }

    private HideParamListEventHandler hideParamListEvent;
    public event HideParamListEventHandler HideParamList
    {
      add { hideParamListEvent += value; }
      remove { hideParamListEvent -= value; }
    }

    private GetActualParamsEventHandler getActualParamsEvent;
    public event GetActualParamsEventHandler GetCurrentParams
    {
      add { getActualParamsEvent += value; }
      remove { getActualParamsEvent -= value; }
    }

    internal void RaiseShowParamList(string szFormatDescr, string szHandle)
    {
      if (showParamListEvent != null)
      {
        ShowParamListEventArgs args = new ShowParamListEventArgs(szFormatDescr, szHandle);
        showParamListEvent(this, args);
      }
    }

    internal void RaiseInlineFormReady(bool bReady)
    {
      if (inlineFormReadyEvent != null)
      {
        InlineFormReadyEventArgs args = new InlineFormReadyEventArgs(bReady);
        inlineFormReadyEvent(this, args);
      }
    }

		#endregion
    #region TechPack

    #region ITechPackages Members


    // Implemented by moving the marker to the cursor; the result of that call is discarded.
    public void SelectCursorLine()
    {
       Marker2Cursor();
    }

    #endregion

    public bool ChangeCommand()
    {
      return ocx.EditChange();
    }

    public string GetCommandList(string strModule, string strGroup)
    {
      return ocx.GetCommandList(strModule, strGroup);
    }

    // Records that a technology package exists, which UpdateCommandStates needs to enable the
    // technology menu. Before the control is attached, the package is queued and true is returned;
    // OnConnection sends it later.
    public bool InitTechPack (string szModul, ref object par)
    {
      hasTechPack = true;
      if (ocx != null)
      {
        return ocx.InitTechPack (szModul, ref par);
      }
      techPackages.Add(new TechPackageItem(szModul, par));
      return true;
    }

    public bool InsertCmd (string strModule, string strCmd, string strVariant, bool closeOldForm)
    {
      return ocx.InsertNewCmdEx (strModule, strCmd, strVariant, closeOldForm);
    }

    public bool ChangedParamList (string szStructureList, string szHandle)
    {
      return ocx.ChangedParamList (szStructureList, szHandle);
    }

    public bool TouchUp (string szPos, short nPointParam)
    {
      return ocx.TouchUp (szPos, nPointParam);
    }

    public bool CancelInlineForm()
    {
      return ocx.CancelInlineForm();
    }

    public bool AcceptInlineForm()
    {
      return ocx.AcceptInlineForm();
    }

    // Builds "PlugInName;ProcID;ParamList", e.g. "P;5;x" for ProcID 5, and sends it through the
    // InlineFormCommand procedure. The result is true only when the feature table exists and the
    // control returns 0.
    public bool Invoke(CommandIdentifyer cmd)
    {
		ModulProcIdentifyer mpcmd = (ModulProcIdentifyer)cmd;
		string args = String.Format(CultureInfo.InvariantCulture, 
      													"{0};{1};{2}", 
      													mpcmd.PlugInName, mpcmd.ProcID.ToString(CultureInfo.InvariantCulture), mpcmd.ParamList);
      return (UsedFeatures != null && ocx.ModulProc(UsedFeatures[Features.Name.InlineFormCommand].ProcedureIdentifier, args) == 0);
    }


    #endregion

    #region FileName
    // Clears the stored name when the control has no buffers left, which raises
    // FullEditFileNameChanged from inside this getter.
    public string FullEditFileName
    { 
      get
      {
        if ((FullEditFileNameInternal.Length != 0) && (NumberOfBuffers == 0))
        {
          FullEditFileNameInternal = String.Empty;
        }
        return FullEditFileNameInternal;
      }
    }

    private FullEditFileNameChangedEventHandler fullEditFileNameChangedEvent;
    public event FullEditFileNameChangedEventHandler FullEditFileNameChanged
    {
      add { fullEditFileNameChangedEvent += value; }
      remove { fullEditFileNameChangedEvent -= value; }
    }

    // A name that CompareKRCFileName treats as equal to the stored one is not stored again and
    // raises no event. A real change stores the name, notifies listeners and updates the features
    // that depend on it.
    private string FullEditFileNameInternal
    { 
      get { return fullEditFileName; }
      set 
      {
        if (EditorFile.CompareKRCFileName(value, fullEditFileName) != 0)
        {
          fullEditFileName = value; 
          if (fullEditFileNameChangedEvent != null)
          {
            FullEditFileNameChangedEventArgs args = new FullEditFileNameChangedEventArgs(fullEditFileName);
            fullEditFileNameChangedEvent(this, args);
          }
          UpdateCommandstatesDependingOnFullEditName();
        }
      }
    }
    #endregion
    #region EditMode

    EditModes IXEditor.EditMode
    {
      get { return _EditMode; }
    }

    [
      DispId(37),
      DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    protected virtual EditModes _EditMode
    {
      // Casts the control's EditMode value. Every edit-mode decision reads this, not the cached
      // currentEditMode.
      get { return (EditModes)ocx.EditMode; }
    }

    private EditModeChangedEventHandler editModeChangedEvent;
    public event EditModeChangedEventHandler EditModeChanged
    {
      add { editModeChangedEvent += value; }
      remove { editModeChangedEvent -= value; }
    }

    // Rebuilds the menu bar, applies the settings, then sets the block and find/replace enables
    // for the new mode before listeners are told.
    private void RaiseEditModeChanged(EditModes editMode)
    {
      SetMenuBar(BuildMenuBar());
      SetConfiguration();
      SetEnableBlockCommands();
      SetEnableFindAndReplaceCommands();

      if (editModeChangedEvent != null)
      {
        EditModeChangedEventArgs args = new EditModeChangedEventArgs(editMode);
        editModeChangedEvent(this, args);
      }
    }
    #endregion
    #region Fehlersuche

    // Setting true goes through DebugMode, which throws when optimization is not possible. Setting
    // false only acts while in OnlineOptimization: it drops to ReadOnly debugging if the Co
    // interpreter still has a program, otherwise to NoDebug.
    public bool OnlineOptimization
    {
      get 
      {
        return DebugMode == DebugModes.OnlineOptimization;
      }
      set
      { 
        if (value)
        {
          DebugMode = DebugModes.OnlineOptimization;
        }
        else if (DebugMode == DebugModes.OnlineOptimization)
        {
          if (currentProState1 != ProStates.Resetted) 
          {
            DebugMode = DebugModes.ReadOnly;
          }
          else 
          {
            DebugMode = DebugModes.NoDebug;
          }
        }
      }
    }

    private EventHandler onlineOptimizationChangedEvent;
    public event EventHandler OnlineOptimizationChanged
    {
      add { onlineOptimizationChangedEvent += value; }
      remove { onlineOptimizationChangedEvent -= value; }
    }


    private void RaiseOnlineOptimizationChanged()
    {
      if (onlineOptimizationChangedEvent != null)
      {
        onlineOptimizationChangedEvent(this, EventArgs.Empty);
      }
    }

    // Leaves online optimization when it is no longer possible or when the Co interpreter is in
    // Stop.
    private void CheckOnlineOptMode()
    {
      if (OnlineOptimization)
      {
        if (!CanOnlineOptimization || (currentProState1 == ProStates.Stop))
        {
          OnlineOptimization = false;
        }
      }
    }

    // Uses the cached Co interpreter state and operation mode.
    public bool CanOnlineOptimization
    {
      get 
      {
        return 
          (currentProState1 != ProStates.Resetted) && 
          (currentModeOp != OperationModes.Ext);
      }
    }
    // Reads the Co interpreter's state directly, not the cached value.
    public bool CanDebug 
    { 
      get { return (robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState != ProStates.Resetted); } 
    }
    #endregion

    #region IPName

    // Tells listeners the record number the marker was set to.
    internal void RaiseMarkerSet2Satz(short satzNummer)
    {
      if (markerSet2SatzEvent != null)
      {
        LineNumberChangedEventArgs args = new LineNumberChangedEventArgs(satzNummer);
        markerSet2SatzEvent(this, args);
      }
    }

    // Copies back the structure list and handle that the handlers set; RaiseGetActualParams below
    // works the same way.
    internal void RaiseHideParamList(ref string strStructureList, ref string strHandle, bool bUndo)
    {
      if (hideParamListEvent != null)
      {
        HideParamListEventArgs args = new HideParamListEventArgs(strStructureList, strHandle, bUndo);
        hideParamListEvent(this, args);
        strStructureList = args.StructureList;
        strHandle = args.Handle;
      }
    }

    internal void RaiseGetActualParams(ref string strStructureList, ref string strHandle, bool bChangedOnly)
    {
      if (getActualParamsEvent != null)
      {
        GetActualParamsEventArgs args = new GetActualParamsEventArgs(strStructureList, strHandle, bChangedOnly);
        getActualParamsEvent(this, args);
        strStructureList = args.StructureList;
        strHandle = args.Handle;
      }
    }

    #endregion


		#region ipName

    // The name is stored before the event is raised. The finally passes it to InitialProName even
    // if a handler throws, so the first name is recorded, or an empty name raises BufferClosed.
    internal void RaiseIPNameChanged(string newName)
    {
      currentProName = newName;
      try
      {
        if (ipNameChangedEvent != null)
        {
          IPNameChangedEvent args = new IPNameChangedEvent(newName);
          ipNameChangedEvent(this, args);
        }
      }
      finally
      {
        InitialProName = newName;
      }
    }

    internal void RaiseIPChanged(short newIP)
    {
      if (ipChangedEvent != null)
      {
        LineNumberChangedEventArgs args = new LineNumberChangedEventArgs(newIP);
        ipChangedEvent(this, args);
      }
    }

    // Handlers decide through DoIt whether the numbered buffer may be replaced; with no handler,
    // doIt keeps its incoming value.
    internal void RaiseReplaceBuffer(ref bool doIt, short number)
    {
      if (replaceBufferEvent != null)
      {
        ReplaceBufferEvent args = new ReplaceBufferEvent(doIt, number);
        replaceBufferEvent(this, args);
        doIt = args.DoIt;
      }
    }

    internal void RaiseLineChanged(bool edited)
    {
      if (lineChangedEvent != null)
      {
        LineChangedEventArgs args = new LineChangedEventArgs(edited);
        lineChangedEvent(this, args);
      }
    }

    #endregion
    #region MenuBar

    // Rebuilds the menu bar from the current state.
    internal void OnPROModeChanged(short newMode)
    {   
      SetMenuBar(BuildMenuBar());
    }

    // Builds the menu bar the first time it is requested.
    protected override MenuBarIdentifyer GetMenuBarIntern()
    {
      if (base.GetMenuBarIntern() == null)
      {
        SetMenuBar(BuildMenuBar());
      }
      return base.GetMenuBarIntern();
    }
    // The menu name is "mXEd", plus "Ext" in Ext mode, plus a suffix for the edit mode. Examples:
    // Ext mode with CanEdit on a data file gives "mXEdExtDat"; ReadOnly with the full-edit file
    // active gives "mXEdReadOnly"; EditOnlyDirectMemory with a program selected, another buffer
    // active and debugging on gives "mXEdSel". Without a model, the base class's current menu is
    // returned.
    protected MenuBarIdentifyer BuildMenuBar()
    {
      MenuBarIdentifyer menu = base.GetMenuBarIntern();
      if (krcModel != null)
      {
        StringBuilder menuBase = new StringBuilder("mXEd", 32);
        if (currentModeOp == OperationModes.Ext)
        {
          menuBase.Append("Ext");
        }
        switch (_EditMode)
        {
          case EditModes.CanEdit:
            switch (EditorFile.GetFileType(FullEditFileNameInternal))
            {
              case EditorFile.FileType.Data:
                menuBase.Append("Dat");
                break;
              case EditorFile.FileType.Text:
                menuBase.Append("Ascii");
                break;
            }
            break;
          case EditModes.EditOnlyDirectMemory:
          case EditModes.ReadOnly:
            // This compares the names with plain string equality.
            bool fileIsCurrentlySelected = ocx.GetKernName(-1) == FullEditFileNameInternal;
            if (currentProState1 != ProStates.Disconnected && currentProState1 != ProStates.Resetted &&
              !fileIsCurrentlySelected && DebugMode != DebugModes.NoDebug)
            {
              menuBase.Append("Sel");
            }
            if ((fileIsCurrentlySelected && (EditModes.ReadOnly == _EditMode)) || ((EditModes.EditOnlyDirectMemory == _EditMode) && (DebugMode == DebugModes.NoDebug)))
            {
              menuBase.Append("ReadOnly");
            }
            break;
          case EditModes.TemporaryUneditAble:
            if (EditorFile.GetFileType(FullEditFileNameInternal) == EditorFile.FileType.Data)
            {
              menuBase.Append("Dat");
            }
            break;
        }
        menu = new MenuBarIdentifyer("MENU", menuBase.ToString());
      }
      return menu;
    }
    #endregion

    // Find is always available; replace only when the buffer can be edited.
    protected void SetEnableFindAndReplaceCommands()
    {
      if (UsedFeatures != null)
      {
         UsedFeatures[Features.Name.DisplayFindForm].Enabled = true;
         UsedFeatures[Features.Name.DisplayReplaceForm].Enabled = (((IXEditor)this).EditMode == EditModes.CanEdit);
      }
    }

		#region lifecycle

    // The base method is not called, so the control's LostFocus and GotFocus events are not raised
    // from these overrides.
    protected override void OnLostFocus(EventArgs e)
     {
     }
    
    protected override void OnGotFocus(EventArgs e)
    {
    }

    // Visibility changes re-evaluate all command states.
    protected override void OnIsPlugInVisibleChanged()
    {
      UpdateCommandStates(); 
    }

    // Folding is unavailable for text files, and the close and show full-edit commands need a
    // full-edit file.
    private void UpdateCommandstatesDependingOnFullEditName()
    { 
      if (UsedFeatures != null)
      {
         UsedFeatures[Features.Name.FoldMenu].Enabled = !(EditorFile.GetFileType(FullEditFileNameInternal) == EditorFile.FileType.Text);
         UsedFeatures[Features.Name.CloseFullEditBuffer].Enabled = !(FullEditFileNameInternal.Length == 0);
         UsedFeatures[Features.Name.ShowFullEditBuffer].Enabled = !(FullEditFileNameInternal.Length == 0);
      }
    }
    // Does nothing without a model or command set. It enables this module's procedures according
    // to visibility. The command menu needs a visible editor outside Ext mode, a buffer not in
    // ReadOnly mode and a source file in front; the technology menu also needs a registered
    // package. Cancel needs the Co interpreter in StopNotRdy, Stop or Running, outside Ext.
    private void UpdateCommandStates()
    {
      if (krcModel == null) return;
      if (krcModel.Commands == null) return;
      krcModel.Commands.EnableModulProcAll(this, new EnableModulProcEventArgs(moduleName, IsPlugInVisible));
      
      SetEnableFindAndReplaceCommands();
      UpdateCommandstatesDependingOnFullEditName();
      SetEnableMarker2CursorCommand();

      if (UsedFeatures != null)
      {
        UsedFeatures[Features.Name.OpenFullEditBuffer].Enabled = (currentModeOp != OperationModes.Ext);
        UsedFeatures[Features.Name.ShowProgramBuffer].Enabled = 
          (currentProState1 != ProStates.Resetted) && (currentProState1 != ProStates.Disconnected);
      }


      bool fileEditingPossible = 
        IsPlugInVisible && 
        (currentModeOp != OperationModes.Ext) && 
        (EditModes.ReadOnly != _EditMode);
        
      bool isKRL = EditorFile.GetFileType(BufferName) == EditorFile.FileType.Source;

      if (UsedFeatures != null)
      {
        UsedFeatures[Features.Name.CommandMenu].Enabled = (fileEditingPossible && isKRL);
        UsedFeatures[Features.Name.TechnologyMenu].Enabled = (fileEditingPossible && hasTechPack && isKRL);
        UsedFeatures[Features.Name.Cancel].Enabled = 
          ((currentProState1 == ProStates.StopNotRdy) ||
          (currentProState1 == ProStates.Stop) ||
          (currentProState1 == ProStates.Running)) && 
          (currentModeOp != OperationModes.Ext);
      }
      // Ends with the block commands, a check that drops online optimization once it is no longer
      // allowed, and the detail toggles.
      SetEnableBlockCommands();
      CheckOnlineOptMode();
      SetEnableViewDetailCommand();
      
      if (UsedFeatures != null)
      {
        UsedFeatures[Features.Name.OpenFullEditBuffer].Enabled = true;
      }
 
    }

    // Set by InitTechPack and not cleared anywhere in this class.
    bool hasTechPack = false;

    // Dispatches command identifiers. A registered command item runs with the identifier's
    // arguments. Any other command is treated as a module procedure: it is sent to the control,
    // followed by a repaint, and reported as handled. The cast throws if the identifier is not a
    // ModulProcIdentifyer.
    private class XEditCmdMap : CommandMap
    {
      XEDIT _xedit;
      public XEditCmdMap(XEDIT xedit)
      {
        _xedit = xedit;
      }

      public override bool Invoke(CommandIdentifyer cmd)
      {
        CommandItem c = (CommandItem)commands[cmd.Key];
        if (c != null)
        {
          return c.Invoke((object[])cmd.Arguments);
        }
        ModulProcIdentifyer mpcmd = (ModulProcIdentifyer)cmd;
        _xedit._ModulProc(mpcmd.ProcID, mpcmd.ParamList);
        _xedit.Refresh();
        return true;
      }
    }

    // The feature table must exist before command items are created from it. The command map is
    // registered under "XEDIT", and each toggle, buffer and print command is bound to its handler
    // here.
    private void InitializeCommands()
    {
      UsedFeatures = new Features(krcModel.Commands);
      SetCommandMap(new XEditCmdMap(this));
      krcModel.Commands.AddCommandMap("XEDIT", ((IPlugIn)this).Commands);
      thisPlugIn.Commands.AddRange(
      		UsedFeatures[Features.Name.ToggleLineWrap].CreateCommandItem(new CommandItem.CommandDelegate(ToggelLineWrap)),
      		UsedFeatures[Features.Name.ToggleShowDefinitionLine].CreateCommandItem(new CommandItem.CommandDelegate(ToggelShowDefline)),
      		UsedFeatures[Features.Name.ToggleShowDetails].CreateCommandItem(new CommandItem.CommandDelegate(ToggelShowDetails)),
      		UsedFeatures[Features.Name.ToggleEnableBlockfunctions].CreateCommandItem(new CommandItem.CommandDelegate(ToggelEnableBlockFunktions)),
      		UsedFeatures[Features.Name.ToggleDisplayStatusBar].CreateCommandItem(new CommandItem.CommandDelegate(ToggelDisplayStatusBar)),
      		UsedFeatures[Features.Name.ToggleShowLineNumbers].CreateCommandItem(new CommandItem.CommandDelegate(ToggelShowLineNumbers)),
      		UsedFeatures[Features.Name.ToggleShowSeparatorLines].CreateCommandItem(new CommandItem.CommandDelegate(ToggelShowSeparatorLines)),
      		UsedFeatures[Features.Name.ToggleUseInstructionPointerAsLineNumber].CreateCommandItem(new CommandItem.CommandDelegate(ToggelUseIPAsLineNumber)),
      		UsedFeatures[Features.Name.OpenFullEditBuffer].CreateCommandItem(new CommandItem.CommandDelegate(OpenFulleditEditorBuffer)),
      		UsedFeatures[Features.Name.CloseFullEditBuffer].CreateCommandItem(new CommandItem.CommandDelegate(CloseFulleditEditorBuffer)),
      		UsedFeatures[Features.Name.ShowFullEditBuffer].CreateCommandItem(new CommandItem.CommandDelegate(ShowFullEditEditorBuffer)),
      		UsedFeatures[Features.Name.ShowProgramBuffer].CreateCommandItem(new CommandItem.CommandDelegate(ShowProgramEditorBuffer)),
      		UsedFeatures[Features.Name.PrintBuffer].CreateCommandItem(new CommandItem.CommandDelegate(PrintBuffer)),
      		UsedFeatures[Features.Name.PrintFiles].CreateCommandItem(new CommandItem.CommandDelegate(PrintFiles)));
    }

    #endregion
    #endregion
  }
}
