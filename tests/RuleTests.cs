/*
 * Checks the rules behind the plug-in's jobs, one branch group per fact, using the same Host
 * helpers as the job tests. The rules cover mode words and BufferOpening subscribers, linked files
 * and interpreter states, save prompts, closing, the optimisation fallback, print flags, event
 * rules, per-state settings and which editing commands are enabled. EditMode reads the mode
 * through the IXEditor interface, and MakeReadOnly is a BufferOpening handler that overrides the
 * requested mode.
 */
using System;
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
	/// The rules, branches and error paths the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		static EditModes EditMode(Host host)
		{
			return ((IXEditor)host.Xedit).EditMode;
		}

		void MakeReadOnly(object sender, BufferOpeningEventArgs e)
		{
			e.EditMode = EditModes.ReadOnly;
		}

		[Fact]
		public void ModeWordsSubscribersAndTheFileDialogDecideTheOpen()
		{
			using (Host host = new Host())
			{
				// Long mode words work like the short ones, and an unknown word falls back to
				// CanEdit.
				host.Open("A.SRC", "FULLEDIT");
				Assert.Equal(EditModes.CanEdit, EditMode(host));
				host.Run("CloseFullEditBuffer");
				host.Open("A.SRC", "READONLY");
				Assert.Equal(EditModes.ReadOnly, EditMode(host));
				host.Run("CloseFullEditBuffer");
				string path = host.Open("A.SRC", "UNKNOWN");
				Assert.Equal(EditModes.CanEdit, EditMode(host));
				host.Run("CloseFullEditBuffer");
				// A BufferOpening subscriber can force read-only even when full edit was
				// requested.
				host.Xedit.BufferOpening += new BufferOpeningEventHandler(MakeReadOnly);
				host.Open("A.SRC", "F");
				Assert.Equal(EditModes.ReadOnly, EditMode(host));
				host.Run("CloseFullEditBuffer");
				host.Xedit.BufferOpening -= new BufferOpeningEventHandler(MakeReadOnly);
				// A file opened in direct-memory mode does not become the full-edit file, even
				// after a file-dialog completion for it.
				host.Xedit.OpenBuffer(path, EditModes.EditOnlyDirectMemory);
				host.Sink.TransferCompleteEx((short)Notify.FileDlgComplete, path);
				host.Control.CompleteTransfers();
				Assert.Equal("", host.Xedit.FullEditFileName);
				// Three FileCannotBeEdited messages, matching the three opens above that did not
				// end in CanEdit.
				Assert.Equal("FileCannotBeEdited|FileCannotBeEdited|FileCannotBeEdited", host.Messages);
			}
		}

		[Fact]
		public void ALinkedFileOpensForFullEditOnlyWithTheCoReset()
		{
			using (Host host = new Host())
			{
				string path = host.Open("A.SRC", "F");
				host.Run("CloseFullEditBuffer");
				// The link list is given in lower case, so the match on the file name ignores
				// case.
				host.Robot.Interpreters[InterpreterTypes.GoInterpreter].LinkList = new string[] { path.ToLower() };
				host.Open("A.SRC", "R");
				Assert.Equal(EditModes.ReadOnly, EditMode(host));
				host.Run("CloseFullEditBuffer");
				// With the linked file and a running Go interpreter, even mode "R" opens editable;
				// a stopped co-interpreter, or Ext mode with a reset one, keeps it read-only.
				host.Robot.Interpreters[InterpreterTypes.GoInterpreter].ProgramState = ProStates.Running;
				host.Open("A.SRC", "R");
				Assert.Equal(EditModes.CanEdit, EditMode(host));
				host.Run("CloseFullEditBuffer");
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Stop;
				host.Open("A.SRC", "R");
				Assert.Equal(EditModes.ReadOnly, EditMode(host));
				host.Run("CloseFullEditBuffer");
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Resetted;
				host.Robot.ModeOperation = OperationModes.Ext;
				host.Open("A.SRC", "R");
				Assert.Equal(EditModes.ReadOnly, EditMode(host));
			}
		}

		[Fact]
		public void AModifiedFileIsSavedOrAskedForBeforeAnotherOpens()
		{
			using (Host host = new Host())
			{
				host.Record();
				string first = host.Open("A.SRC", "F");
				host.Xedit.InsertLineOrDescr("X");
				// After the touch-up the first file is saved without asking, which gives
				// SaveDialogSuppressed and four lines on disk.
				host.Xedit.TouchUp("P1", 1);
				string second = host.Open("B.SRC", "F");
				Assert.Equal(4, File.ReadAllLines(first).Length);
				host.Xedit.InsertLineOrDescr("X");
				string third = host.Open("C.SRC", "F");
				// Cancel keeps B open, No discards its insert so it keeps three lines, and Yes
				// saves C with four lines.
				host.Reply("Cancel");
				Assert.Equal(second, host.Xedit.BufferName);
				host.Open("C.SRC", "F");
				host.Reply("No");
				Assert.Equal(3, File.ReadAllLines(second).Length);
				host.Xedit.InsertLineOrDescr("X");
				host.Open("A.SRC", "F");
				host.Reply("Yes");
				Assert.Equal(4, File.ReadAllLines(third).Length);
				Assert.Equal(first, host.Xedit.FullEditFileName);
				Assert.Equal("SaveDialogSuppressed|SaveFileChanges " + second + " [Yes/No/Cancel]|SaveFileChanges " + second + " [Yes/No/Cancel]|SaveFileChanges " + third + " [Yes/No/Cancel]", host.Messages);
				host.TakeEvents();
				host.Xedit.OpenBuffer(first, EditModes.CanEdit, 3, 2, OpenModes.None);
				Assert.Equal("3 2 1", host.Xedit.CursorLine + " " + host.Xedit.CursorColumn + " " + host.Xedit.NumberOfBuffers);
				Assert.Equal("", host.TakeEvents());
			}
		}

		[Fact]
		public void CloseFullEditBufferActsOnlyOnTheActiveFullEditFile()
		{
			using (Host host = new Host())
			{
				string path = host.Open("A.SRC", "F");
				host.Load("P.SRC", EditModes.EditOnlyDirectMemory);
				// The program buffer is active, so CloseFullEditBuffer does nothing; closing that
				// buffer makes the full-edit file active again and keeps the plug-in visible.
				host.Run("CloseFullEditBuffer");
				Assert.Equal(2, host.Xedit.NumberOfBuffers);
				host.Xedit.CloseBuffer();
				Assert.Equal(path, host.Xedit.BufferName);
				Assert.True(host.Xedit.IsPlugInVisible);
			}
		}

		[Fact]
		public void OnlineOptimizationFallsBackWhenNoLongerAllowed()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Running;
				host.Xedit.OnlineOptimization = true;
				// Stopping the program falls back to read-only debugging, and switching
				// optimisation off keeps that mode.
				host.Robot.Interpreters[InterpreterTypes.CoInterpreter].ProgramState = ProStates.Stop;
				Assert.Equal(DebugModes.ReadOnly, host.Xedit.DebugMode);
				host.Xedit.OnlineOptimization = false;
				Assert.Equal(DebugModes.ReadOnly, host.Xedit.DebugMode);
				host.Xedit.OnlineOptimization = true;
				// In Ext mode optimisation is refused, and switching it on throws.
				host.Robot.ModeOperation = OperationModes.Ext;
				Assert.Equal(DebugModes.ReadOnly, host.Xedit.DebugMode);
				Assert.False(host.Xedit.CanOnlineOptimization);
				Assert.Throws(typeof(KRCModel.KRCException), new Action(new JobTests.Optimizer(host.Xedit).Start));
			}
		}

		[Fact]
		public void PrintFlagsComeByNameListOrNumberAndDecideTheDialogs()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				host.Run("PrintBuffer");
				host.Xedit.StartSelection(1);
				// A number or a comma list in any letter case sets the flags, and none of these
				// calls brings any flag to the control.
				host.Run("PrintBuffer", "3");
				host.Run("PrintBuffer", "markedlines,opendlinesonly");
				host.Run("PrintFiles", "1", "A.SRC");
				host.Reply("Yes");
				host.Run("PrintFiles", "OpendLinesOnly", "A.SRC", "B.SRC");
				Assert.Equal("PrintWithOpendFolds A.SRC [Yes/No]", host.Messages);
				Assert.Equal("InitOCX|PrintFile 0|PrintFile 0|PrintFile 0|PrintFiles A.SRC 0|PrintFiles A.SRC;B.SRC 0", host.Calls);
			}
		}

		[Fact]
		public void ControlEventsFollowTheAutoLoadProgramNameAndTransferRules()
		{
			using (Host host = new Host())
			{
				host.Record();
				_DXeditEvents sink = host.Sink;
				bool doIt = false;
				bool display = false;
				// DoAutoLoad records True for both values on P.SRC with number -1, although false
				// was passed, and P.DAT is recorded False; the inverted answers come back, so both
				// end false.
				sink.DoAutoLoad(ref doIt, "P.SRC", -1, ref display);
				Assert.False(doIt || display);
				sink.DoAutoLoad(ref doIt, "P.DAT", -1, ref display);
				display = true;
				sink.DoAutoLoad(ref doIt, "P.SRC", 2, ref display);
				sink.IPNameChanged("P.SRC");
				sink.IPNameChanged("Q.SRC");
				// An empty program name closes the direct-memory P.SRC as changed, and a running
				// state closes R.SRC with edit mode -1.
				sink.IPNameChanged("");
				sink.IPNameChanged("R.SRC");
				sink.PROStateChanged((short)ProStates.Running);
				Assert.Equal("DoAutoLoad True P.SRC -1 True|DoAutoLoad False P.DAT -1 False|DoAutoLoad False P.SRC 2 True|IPNameChanged P.SRC|IPNameChanged Q.SRC|IPNameChanged "
					+ "|BufferClosed P.SRC EditOnlyDirectMemory True|IPNameChanged R.SRC|BufferClosed R.SRC -1 False", host.TakeEvents());
				// A load by the controller shows the plug-in, and the events come in this order:
				// transfer, active buffer, edit mode.
				host.Load("P.SRC", EditModes.ReadOnly);
				Assert.True(host.Xedit.IsPlugInVisible);
				Assert.Equal("TransferCompleteEx RetrieveComplete P.SRC|ActiveBufferChanged P.SRC 0|EditModeChanged ReadOnly", host.TakeEvents());
				host.Control.CloseBuffer(false);
				// After the control closes the buffer, a file-delete notice hides the plug-in.
				sink.TransferCompleteEx((short)Notify.FileDelete, "P.SRC");
				Assert.False(host.Xedit.IsPlugInVisible);
			}
		}

		[Fact]
		public void SettingsAreKeptPerStateWithTheDefinitionLineInTheRootAndSurviveAReconnect()
		{
			using (Host host = new Host())
			{
				host.Open("A.SRC", "F");
				host.Run("ToggleShowLineNumbers");
				host.Run("ToggleShowDefinitionLine");
				host.Load("P.SRC", EditModes.EditOnlyDirectMemory);
				// Line numbers are kept per state, but the definition line is shared by all of
				// them, so it shows in the program buffer too.
				Assert.False(host.Control.LineNumbers);
				Assert.True(host.Control.DEFVisible);
				host.Model.UserMode = 20;
				host.Run("ToggleShowSeparatorLines");
				host.Xedit.Disconnect();
				using (Host again = new Host(host.Folder, true))
				{
					// After the reconnect the shared definition line is restored before any open,
					// and each state's own settings come back once that state is entered.
					Assert.True(again.Control.DEFVisible);
					Assert.False(again.Control.LineNumbers);
					again.Open("A.SRC", "F");
					Assert.True(again.Control.LineNumbers);
					again.Model.UserMode = 20;
					again.Load("P.SRC", EditModes.EditOnlyDirectMemory);
					Assert.True(again.Control.DrawSeparatorLines);
				}
			}
		}

		[Fact]
		public void EditingCommandsFollowFileTypeEditModeAndTechPacks()
		{
			using (Host host = new Host())
			{
				// An editor that is not connected refuses the module-procedure call.
				using (XEDIT unconnected = new XEDIT())
				{
					Assert.False(unconnected.Invoke(new ModulProcIdentifyer("TP", 3, "A")));
				}
				host.Open("A.TXT", "F");
				host.Robot.ModeOperation = OperationModes.T2;
				// A .TXT file offers neither the fold menu nor the command menu.
				Assert.False(host.Enabled("FoldMenu") || host.Enabled("CommandMenu"));
				object parameter = "TP";
				host.Xedit.InitTechPack("TP", ref parameter);
				host.Open("B.SRC", "F");
				host.Robot.ModeOperation = OperationModes.T1;
				// Once a tech pack is registered, a .SRC file offers the fold and technology
				// menus.
				Assert.True(host.Enabled("FoldMenu") && host.Enabled("TechnologyMenu"));
				host.Open("C.SRC", "R");
				host.Run("ToggleEnableBlockfunctions");
				host.Robot.ModeOperation = OperationModes.T2;
				Assert.True(host.Enabled("EditCopy"));
				// In a read-only buffer block functions allow copying only; cut, paste, delete,
				// replace and the command menu stay disabled.
				Assert.False(host.Enabled("EditCut") || host.Enabled("EditPaste") || host.Enabled("EditDelete") || host.Enabled("DisplayReplaceForm") || host.Enabled("CommandMenu"));
			}
		}
	}
}
