/*
 * Runs one xUnit fact for each job of the editor plug-in, starting each job from the place a host
 * would start it. The job is started through the command service, the control's event sink, the
 * tech-package service or the XEDIT members, and the results are read from recorded events, model
 * messages, the control's call log and files on disk. Every fact builds its own Host and disposes
 * it at the end. Optimizer wraps a property assignment in a method, so that Assert.Throws can take
 * it as an Action.
 */
using System;
using System.Drawing;
using System.IO;
using BelneVel.AxXeditLib;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Interpreter;
using BelneVel.PlugIn.XEditor;
using PrimaryInterOp.xedit;
using Xunit;

namespace BelneVel.AxXeditLib.Tests
{
	/// <summary>
	/// One test for each job of the plug-in, started where the host starts it.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void ConnectPassesQueuedTechPacksAndDisconnectStoresTheSettings()
		{
			// The host is built unconnected, so the tech pack is queued before Connect, which must
			// then hand the queued list to the control.
			using (Host host = new Host(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), false))
			{
				object parameter = "TP1 list";
				Assert.True(host.Xedit.InitTechPack("TP1", ref parameter));
				host.Xedit.Connect(host.Model);
				Assert.Same(host.Xedit, host.Model.GetService(typeof(ITechPackages)));
				// The list given to InitTechPack is returned unchanged by the control for that
				// pack.
				Assert.Equal("TP1 list", host.Control.GetCommandList("TP1", ""));
				host.Run("ToggleShowLineNumbers");
				string path = host.Open("A.SRC", "F");
				// Disconnect closes every buffer, and the asserted line count of 3 shows that the
				// inserted line is not written to the file.
				host.Xedit.InsertLineOrDescr("X");
				host.Xedit.Disconnect();
				Assert.Equal(0, host.Xedit.NumberOfBuffers);
				Assert.Equal(3, File.ReadAllLines(path).Length);
				// A second host on the same folder reads back the line-number toggle that the
				// first host stored when it disconnected.
				using (Host again = new Host(host.Folder, true))
				{
					Assert.True(again.Control.LineNumbers);
				}
			}
		}

		[Fact]
		public void OpenFullEditBufferMakesTheFileTheFullEditFileOnceTransferred()
		{
			using (Host host = new Host())
			{
				host.Record();
				string path = Path.Combine(host.Folder, "A.SRC");
				File.WriteAllText(path, "DEF A()\nEND\n");
				// Invoked without Run, so the state before the transfer completes can be checked:
				// the plug-in is already visible, but there is no full-edit file name yet.
				host.Model.Commands.Invoke("XEDIT", new CommandIdentifyer("OpenFullEditBuffer", new string[] { "KRC:\\A.SRC", "R" }));
				Assert.True(host.Xedit.IsPlugInVisible);
				Assert.Equal("", host.Xedit.FullEditFileName);
				host.Control.CompleteTransfers();
				Assert.Equal(path, host.Xedit.FullEditFileName);
				Assert.Equal(EditModes.ReadOnly, ((IXEditor)host.Xedit).EditMode);
				// Mode "R" gives a read-only buffer and raises one FileCannotBeEdited message.
				Assert.Equal("FileCannotBeEdited", host.Messages);
				Assert.Contains("FullEditFileNameChanged " + path, host.TakeEvents());
			}
		}

		[Fact]
		public void OpeningAnotherFileClosesTheUnmodifiedOne()
		{
			using (Host host = new Host())
			{
				host.Record();
				string first = host.Open("A.SRC", "F");
				string second = host.Open("B.SRC", "F");
				// The first file was not modified, so opening the second closes it without asking;
				// it is reported with CanEdit and Changed False, and only one buffer stays open.
				Assert.Contains("BufferClosed " + first + " CanEdit False", host.TakeEvents());
				Assert.Equal(second, host.Xedit.FullEditFileName);
				Assert.Equal(1, host.Xedit.NumberOfBuffers);
			}
		}

		[Fact]
		public void CloseFullEditBufferReportsTheNameThenTheBufferAndHides()
		{
			using (Host host = new Host())
			{
				host.Record();
				string path = host.Open("A.SRC", "F");
				// Drops the events from opening, so only those raised by closing are compared.
				host.Events.Clear();
				host.Run("CloseFullEditBuffer");
				// The order is fixed: the full-edit name is cleared to empty, the edit mode
				// becomes -1, and only then is the buffer reported as closed.
				Assert.Equal("FullEditFileNameChanged |EditModeChanged -1|BufferClosed " + path + " CanEdit False", host.TakeEvents());
				Assert.False(host.Xedit.IsPlugInVisible);
			}
		}

		[Fact]
		public void ShowCommandsSelectTheFullEditFileOrTheProgram()
		{
			using (Host host = new Host())
			{
				string path = host.Open("A.SRC", "F");
				// P.SRC is loaded as the controller loads a program, in direct-memory mode, next
				// to the full-edit file.
				host.Load("P.SRC", EditModes.EditOnlyDirectMemory);
				host.Run("ShowFullEditBuffer");
				Assert.Equal(path, host.Xedit.BufferName);
				// While the co-interpreter is not stopped and no program name has been reported,
				// ShowProgramBuffer leaves the debug mode at NoDebug.
				host.Run("ShowProgramBuffer");
				Assert.Equal(DebugModes.NoDebug, host.Xedit.DebugMode);
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Stop;
				// With the interpreter stopped and the program name reported, ShowProgramBuffer
				// selects P.SRC in read-only debugging, and ShowFullEditBuffer brings back the
				// file with NoDebug.
				host.Sink.IPNameChanged("P.SRC");
				host.Run("ShowProgramBuffer");
				Assert.Equal("P.SRC", host.Xedit.BufferName);
				Assert.Equal(DebugModes.ReadOnly, host.Xedit.DebugMode);
				host.Run("ShowFullEditBuffer");
				Assert.Equal(path, host.Xedit.BufferName);
				Assert.Equal(DebugModes.NoDebug, host.Xedit.DebugMode);
			}
		}

		[Fact]
		public void ToggleCommandsFlipTheControlTheCheckAndTheStateSet()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				// Each toggle is applied once, starting from the default state, and must leave its
				// command checked.
				foreach (string toggle in new string[] { "ToggleLineWrap", "ToggleShowDefinitionLine", "ToggleShowDetails", "ToggleEnableBlockfunctions", "ToggleDisplayStatusBar", "ToggleShowLineNumbers", "ToggleShowSeparatorLines", "ToggleUseInstructionPointerAsLineNumber" })
				{
					host.Run(toggle);
					Assert.True(host.Model.Commands.IsChecked(toggle), toggle);
				}
				XeditControl control = host.Control;
				// ShowDetails is the one toggle that turns its control property off:
				// LimitedVisibility becomes false while the other properties become true.
				Assert.True(control.LineBreak && control.DEFVisible && !control.LimitedVisibility && control.EnableBlockFunktions && control.DisplayStatusBar && control.LineNumbers && control.DrawSeparatorLines && control.DisplaySatznummern);
				host.Xedit.BackGroundBitmapName = "BG.BMP";
				// User mode 20 switches to a separate settings set: every toggle is back at its
				// default, the definition line stays visible, and the background bitmap is hidden;
				// going back to 0 restores both the toggles and the bitmap.
				host.Model.UserMode = 20;
				Assert.False(control.LineBreak || !control.LimitedVisibility || control.EnableBlockFunktions || control.DisplayStatusBar || control.LineNumbers || control.DrawSeparatorLines || control.DisplaySatznummern);
				Assert.True(control.DEFVisible);
				Assert.Equal("", control.BackGroundBitmapName);
				host.Model.UserMode = 0;
				Assert.True(control.LineNumbers);
				Assert.Equal("BG.BMP", control.BackGroundBitmapName);
			}
		}

		[Fact]
		public void PrintCommandsAskAndNeverPassTheDialogFlags()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				// A selection makes PrintBuffer ask whether to print only the selected text.
				host.Xedit.StartSelection(1);
				host.Run("PrintBuffer");
				Assert.Equal("PrintOnlySelectedText [Yes/No]", host.Messages);
				host.Reply("Yes");
				// File names are joined with ";", the word OpendLinesOnly is removed from the
				// list, and no arguments give an empty list, hence the two spaces in "PrintFiles
				// 0".
				host.Run("PrintFiles", "A.SRC", "B.SRC");
				host.Reply("No");
				host.Run("PrintFiles", "OpendLinesOnly", "C.SRC");
				host.Run("PrintFiles");
				host.Reply("No");
				// Whatever the answers were, every print call reaches the control with flags 0.
				Assert.Equal("InitOCX|PrintFile 0|PrintFiles A.SRC;B.SRC 0|PrintFiles C.SRC 0|PrintFiles  0", host.Calls);
			}
		}

		[Fact]
		public void MenuBarAndSoftkeyBarFollowModeEditModeFileTypeAndDebugging()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				// Menu bar and softkey bar change together: a .DAT file selects the data-file
				// pair, Ext mode selects the Ext variants, a read-only .TXT file selects the text
				// pair, and a running program in read-only debugging selects the selection pair.
				Assert.Equal("MENU/mXEd XEDIT/SKB_FULL", host.Xedit.MenuBar + " " + host.Xedit.SoftKeyBar);
				host.Open("B.DAT", "F");
				Assert.Equal("MENU/mXEdDat XEDIT/SKB_DATFILE", host.Xedit.MenuBar + " " + host.Xedit.SoftKeyBar);
				host.Robot.ModeOperation = OperationModes.Ext;
				Assert.Equal("MENU/mXEdExtDat XEDIT/SKB_FULL_EXT", host.Xedit.MenuBar + " " + host.Xedit.SoftKeyBar);
				host.Robot.ModeOperation = OperationModes.T1;
				host.Open("C.TXT", "R");
				Assert.Equal("MENU/mXEdReadOnly XEDIT/SKB_ASCII_TEXT", host.Xedit.MenuBar + " " + host.Xedit.SoftKeyBar);
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Running;
				host.Xedit.DebugMode = DebugModes.ReadOnly;
				host.Load("P.SRC", EditModes.EditOnlyDirectMemory);
				// Raises the program-mode event so that the plug-in computes the bars again with
				// the loaded program.
				host.Sink.PROModeChanged(1);
				Assert.Equal("MENU/mXEdSel XEDIT/SKB_READONLY_DIRECT_SEL", host.Xedit.MenuBar + " " + host.Xedit.SoftKeyBar);
			}
		}

		[Fact]
		public void CommandStatesFollowModeProgramStateAndVisibility()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				host.Robot.ModeOperation = OperationModes.T2;
				// In T2 with a full-edit file, editing commands are enabled, while Cut and the
				// technology menu stay off until block functions are turned on, and Cancel and
				// ShowProgramBuffer stay off until a program runs.
				Assert.True(host.Enabled("EditDelete") && host.Enabled("MoveMarkerToCursor") && host.Enabled("CommandMenu") && host.Enabled("DisplayReplaceForm"));
				Assert.False(host.Enabled("EditCut") || host.Enabled("TechnologyMenu") || host.Enabled("Cancel") || host.Enabled("ShowProgramBuffer"));
				host.Run("ToggleEnableBlockfunctions");
				Assert.True(host.Enabled("EditCut") && host.Enabled("EditPaste"));
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Running;
				Assert.True(host.Enabled("Cancel") && host.Enabled("ShowProgramBuffer"));
				host.Robot.ModeOperation = OperationModes.Ext;
				// Ext mode disables Cancel and the editing commands even while the program runs.
				Assert.False(host.Enabled("Cancel") || host.Enabled("EditDelete") || host.Enabled("CommandMenu") || host.Enabled("MoveMarkerToCursor") || host.Enabled("ToggleShowDetails"));
				// The same module-procedure call is accepted while a full-edit file is open and
				// refused once it has been closed.
				Assert.True(host.Model.Commands.Invoke("XEDIT", new ModulProcIdentifyer("XEDIT", 5, "")));
				host.Run("CloseFullEditBuffer");
				Assert.False(host.Model.Commands.Invoke("XEDIT", new ModulProcIdentifyer("XEDIT", 5, "")));
				Assert.False(host.Enabled("CloseFullEditBuffer"));
			}
		}

		[Fact]
		public void OnlineOptimizationNeedsAProgramAndEndsWithTheReset()
		{
			using (Host host = new Host())
			{
				host.Record();
				host.Open("A.SRC", "F");
				// No program is running yet, so debugging is not possible and switching
				// optimisation on throws KRCException.
				Assert.False(host.Xedit.CanDebug);
				Assert.Throws(typeof(KRCModel.KRCException), new Action(new Optimizer(host.Xedit).Start));
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Running;
				// Clears earlier events so that only the optimisation events are compared.
				host.Events.Clear();
				host.Xedit.OnlineOptimization = true;
				Assert.Equal(2, host.Control.ExDebug);
				Assert.True(host.Xedit.CanDebug);
				Assert.False(host.Enabled("ShowFileHandler"));
				// Resetting the program ends optimisation by itself: the debug mode returns to
				// NoDebug, and this second change raises the second OnlineOptimizationChanged
				// event.
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Resetted;
				Assert.Equal(DebugModes.NoDebug, host.Xedit.DebugMode);
				Assert.Equal("OnlineOptimizationChanged|OnlineOptimizationChanged", host.TakeEvents());
			}
		}

		[Fact]
		public void ControlEventsReachSubscribersAndTheirAnswersGoBack()
		{
			using (Host host = new Host())
			{
				host.Record();
				_DXeditEvents sink = host.Sink;
				// Trace of the ref values: flag false is recorded False by insert, True by delete
				// and False by change, and ends true; ReplaceBuffer records True and sends back
				// false; list and handle go L to L+ to L++.
				bool flag = false;
				string list = "L";
				string handle = "H";
				sink.LineSelectChanged(true);
				sink.InsertLineProblem("A.SRC", 3, "X", ref flag);
				sink.DeleteLineProblem("A.SRC", 4, ref flag);
				sink.ChangeLineProblem("A.SRC", 5, "Y", ref flag);
				Assert.True(flag);
				sink.DisableStartProblem(true, 7);
				sink.FileNotLoaded("M.SRC");
				sink.MarkerSet2Satz(8);
				sink.IPChanged(9);
				sink.LineChanged(true);
				sink.InlineFormClosed("TP", "Cmd", "Var", true);
				sink.ShowParamList("Fmt", "H1");
				sink.InlineFormReady(true);
				sink.HideParamList(ref list, ref handle, true);
				sink.GetActualParams(ref list, ref handle, false);
				Assert.Equal("L++ H++", list + " " + handle);
				sink.ReplaceBuffer(ref flag, 2);
				Assert.False(flag);
				// The events from here on are not recorded, so the expected list ends with
				// ReplaceBuffer.
				sink.ModeOPChanged(1);
				sink.PROState0Changed(1);
				sink.TransferComplete(0);
				sink.InsertLineInKern(ref flag);
				sink.ChangeLineInKern(ref flag);
				Assert.Equal("LineSelectChanged True|InsertLineProblem A.SRC 3 X False|DeleteLineProblem A.SRC 4 True|ChangeLineProblem A.SRC 5 Y False"
					+ "|DisableStartProblem True 7|FileNotLoaded M.SRC|MarkerSet2Satz 8|IPChanged 9|LineChanged True|InlineFormClosed TP Cmd Var True"
					+ "|ShowParamList Fmt H1|InlineFormReady True|HideParamList L H True|GetCurrentParams L+ H+ False|ReplaceBuffer True 2", host.TakeEvents());
			}
		}

		[Fact]
		public void ControlMessagesAndHelpReachTheHost()
		{
			using (Host host = new Host())
			{
				// The count set here comes back in the "ReplaceCount 4" message.
				host.Control.SetNumberOfReplacements(4);
				host.Sink.BofMessage(1);
				host.Sink.BofMessage(2);
				host.Sink.BufferTooLarge("BIG.SRC");
				// Fourteen calls in all leave nine messages, so not every code produces a message.
				for (short code = 0; code <= 10; code++)
				{
					host.Sink.FindResult(code);
				}
				host.Sink.ShowHelp("XEDIT", "K1");
				Assert.Equal("XEditNoInsertInOpenFold|FileToLarge BIG.SRC|SearchNotfound|SearchRegion|SearchNoFind|SearchNotfound|ReplaceCount 4|SearchRegion|SearchNoFind", host.Messages);
				// A help request reaches the model as module and key joined by ":".
				Assert.Equal("XEDIT:K1", host.Model.HelpRequests[0]);
			}
		}

		[Fact]
		public void BufferModificationWaitsForTheAnswer()
		{
			using (Host host = new Host())
			{
				bool allowed = true;
				// The control is told to wait at once, and the "Yes" answer sends the position
				// back as ContinueBufferModification with True.
				host.Sink.ConfirmBufferModification(3, 77, ref allowed);
				Assert.False(allowed);
				Assert.Equal("ConfirmBufferModification [Yes/No]", host.Messages);
				host.Reply("Yes");
				Assert.Equal("InitOCX|ContinueBufferModification 3 77 True", host.Calls);
			}
		}

		[Fact]
		public void TechPackagesDriveTheControlThroughTheService()
		{
			using (Host host = new Host())
			{
				ITechPackages techPackages = (ITechPackages)host.Model.GetService(typeof(ITechPackages));
				host.Open("A.SRC", "F");
				object parameter = "P";
				techPackages.InitTechPack("TP", ref parameter);
				Assert.Equal("P", techPackages.GetCommandList("TP", "G"));
				techPackages.InsertCmd("TP", "Cmd", "Var", true);
				// Inserting a command marks both the buffer and the data list as modified.
				Assert.True(host.Xedit.BufferModified && host.Control.DataListPossiblyModified);
				techPackages.ChangedParamList("S", "H");
				techPackages.TouchUp("P1", 2);
				techPackages.AcceptInlineForm();
				techPackages.CancelInlineForm();
				techPackages.ChangeCommand();
				Assert.True(techPackages.Invoke(new ModulProcIdentifyer("TP", 3, "A")));
				// ChangeCommand reaches the control as EditChange, and the Invoke arguments arrive
				// joined with ";".
				Assert.Equal("InitOCX|InsertNewCmdEx TP Cmd Var True|ChangedParamList S H|TouchUp P1 2|AcceptInlineForm|CancelInlineForm|EditChange|ModulProc 14 TP;3;A", host.Calls);
				host.Xedit.CursorLine = 2;
				techPackages.SelectCursorLine();
				host.Xedit.CursorLine = 1;
				host.Xedit.Jump2Marker();
				Assert.Equal(2, host.Xedit.CursorLine);
			}
		}

		[Fact]
		public void EditorCallsAndPropertiesReachTheControl()
		{
			using (Host host = new Host())
			{
				XEDIT xedit = host.Xedit;
				string path = host.Open("A.SRC", "F");
				xedit.CursorLine = 2;
				Assert.Equal("PTP HOME", xedit.LineContents);
				xedit.LineContents = "LIN P1";
				string text = null;
				Assert.Equal(2, xedit.GetLineOrDescr(ref text));
				Assert.Equal("LIN P1", text);
				xedit.StartSelection(1);
				xedit.ExtendSelection(2);
				Assert.Equal(new string[] { "DEF A.SRC", "LIN P1" }, xedit.SelectedLines);
				xedit.EditCopy();
				xedit.RemoveSelection();
				xedit.EditPaste();
				xedit.SetMarker(true, 4);
				xedit.Jump2Marker();
				Assert.Equal("LIN P1", xedit.LineContents);
				xedit.SetInstrPtr(3);
				Assert.Equal(3, xedit.InstrPointer);
				xedit.CursorLine = 0;
				Assert.True(xedit.FindNext("END"));
				Assert.Equal(5, xedit.CursorLine);
				xedit.DisplayFindForm();
				xedit.ReplaceAll();
				xedit.UnFoldAll(true);
				Assert.Equal("InitOCX|DisplayFindForm|ReplaceAll|UnFoldAll True", host.Calls);
				Assert.Equal(0, xedit.GetBufferNummerByName(path));
				Assert.False(xedit.SelectBuffer("NONE.SRC"));
				// A new file gets the name NEW1.SRC once its transfer completes, and selecting
				// buffer 0 returns to the opened file.
				Assert.True(xedit.NewFile());
				host.Control.CompleteTransfers();
				Assert.Equal("NEW1.SRC", xedit.BufferName);
				Assert.True(xedit.SelectBuffer(0) && xedit.IsLinked(path));
				Assert.Equal(path, xedit.BufferName);
				foreach (string name in new string[] { "StandardColor", "FoldColor", "OpenFoldColor", "InFoldColor", "ChildFoldColor", "OpenChildFoldColor", "CursorBackColor", "CursorAndMarkerColor", "MarkerColor" })
				{
					typeof(XEDIT).GetProperty(name).SetValue(xedit, Color.FromArgb(1, 2, 3), null);
					// The control stores colours with red in the low byte, so RGB 1,2,3 becomes
					// 0x030201, and 0xFF read back gives pure red.
					Assert.Equal((uint)0x030201, typeof(XeditControl).GetProperty(name).GetValue(host.Control, null));
					typeof(XeditControl).GetProperty(name).SetValue(host.Control, (uint)0xFF, null);
					Assert.Equal(Color.Red.ToArgb(), ((Color)typeof(XEDIT).GetProperty(name).GetValue(xedit, null)).ToArgb());
				}
			}
		}

		[Fact]
		public void HostHooksReachTheControl()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				Assert.True(host.Model.Commands.Invoke("XEDIT", new ModulProcIdentifyer("XEDIT", 5, "abc")));
				// Only the call with -1 reaches the control, as the call log shows.
				host.Xedit.IncParam(0, true, 1);
				host.Xedit.IncParam(-1, true, 2);
				Assert.Equal("InitOCX|ModulProc 5 abc|IncParam True 2", host.Calls);
				host.Xedit.LogLevel = 3;
				host.Xedit.OleBackColor = 0x10;
				host.Model.UserMode = 20;
				// Log level, back colour and user mode are passed to the control, with 0x10
				// showing as 16.
				Assert.Equal("3 16 20", host.Control.LogLevel + " " + host.Control.BackColor + " " + host.Control.UserMode);
			}
		}

		/// <summary>
		/// Starts online optimisation, for the tests that expect it to be refused.
		/// </summary>
		internal class Optimizer
		{
			IEditorDebug debug;

			public Optimizer(IEditorDebug debug)
			{
				this.debug = debug;
			}

			public void Start()
			{
				// An assignment cannot be an Action, so this method lets Assert.Throws observe the
				// throwing setter.
				debug.OnlineOptimization = true;
			}
		}
	}
}
