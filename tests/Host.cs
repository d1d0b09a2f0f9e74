/*
 * Builds a test host around one XEDIT: a KrcModel whose "KRC:" path points at a fresh folder, a
 * KrcRobot registered as the IRobot service, and the editor connected to that model. Tests drive
 * the host through Run, Open, Load and Reply, each of which finishes pending transfers on the
 * control before it returns. They read results back as "|"-joined strings from Messages, Calls and
 * TakeEvents. Record subscribes handlers that append one space-joined line per event to Events and
 * then invert every answer they can write, so a test can see which answers travel back to the
 * caller.
 */
using System;
using System.Collections;
using System.IO;
using BelneVel.AxXeditLib;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Elements;
using BelneVel.KRCModel.Robot;
using BelneVel.PlugIn.XEditor;
using PrimaryInterOp.xedit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneVel.AxXeditLib.Tests
{
	/// <summary>
	/// The host joined as the example joins it: a model with KRC: mapped to a new folder, a robot,
	/// and a new XEDIT connected to them. Record() writes the plug-in's events into Events.
	/// </summary>
	internal class Host : IDisposable
	{
		public string Folder;
		public KrcModel Model;
		public KrcRobot Robot = new KrcRobot();
		public XEDIT Xedit = new XEDIT();
		/// <summary>
		/// Each entry is one event as rendered by Add; TakeEvents reads and empties the list.
		/// </summary>
		public ArrayList Events = new ArrayList();

		/// <summary>
		/// The default host gets a unique folder under the temp path and is connected at once.
		/// </summary>
		public Host() : this(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), true)
		{
		}

		/// <summary>
		/// Passing an existing folder lets a second host read the settings that an earlier host
		/// stored there, and connect set to false leaves room to queue tech packs before Connect is
		/// called.
		/// </summary>
		public Host(string folder, bool connect)
		{
			Folder = folder;
			Directory.CreateDirectory(folder);
			// The settings file lives inside the test folder, so a host built later on the same
			// folder finds it.
			Model = new KrcModel(Path.Combine(folder, "settings"));
			// With this mapping a name such as "KRC:\A.SRC" resolves to A.SRC inside Folder, which
			// is what Open relies on.
			Model.MapMetaPath("KRC:", folder);
			Model.AddService(typeof(IRobot), Robot);
			if (connect) Xedit.Connect(Model);
		}

		/// <summary>
		/// Sink is the control's event interface, so a test can raise events as the controller
		/// would.
		/// </summary>
		public XeditControl Control { get { return (XeditControl)Xedit.GetOcx(); } }
		public _DXeditEvents Sink { get { return Control.Sink; } }
		/// <summary>
		/// ArrayList.ToArray(typeof(string)) throws InvalidCastException if the control records
		/// anything that is not a string.
		/// </summary>
		public string Calls { get { return String.Join("|", (string[])Control.Calls.ToArray(typeof(string))); } }
		public bool Enabled(string key) { return Model.Commands.IsEnabled(key); }

		public string Messages
		{
			get
			{
				// Gives one ToString text per message, for example "SaveFileChanges <path>
				// [Yes/No/Cancel]" for a dialog, joined with "|".
				string[] texts = new string[Model.MessageList.Count];
				for (int i = 0; i < texts.Length; i++) texts[i] = Model.MessageList[i].ToString();
				return String.Join("|", texts);
			}
		}

		public bool Run(string key, params string[] arguments)
		{
			// The command goes to the "XEDIT" module; completing transfers afterwards makes
			// results such as FullEditFileName visible to the next assertion, so a test that must
			// see the state before the transfer calls Invoke itself.
			bool done = Model.Commands.Invoke("XEDIT", new CommandIdentifyer(key, arguments));
			Control.CompleteTransfers();
			return done;
		}

		/// <summary>
		/// A three-line file in the KRC: folder, opened with OpenFullEditBuffer in the given mode.
		/// </summary>
		public string Open(string name, string mode)
		{
			string path = Path.Combine(Folder, name);
			// An existing file is left untouched, so content saved by an earlier step survives a
			// reopen; a new file has exactly three lines, and the tests count on 3 lines, or 4
			// after one inserted line is saved.
			if (!File.Exists(path)) File.WriteAllLines(path, new string[] { "DEF " + name, "PTP HOME", "END" });
			Run("OpenFullEditBuffer", "KRC:\\" + name, mode);
			return path;
		}

		/// <summary>
		/// Opens a buffer as the controller does on its own, without the plug-in asking.
		/// </summary>
		public void Load(string name, EditModes editMode)
		{
			// The edit mode is passed to the control as its integer value.
			Control.OpenBufferEx(name, (int)editMode, -1, -1, 0);
			Control.CompleteTransfers();
		}

		public void Reply(string answer)
		{
			// Answered dialogs are skipped by their non-null Answer, so repeated calls answer
			// dialogs in the order they were raised; the test fails if Reply returns false or if
			// no dialog is waiting.
			foreach (object message in Model.MessageList)
			{
				DialogMessage dialog = message as DialogMessage;
				if ((dialog != null) && (dialog.Answer == null))
				{
					Assert.True(dialog.Reply(answer));
					Control.CompleteTransfers();
					return;
				}
			}
			Assert.Fail("no open dialog");
		}

		public void Dispose()
		{
			Xedit.Dispose();
		}

		void Add(params object[] values)
		{
			string[] texts = new string[values.Length];
			// Convert.ToString gives bools as True or False, enums by name and null as an empty
			// string, so an empty name leaves a trailing space, as in "IPNameChanged ".
			for (int i = 0; i < values.Length; i++) texts[i] = Convert.ToString(values[i]);
			Events.Add(String.Join(" ", texts));
		}

		/// <summary>
		/// Subscribes to the plug-in's events; the handlers turn every value they may change.
		/// </summary>
		public void Record()
		{
			// The tech-package service comes from the connected model, and JobTests shows that it
			// is the XEDIT itself, so call Record only after Connect.
			ITechPackages techPackages = (ITechPackages)Model.GetService(typeof(ITechPackages));
			Xedit.LineSelectChanged += new LineSelectChangedEventHandler(OnLineSelectChanged);
			Xedit.InsertLineProblem += new InsertLineProblemEventHandler(OnInsertLineProblem);
			Xedit.DeleteLineProblem += new DeleteLineProblemEventHandler(OnDeleteLineProblem);
			Xedit.ChangeLineProblem += new ChangeLineProblemEventHandler(OnChangeLineProblem);
			Xedit.ActiveBufferChanged += new ActiveBufferChangedEventHandler(OnActiveBufferChanged);
			Xedit.DoAutoLoad += new DoAutoLoadEventHandler(OnDoAutoLoad);
			Xedit.DisableStartProblem += new DisableStartProblemEventHandler(OnDisableStartProblem);
			Xedit.TransferCompleteEx += new TransferCompleteExEventHandler(OnTransferCompleteEx);
			Xedit.FileNotLoaded += new FileNotLoadedEventHandler(OnFileNotLoaded);
			Xedit.MarkerSet2Satz += new MarkerSet2SatzEventHandler(OnMarkerSet2Satz);
			Xedit.IPNameChanged += new IPNameChangedEventHandler(OnIPNameChanged);
			Xedit.IPChanged += new IPChangedEventHandler(OnIPChanged);
			Xedit.ReplaceBuffer += new ReplaceBufferEventHandler(OnReplaceBuffer);
			Xedit.LineChanged += new LineChangedEventHandler(OnLineChanged);
			Xedit.BufferClosed += new BufferClosedEventHandler(OnBufferClosed);
			Xedit.FullEditFileNameChanged += new FullEditFileNameChangedEventHandler(OnFullEditFileNameChanged);
			Xedit.EditModeChanged += new EditModeChangedEventHandler(OnEditModeChanged);
			Xedit.OnlineOptimizationChanged += new EventHandler(OnOnlineOptimizationChanged);
			techPackages.InlineFormClosed += new InlineFormClosedEventHandler(OnInlineFormClosed);
			techPackages.ShowParamList += new ShowParamListEventHandler(OnShowParamList);
			techPackages.InlineFormReady += new InlineFormReadyEventHandler(OnInlineFormReady);
			techPackages.HideParamList += new HideParamListEventHandler(OnHideParamList);
			techPackages.GetCurrentParams += new GetActualParamsEventHandler(OnGetCurrentParams);
		}

		void OnLineSelectChanged(object sender, LineSelectChangedEvent e) { Add("LineSelectChanged", e.SelectMode); }
		/// <summary>
		/// Each problem handler records the incoming reload flag and then inverts it; a flag passed
		/// through three of them in turn is recorded as False, True, False and ends up true.
		/// </summary>
		void OnInsertLineProblem(object sender, InsertLineProblemEvent e) { Add("InsertLineProblem", e.FileName, e.RecordNumber, e.Contents, e.reload); e.reload = !e.reload; }
		void OnDeleteLineProblem(object sender, DeleteLineProblemEvent e) { Add("DeleteLineProblem", e.FileName, e.RecordNumber, e.reload); e.reload = !e.reload; }
		void OnChangeLineProblem(object sender, ChangeLineProblemEvent e) { Add("ChangeLineProblem", e.FileName, e.RecordNumber, e.Contents, e.reload); e.reload = !e.reload; }
		void OnActiveBufferChanged(object sender, ActiveBufferChangedEventArgs e) { Add("ActiveBufferChanged", e.BufferName, e.BufferNumber); }
		/// <summary>
		/// Both answers are recorded first and then inverted, so the recorded line shows what the
		/// plug-in passed on and the caller gets the opposite back.
		/// </summary>
		void OnDoAutoLoad(object sender, DoAutoLoadEventArgs e) { Add("DoAutoLoad", e.DoIt, e.Name, e.Number, e.DisplayIt); e.DoIt = !e.DoIt; e.DisplayIt = !e.DisplayIt; }
		void OnDisableStartProblem(object sender, DisableStartProblemEvent e) { Add("DisableStartProblem", e.DoDisable, e.InternalLockCounter); }
		void OnTransferCompleteEx(object sender, TransferCompleteExEventArgs e) { Add("TransferCompleteEx", e.Type, e.Name); }
		void OnFileNotLoaded(object sender, FileNotLoadedEvent e) { Add("FileNotLoaded", e.MissingFile); }
		void OnMarkerSet2Satz(object sender, LineNumberChangedEventArgs e) { Add("MarkerSet2Satz", e.LineNumber); }
		void OnIPNameChanged(object sender, IPNameChangedEvent e) { Add("IPNameChanged", e.NewName); }
		void OnIPChanged(object sender, LineNumberChangedEventArgs e) { Add("IPChanged", e.LineNumber); }
		void OnReplaceBuffer(object sender, ReplaceBufferEvent e) { Add("ReplaceBuffer", e.DoIt, e.Number); e.DoIt = !e.DoIt; }
		void OnLineChanged(object sender, LineChangedEventArgs e) { Add("LineChanged", e.Edited); }
		void OnBufferClosed(object sender, BufferClosedEventArgs e) { Add("BufferClosed", e.FileName, e.EditMode, e.Changed); }
		void OnFullEditFileNameChanged(object sender, FullEditFileNameChangedEventArgs e) { Add("FullEditFileNameChanged", e.FileName); }
		void OnEditModeChanged(object sender, EditModeChangedEventArgs e) { Add("EditModeChanged", e.EditMode); }
		void OnOnlineOptimizationChanged(object sender, EventArgs e) { Add("OnlineOptimizationChanged"); }
		void OnInlineFormClosed(object sender, InlineFormClosedEventArgs e) { Add("InlineFormClosed", e.Module, e.Command, e.Variant, e.Accepted); }
		void OnShowParamList(object sender, ShowParamListEventArgs e) { Add("ShowParamList", e.FormatDescription, e.Handle); }
		void OnInlineFormReady(object sender, InlineFormReadyEventArgs e) { Add("InlineFormReady", e.Ready); }
		/// <summary>
		/// Appending "+" after recording marks the strings, so a later call with the same variables
		/// records "L+ H+" where this one recorded "L H".
		/// </summary>
		void OnHideParamList(object sender, HideParamListEventArgs e) { Add("HideParamList", e.StructureList, e.Handle, e.Undo); e.StructureList += "+"; e.Handle += "+"; }
		void OnGetCurrentParams(object sender, GetActualParamsEventArgs e) { Add("GetCurrentParams", e.StructureList, e.Handle, e.ChangedOnly); e.StructureList += "+"; e.Handle += "+"; }

		public string TakeEvents()
		{
			// Joins the events with "|" and clears the list, so the next call returns only events
			// raised after this one.
			string events = String.Join("|", (string[])Events.ToArray(typeof(string)));
			Events.Clear();
			return events;
		}
	}
}
