// Stand-in for the operator interface's editor interface (not to be had here): the interfaces an
// editor plug-in offers, their enums, and the events' handlers and arguments.
using System;
using System.Globalization;
using System.IO;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn.XEditor
{
	public enum EditModes { CanEdit, ReadOnly, EditOnlyDirectMemory, TemporaryUneditAble }

	public enum OpenModes { None }

	public enum DebugModes { NoDebug, ReadOnly, OnlineOptimization }

	[Flags]
	public enum PrintFlags { NoFlags = 0, MarkedLines = 1, OpendLinesOnly = 2 }

	public enum Notify { RetrieveComplete, NewComplete, FileDelete, FileSelected, FileDlgComplete, RetrieveIncomplete, FileSaveAsComplete }

	public interface IXEditor
	{
		EditModes EditMode { get; }
	}

	public interface ITechPackages
	{
		void SelectCursorLine();
		bool ChangeCommand();
		string GetCommandList(string strModule, string strGroup);
		bool InitTechPack(string szModul, ref object par);
		bool InsertCmd(string strModule, string strCmd, string strVariant, bool closeOldForm);
		bool ChangedParamList(string szStructureList, string szHandle);
		bool TouchUp(string szPos, short nPointParam);
		bool CancelInlineForm();
		bool AcceptInlineForm();
		bool Invoke(CommandIdentifyer cmd);
		event InlineFormClosedEventHandler InlineFormClosed;
		event ShowParamListEventHandler ShowParamList;
		event InlineFormReadyEventHandler InlineFormReady;
		event HideParamListEventHandler HideParamList;
		event GetActualParamsEventHandler GetCurrentParams;
	}

	public interface IEditorDebug
	{
		DebugModes DebugMode { get; set; }
		bool OnlineOptimization { get; set; }
		event EventHandler OnlineOptimizationChanged;
		bool CanOnlineOptimization { get; }
		bool CanDebug { get; }
	}

	public delegate void LineSelectChangedEventHandler(object sender, LineSelectChangedEvent e);
	public delegate void InsertLineProblemEventHandler(object sender, InsertLineProblemEvent e);
	public delegate void DeleteLineProblemEventHandler(object sender, DeleteLineProblemEvent e);
	public delegate void ChangeLineProblemEventHandler(object sender, ChangeLineProblemEvent e);
	public delegate void ActiveBufferChangedEventHandler(object sender, ActiveBufferChangedEventArgs e);
	public delegate void DoAutoLoadEventHandler(object sender, DoAutoLoadEventArgs e);
	public delegate void DisableStartProblemEventHandler(object sender, DisableStartProblemEvent e);
	public delegate void TransferCompleteExEventHandler(object sender, TransferCompleteExEventArgs e);
	public delegate void FileNotLoadedEventHandler(object sender, FileNotLoadedEvent e);
	public delegate void MarkerSet2SatzEventHandler(object sender, LineNumberChangedEventArgs e);
	public delegate void IPNameChangedEventHandler(object sender, IPNameChangedEvent e);
	public delegate void IPChangedEventHandler(object sender, LineNumberChangedEventArgs e);
	public delegate void ReplaceBufferEventHandler(object sender, ReplaceBufferEvent e);
	public delegate void LineChangedEventHandler(object sender, LineChangedEventArgs e);
	public delegate void BufferClosedEventHandler(object sender, BufferClosedEventArgs e);
	public delegate void BufferOpeningEventHandler(object sender, BufferOpeningEventArgs e);
	public delegate void InlineFormClosedEventHandler(object sender, InlineFormClosedEventArgs e);
	public delegate void ShowParamListEventHandler(object sender, ShowParamListEventArgs e);
	public delegate void InlineFormReadyEventHandler(object sender, InlineFormReadyEventArgs e);
	public delegate void HideParamListEventHandler(object sender, HideParamListEventArgs e);
	public delegate void GetActualParamsEventHandler(object sender, GetActualParamsEventArgs e);
	public delegate void FullEditFileNameChangedEventHandler(object sender, FullEditFileNameChangedEventArgs e);
	public delegate void EditModeChangedEventHandler(object sender, EditModeChangedEventArgs e);

	public class LineSelectChangedEvent : EventArgs
	{
		bool selectMode;
		public LineSelectChangedEvent(bool selectMode) { this.selectMode = selectMode; }
		public bool SelectMode { get { return selectMode; } }
	}

	/// <summary>
	/// A line the kernel could not take; reload goes back to the control.
	/// </summary>
	public class DeleteLineProblemEvent : EventArgs
	{
		string fileName;
		short recordNumber;
		public bool reload;
		public DeleteLineProblemEvent(string fileName, short recordNumber, bool reload)
		{
			this.fileName = fileName;
			this.recordNumber = recordNumber;
			this.reload = reload;
		}
		public string FileName { get { return fileName; } }
		public short RecordNumber { get { return recordNumber; } }
	}

	public class ChangeLineProblemEvent : DeleteLineProblemEvent
	{
		string contents;
		public ChangeLineProblemEvent(string fileName, short recordNumber, string contents, bool reload) : base(fileName, recordNumber, reload) { this.contents = contents; }
		public string Contents { get { return contents; } }
	}

	public class InsertLineProblemEvent : ChangeLineProblemEvent
	{
		public InsertLineProblemEvent(string fileName, short recordNumber, string contents, bool reload) : base(fileName, recordNumber, contents, reload) { }
	}

	public class ActiveBufferChangedEventArgs : EventArgs
	{
		string bufferName;
		short bufferNumber;
		public ActiveBufferChangedEventArgs(string bufferName, short bufferNumber) { this.bufferName = bufferName; this.bufferNumber = bufferNumber; }
		public string BufferName { get { return bufferName; } }
		public short BufferNumber { get { return bufferNumber; } }
	}

	public class DoAutoLoadEventArgs : EventArgs
	{
		bool doIt;
		string name;
		short number;
		bool displayIt;
		public DoAutoLoadEventArgs(bool doIt, string name, short number, bool displayIt) { this.doIt = doIt; this.name = name; this.number = number; this.displayIt = displayIt; }
		public bool DoIt { get { return doIt; } set { doIt = value; } }
		public string Name { get { return name; } }
		public short Number { get { return number; } }
		public bool DisplayIt { get { return displayIt; } set { displayIt = value; } }
	}

	public class DisableStartProblemEvent : EventArgs
	{
		bool doDisable;
		int internalLockCounter;
		public DisableStartProblemEvent(bool doDisable, int internalLockCounter) { this.doDisable = doDisable; this.internalLockCounter = internalLockCounter; }
		public bool DoDisable { get { return doDisable; } }
		public int InternalLockCounter { get { return internalLockCounter; } }
	}

	public class TransferCompleteExEventArgs : EventArgs
	{
		Notify type;
		string name;
		public TransferCompleteExEventArgs(Notify type, string name) { this.type = type; this.name = name; }
		public Notify Type { get { return type; } }
		public string Name { get { return name; } }
	}

	public class FileNotLoadedEvent : EventArgs
	{
		string missingFile;
		public FileNotLoadedEvent(string missingFile) { this.missingFile = missingFile; }
		public string MissingFile { get { return missingFile; } }
	}

	public class LineNumberChangedEventArgs : EventArgs
	{
		short lineNumber;
		public LineNumberChangedEventArgs(short lineNumber) { this.lineNumber = lineNumber; }
		public short LineNumber { get { return lineNumber; } }
	}

	public class IPNameChangedEvent : EventArgs
	{
		string newName;
		public IPNameChangedEvent(string newName) { this.newName = newName; }
		public string NewName { get { return newName; } }
	}

	public class ReplaceBufferEvent : EventArgs
	{
		bool doIt;
		short number;
		public ReplaceBufferEvent(bool doIt, short number) { this.doIt = doIt; this.number = number; }
		public bool DoIt { get { return doIt; } set { doIt = value; } }
		public short Number { get { return number; } }
	}

	public class LineChangedEventArgs : EventArgs
	{
		bool edited;
		public LineChangedEventArgs(bool edited) { this.edited = edited; }
		public bool Edited { get { return edited; } }
	}

	public class BufferClosedEventArgs : EventArgs
	{
		string fileName;
		EditModes editMode;
		short bufferNumber;
		bool changed;
		public BufferClosedEventArgs(string fileName, EditModes editMode, short bufferNumber, bool changed) { this.fileName = fileName; this.editMode = editMode; this.bufferNumber = bufferNumber; this.changed = changed; }
		public string FileName { get { return fileName; } }
		public EditModes EditMode { get { return editMode; } }
		public short BufferNumber { get { return bufferNumber; } }
		public bool Changed { get { return changed; } }
	}

	public class BufferOpeningEventArgs : EventArgs
	{
		string fullName;
		EditModes editMode;
		short cursorLine;
		short cursorColumn;
		OpenModes openMode;
		public BufferOpeningEventArgs(string fullName, EditModes editMode, short cursorLine, short cursorColumn, OpenModes openMode) { this.fullName = fullName; this.editMode = editMode; this.cursorLine = cursorLine; this.cursorColumn = cursorColumn; this.openMode = openMode; }
		public string FullName { get { return fullName; } }
		public EditModes EditMode { get { return editMode; } set { editMode = value; } }
		public short CursorLine { get { return cursorLine; } }
		public short CursorColumn { get { return cursorColumn; } }
		public OpenModes CurrentOpenMode { get { return openMode; } set { openMode = value; } }
	}

	public class InlineFormClosedEventArgs : EventArgs
	{
		string module;
		string command;
		string variant;
		bool accepted;
		public InlineFormClosedEventArgs(string module, string command, string variant, bool accepted) { this.module = module; this.command = command; this.variant = variant; this.accepted = accepted; }
		public string Module { get { return module; } }
		public string Command { get { return command; } }
		public string Variant { get { return variant; } }
		public bool Accepted { get { return accepted; } }
	}

	public class ShowParamListEventArgs : EventArgs
	{
		string formatDescription;
		string handle;
		public ShowParamListEventArgs(string formatDescription, string handle) { this.formatDescription = formatDescription; this.handle = handle; }
		public string FormatDescription { get { return formatDescription; } }
		public string Handle { get { return handle; } }
	}

	public class InlineFormReadyEventArgs : EventArgs
	{
		bool ready;
		public InlineFormReadyEventArgs(bool ready) { this.ready = ready; }
		public bool Ready { get { return ready; } }
	}

	/// <summary>
	/// A parameter list handed over by the control; the strings go back to it.
	/// </summary>
	public class ParamListEventArgs : EventArgs
	{
		string structureList;
		string handle;
		public ParamListEventArgs(string structureList, string handle) { this.structureList = structureList; this.handle = handle; }
		public string StructureList { get { return structureList; } set { structureList = value; } }
		public string Handle { get { return handle; } set { handle = value; } }
	}

	public class GetActualParamsEventArgs : ParamListEventArgs
	{
		bool changedOnly;
		public GetActualParamsEventArgs(string structureList, string handle, bool changedOnly) : base(structureList, handle) { this.changedOnly = changedOnly; }
		public bool ChangedOnly { get { return changedOnly; } }
	}

	public class HideParamListEventArgs : ParamListEventArgs
	{
		bool undo;
		public HideParamListEventArgs(string structureList, string handle, bool undo) : base(structureList, handle) { this.undo = undo; }
		public bool Undo { get { return undo; } }
	}

	public class FullEditFileNameChangedEventArgs : EventArgs
	{
		string fileName;
		public FullEditFileNameChangedEventArgs(string fileName) { this.fileName = fileName; }
		public string FileName { get { return fileName; } }
	}

	public class EditModeChangedEventArgs : EventArgs
	{
		EditModes editMode;
		public EditModeChangedEventArgs(EditModes editMode) { this.editMode = editMode; }
		public EditModes EditMode { get { return editMode; } }
	}
}

namespace BelneVel.PlugIn.Editor
{
	public class EditorFile
	{
		public enum FileType { None, Source, Data, Text }

		public static FileType GetFileType(string name)
		{
			if ((name == null) || (name.Length == 0))
			{
				return FileType.None;
			}
			switch (Path.GetExtension(name).ToUpper(CultureInfo.InvariantCulture))
			{
				case ".SRC":
				case ".SUB":
					return FileType.Source;
				case ".DAT":
					return FileType.Data;
				default:
					return FileType.Text;
			}
		}

		/// <summary>
		/// Compares two file names as the controller does: without regard to case.
		/// </summary>
		public static int CompareKRCFileName(string a, string b)
		{
			return String.Compare(a, b, true, CultureInfo.InvariantCulture);
		}
	}
}
