// Stand-in for the controller's "xedit" ActiveX editor control (not to be had here, and Mono has
// no COM): its interface, its events, and a plain control that keeps buffers, cursor, selection,
// marker and properties, reports to the connected sink, and logs what only its windows would do.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using BelneVel.AxWrapper;
using BelneVel.PlugIn.XEditor;

namespace PrimaryInterOp.xedit
{
	public interface _DXedit
	{
		uint StandardColor { get; set; }
		uint FoldColor { get; set; }
		uint OpenFoldColor { get; set; }
		uint InFoldColor { get; set; }
		uint ChildFoldColor { get; set; }
		uint OpenChildFoldColor { get; set; }
		uint CursorBackColor { get; set; }
		uint CursorAndMarkerColor { get; set; }
		uint MarkerColor { get; set; }
		uint BackColor { get; set; }
		bool DEFVisible { get; set; }
		bool EnableBlockFunktions { get; set; }
		bool LimitedVisibility { get; set; }
		bool DrawSeparatorLines { get; set; }
		bool DisplaySatznummern { get; set; }
		bool DisplayStatusBar { get; set; }
		bool LineBreak { get; set; }
		bool LineNumbers { get; set; }
		bool SearchOnlyVisibleLines { get; set; }
		bool Folded { get; set; }
		bool TextSelected { get; set; }
		bool BufferModified { get; }
		bool DataListPossiblyModified { get; }
		string BackGroundBitmapName { get; set; }
		string LineContents { get; set; }
		string LastLineContents { get; set; }
		string InstrLine { get; set; }
		short ExDebug { get; set; }
		short CursorIPLine { get; set; }
		short CursorLine { get; set; }
		short CursorColumn { get; set; }
		short InstrPointer { get; set; }
		short LogLevel { get; set; }
		short UserMode { get; set; }
		short NumberOfReplacements { get; }
		short NumberOfBuffers { get; }
		short EditMode { get; }
		object SelectedLines { get; }
		void InitOCX();
		void ExitOCX();
		void FlushLineBuffer();
		void IWantANewSoftkeybarNow();
		void IncParam(bool bPlus, short nStep);
		short ModulProc(short procID, string parameterList);
		bool Marker2Cursor();
		bool RemoveSelection();
		bool ExtendSelection(short line);
		bool StartSelection(short line);
		bool CloseParent();
		short GetNummerByKernName(string name);
		string GetKernName(short number);
		bool SelectBufferByKernName(string name);
		bool SelectBufferByNumber(short number);
		short IP2LineNumber(short iP);
		bool Jump2Marker();
		short SetInstrPtr(short nr);
		void UnFoldAll(bool foldThem);
		void UnFoldAllParentsAndChilds(bool foldThem, bool foldChilds);
		bool InsertLineOrDescr(string text);
		bool DeleteLineOrDescr();
		short GetLineOrDescr(out string text);
		bool SetMarker(bool showIt, short record);
		bool EditDelete();
		bool EditPaste();
		bool EditCut();
		bool EditCopy();
		bool FindNext(string findThis);
		bool CloseFindForm();
		void DisplayFindForm();
		bool ReplaceAll();
		bool ReplaceNext();
		bool CloseReplaceForm();
		void DisplayReplaceForm();
		bool IsLinked(string fileName);
		bool PrintFile(short flags);
		short PrintFiles(string fileNames, short flags);
		bool NewFile();
		short OpenBufferEx(string name, int editMode, short cursorSatz, short cursorColumn, int openMode);
		void CloseBuffer(bool bSave);
		bool ContinueBufferModification(short nType, int internalData, bool doIt);
		bool EditChange();
		string GetCommandList(string strModule, string strGroup);
		bool InitTechPack(string szModul, ref object par);
		bool InsertNewCmdEx(string strModule, string strCmd, string strVariant, bool closeOldForm);
		bool ChangedParamList(string szStructureList, string szHandle);
		bool TouchUp(string szPos, short nPointParam);
		bool CancelInlineForm();
		bool AcceptInlineForm();
	}

	public interface _DXeditEvents
	{
		void ShowHelp(string strModule, string strDbKey);
		void BofMessage(short errorId);
		void BufferTooLarge(string bufferName);
		void FindResult(short resultCode);
		void ConfirmBufferModification(short nType, int internalData, ref bool bIsAllowed);
		void LineSelectChanged(bool selectMode);
		void InsertLineProblem(string fileName, short recordNumber, string contents, ref bool reload);
		void DeleteLineProblem(string fileName, short recordNumber, ref bool reload);
		void ChangeLineProblem(string fileName, short recordNumber, string contents, ref bool reload);
		void NewActiveBuffer(string bufferName, short bufferNumber);
		void DoAutoLoad(ref bool doIt, string name, short number, ref bool displayIt);
		void DisableStartProblem(bool doDisable, int internalLockCounter);
		void TransferCompleteEx(short typ, string name);
		void ModeOPChanged(short newMode);
		void FileNotLoaded(string missingFile);
		void PROState0Changed(short newState);
		void InlineFormClosed(string szModule, string szCmd, string szVariant, bool bAccepted);
		void ShowParamList(string szFormatDescr, string szHandle);
		void InlineFormReady(bool bReady);
		void MarkerSet2Satz(short satzNummer);
		void HideParamList(ref string strStructureList, ref string strHandle, bool bUndo);
		void GetActualParams(ref string strStructureList, ref string strHandle, bool bChangedOnly);
		void InsertLineInKern(ref bool isOk);
		void PROModeChanged(short newMode);
		void ChangeLineInKern(ref bool isOk);
		void PROStateChanged(short newState);
		void IPNameChanged(string newName);
		void IPChanged(short newIP);
		void TransferComplete(short typ);
		void ReplaceBuffer(ref bool doIt, short number);
		void LineChanged(bool edited);
	}

	[Guid("6a298efa-145d-11cf-a7ed-0020af468f81")]
	public class XeditControl : _DXedit
	{
		class Buffer
		{
			public string Name;
			public short EditMode;
			public short Transfer;
			public bool Modified;
			public bool DataListModified;
			public ArrayList Lines;
		}

		_DXeditEvents sink;
		ArrayList buffers = new ArrayList();
		ArrayList pending = new ArrayList();
		ArrayList clipboard = new ArrayList();
		ArrayList calls = new ArrayList();
		Hashtable techPacks = new Hashtable();
		int current = -1;
		int newFiles;
		short cursorLine, cursorColumn, selectionStart, selectionEnd, marker;
		uint standardColor, foldColor, openFoldColor, inFoldColor, childFoldColor, openChildFoldColor, cursorBackColor, cursorAndMarkerColor, markerColor, backColor;
		bool defVisible, enableBlockFunktions, limitedVisibility, drawSeparatorLines, displaySatznummern, displayStatusBar, lineBreak, lineNumbers, searchOnlyVisibleLines, folded;
		string backGroundBitmapName = String.Empty, lastLineContents = String.Empty, instrLine = String.Empty;
		short exDebug, cursorIPLine, instrPointer, logLevel, userMode, numberOfReplacements;

		/// <summary>
		/// The connected event sink; the host reports through it what only a real control would.
		/// </summary>
		public _DXeditEvents Sink
		{
			get { return sink; }
			set { sink = value; }
		}

		/// <summary>
		/// The calls only the real control's windows would carry out, with their arguments.
		/// </summary>
		public ArrayList Calls
		{
			get { return calls; }
		}

		void Log(params object[] call)
		{
			string[] words = new string[call.Length];
			for (int i = 0; i < call.Length; i++)
			{
				words[i] = Convert.ToString(call[i]);
			}
			calls.Add(String.Join(" ", words));
		}

		Buffer Current
		{
			get { return (current >= 0) ? (Buffer)buffers[current] : null; }
		}

		int Find(string name)
		{
			for (int i = 0; i < buffers.Count; i++)
			{
				if (String.Compare(((Buffer)buffers[i]).Name, name, true) == 0) return i;
			}
			return -1;
		}

		void Select(int number)
		{
			if (number != current)
			{
				current = number;
				selectionStart = 0;
				if (sink != null) sink.NewActiveBuffer(Current.Name, (short)number);
				IWantANewSoftkeybarNow();
			}
		}

		bool Edited(bool dataList)
		{
			if (Current == null) return false;
			Current.Modified = true;
			Current.DataListModified |= dataList;
			return true;
		}

		/// <summary>
		/// Completes the pending transfers as the controller would: each buffer arrives, is reported
		/// with TransferCompleteEx and becomes the current one.
		/// </summary>
		public void CompleteTransfers()
		{
			ArrayList done = pending;
			pending = new ArrayList();
			foreach (Buffer buffer in done)
			{
				if (Find(buffer.Name) < 0) buffers.Add(buffer);
				if (sink != null) sink.TransferCompleteEx(buffer.Transfer, buffer.Name);
				Select(Find(buffer.Name));
			}
		}

		void Queue(string name, int editMode, Notify transfer)
		{
			Buffer buffer = new Buffer();
			buffer.Name = name;
			buffer.EditMode = (short)editMode;
			buffer.Transfer = (short)transfer;
			buffer.Lines = File.Exists(name) ? new ArrayList(File.ReadAllLines(name)) : new ArrayList();
			pending.Add(buffer);
		}

		public short OpenBufferEx(string name, int editMode, short cursorSatz, short cursorColumn, int openMode)
		{
			Queue(name, editMode, Notify.RetrieveComplete);
			return 1;
		}

		public bool NewFile()
		{
			newFiles++;
			Queue("NEW" + newFiles + ".SRC", (int)EditModes.CanEdit, Notify.NewComplete);
			return true;
		}

		public void CloseBuffer(bool bSave)
		{
			Buffer buffer = Current;
			if (buffer == null) return;
			if (bSave && File.Exists(buffer.Name))
			{
				File.WriteAllLines(buffer.Name, (string[])buffer.Lines.ToArray(typeof(string)));
			}
			buffers.RemoveAt(current);
			current = -1;
			if (buffers.Count > 0) Select(buffers.Count - 1);
			else IWantANewSoftkeybarNow();
		}

		public short NumberOfBuffers { get { return (short)buffers.Count; } }
		public short EditMode { get { return (Current != null) ? Current.EditMode : (short)-1; } }
		public bool BufferModified { get { return (Current != null) && Current.Modified; } }
		public bool DataListPossiblyModified { get { return (Current != null) && Current.DataListModified; } }

		public string GetKernName(short number)
		{
			if (number == -1) return (Current != null) ? Current.Name : String.Empty;
			return ((number >= 0) && (number < buffers.Count)) ? ((Buffer)buffers[number]).Name : String.Empty;
		}

		public short GetNummerByKernName(string name) { return (short)Find(name); }

		public bool SelectBufferByKernName(string name)
		{
			return SelectBufferByNumber((short)Find(name));
		}

		public bool SelectBufferByNumber(short number)
		{
			if ((number < 0) || (number >= buffers.Count)) return false;
			Select(number);
			return true;
		}

		public bool IsLinked(string fileName) { return Find(fileName) >= 0; }

		public void IWantANewSoftkeybarNow()
		{
			string[] bars = new string[] { "SKB_EMPTY", "SKB_FULL", "SKB_READONLY", "SKB_READONLY_DIRECT", "SKB_UNEDITABLE" };
			AxEventMulticasterBase multicaster = sink as AxEventMulticasterBase;
			if (multicaster != null) multicaster.RequestSoftKeyBar(bars[EditMode + 1]);
		}

		public short CursorLine { get { return cursorLine; } set { cursorLine = value; } }
		public short CursorColumn { get { return cursorColumn; } set { cursorColumn = value; } }

		bool OnLine
		{
			get { return (Current != null) && (cursorLine > 0) && (cursorLine <= Current.Lines.Count); }
		}

		public string LineContents
		{
			get { return OnLine ? (string)Current.Lines[cursorLine - 1] : String.Empty; }
			set { if (OnLine && Edited(false)) Current.Lines[cursorLine - 1] = value; }
		}

		public short GetLineOrDescr(out string text)
		{
			text = LineContents;
			return cursorLine;
		}

		public bool InsertLineOrDescr(string text)
		{
			if (!Edited(false)) return false;
			Current.Lines.Insert(Math.Min(cursorLine, Current.Lines.Count), text);
			cursorLine++;
			return true;
		}

		public bool DeleteLineOrDescr()
		{
			if (!OnLine) return false;
			Current.Lines.RemoveAt(cursorLine - 1);
			return Edited(false);
		}

		public bool StartSelection(short line)
		{
			selectionStart = selectionEnd = line;
			return Current != null;
		}

		public bool ExtendSelection(short line)
		{
			selectionEnd = line;
			return selectionStart > 0;
		}

		public bool RemoveSelection()
		{
			bool wasSelected = TextSelected;
			selectionStart = 0;
			return wasSelected;
		}

		public bool TextSelected
		{
			get { return (Current != null) && (selectionStart > 0); }
			set { if (value) StartSelection(cursorLine); else RemoveSelection(); }
		}

		public object SelectedLines
		{
			get
			{
				if (!TextSelected) return new string[0];
				int first = Math.Min(selectionStart, selectionEnd) - 1;
				int count = Math.Min(Math.Max(selectionStart, selectionEnd), Current.Lines.Count) - first;
				return Current.Lines.GetRange(first, Math.Max(count, 0)).ToArray(typeof(string));
			}
		}

		public bool EditCopy()
		{
			if (!TextSelected) return false;
			clipboard = new ArrayList((string[])SelectedLines);
			return true;
		}

		public bool EditCut()
		{
			return EditCopy() && EditDelete();
		}

		public bool EditDelete()
		{
			if (!TextSelected) return DeleteLineOrDescr();
			Current.Lines.RemoveRange(Math.Min(selectionStart, selectionEnd) - 1, ((string[])SelectedLines).Length);
			selectionStart = 0;
			return Edited(false);
		}

		public bool EditPaste()
		{
			if ((clipboard.Count == 0) || !Edited(false)) return false;
			Current.Lines.InsertRange(Math.Min(cursorLine, Current.Lines.Count), clipboard);
			return true;
		}

		public bool SetMarker(bool showIt, short record)
		{
			marker = showIt ? record : (short)0;
			return Current != null;
		}

		public bool Marker2Cursor() { return SetMarker(true, cursorLine); }

		public bool Jump2Marker()
		{
			if ((Current == null) || (marker == 0)) return false;
			cursorLine = marker;
			return true;
		}

		public short InstrPointer { get { return instrPointer; } set { instrPointer = value; } }

		public short SetInstrPtr(short nr)
		{
			instrPointer = nr;
			return IP2LineNumber(nr);
		}

		public short IP2LineNumber(short iP) { return iP; }

		public bool FindNext(string findThis)
		{
			short found = 0;
			for (int i = cursorLine; (Current != null) && (i < Current.Lines.Count) && (found == 0); i++)
			{
				if (((string)Current.Lines[i]).IndexOf(findThis) >= 0)
				{
					cursorLine = (short)(i + 1);
					found = 1;
				}
			}
			if (sink != null) sink.FindResult(found);
			return found == 1;
		}

		public short NumberOfReplacements { get { return numberOfReplacements; } }

		/// <summary>
		/// The host sets what the real control's replace form would have counted.
		/// </summary>
		public void SetNumberOfReplacements(short count)
		{
			numberOfReplacements = count;
		}

		public bool InitTechPack(string szModul, ref object par)
		{
			techPacks[szModul] = par;
			return true;
		}

		public string GetCommandList(string strModule, string strGroup)
		{
			return Convert.ToString(techPacks[strModule]);
		}

		public bool InsertNewCmdEx(string strModule, string strCmd, string strVariant, bool closeOldForm)
		{
			Log("InsertNewCmdEx", strModule, strCmd, strVariant, closeOldForm);
			return Edited(true);
		}

		public bool TouchUp(string szPos, short nPointParam)
		{
			Log("TouchUp", szPos, nPointParam);
			return Edited(true);
		}

		public bool AcceptInlineForm()
		{
			Log("AcceptInlineForm");
			return Edited(true);
		}

		public bool CancelInlineForm() { Log("CancelInlineForm"); return true; }
		public bool EditChange() { Log("EditChange"); return true; }
		public bool ChangedParamList(string szStructureList, string szHandle) { Log("ChangedParamList", szStructureList, szHandle); return true; }
		public short ModulProc(short procID, string parameterList) { Log("ModulProc", procID, parameterList); return 0; }
		public void IncParam(bool bPlus, short nStep) { Log("IncParam", bPlus, nStep); }
		public bool ContinueBufferModification(short nType, int internalData, bool doIt) { Log("ContinueBufferModification", nType, internalData, doIt); return true; }
		public bool PrintFile(short flags) { Log("PrintFile", flags); return true; }
		public short PrintFiles(string fileNames, short flags) { Log("PrintFiles", fileNames, flags); return 0; }
		public void DisplayFindForm() { Log("DisplayFindForm"); }
		public bool CloseFindForm() { Log("CloseFindForm"); return true; }
		public void DisplayReplaceForm() { Log("DisplayReplaceForm"); }
		public bool CloseReplaceForm() { Log("CloseReplaceForm"); return true; }
		public bool ReplaceAll() { Log("ReplaceAll"); return true; }
		public bool ReplaceNext() { Log("ReplaceNext"); return true; }
		public void UnFoldAll(bool foldThem) { Log("UnFoldAll", foldThem); }
		public void UnFoldAllParentsAndChilds(bool foldThem, bool foldChilds) { Log("UnFoldAllParentsAndChilds", foldThem, foldChilds); }
		public bool CloseParent() { Log("CloseParent"); return true; }
		public void FlushLineBuffer() { Log("FlushLineBuffer"); }
		public void InitOCX() { Log("InitOCX"); }
		public void ExitOCX() { Log("ExitOCX"); }

		public uint StandardColor { get { return standardColor; } set { standardColor = value; } }
		public uint FoldColor { get { return foldColor; } set { foldColor = value; } }
		public uint OpenFoldColor { get { return openFoldColor; } set { openFoldColor = value; } }
		public uint InFoldColor { get { return inFoldColor; } set { inFoldColor = value; } }
		public uint ChildFoldColor { get { return childFoldColor; } set { childFoldColor = value; } }
		public uint OpenChildFoldColor { get { return openChildFoldColor; } set { openChildFoldColor = value; } }
		public uint CursorBackColor { get { return cursorBackColor; } set { cursorBackColor = value; } }
		public uint CursorAndMarkerColor { get { return cursorAndMarkerColor; } set { cursorAndMarkerColor = value; } }
		public uint MarkerColor { get { return markerColor; } set { markerColor = value; } }
		public uint BackColor { get { return backColor; } set { backColor = value; } }
		public bool DEFVisible { get { return defVisible; } set { defVisible = value; } }
		public bool EnableBlockFunktions { get { return enableBlockFunktions; } set { enableBlockFunktions = value; } }
		public bool LimitedVisibility { get { return limitedVisibility; } set { limitedVisibility = value; } }
		public bool DrawSeparatorLines { get { return drawSeparatorLines; } set { drawSeparatorLines = value; } }
		public bool DisplaySatznummern { get { return displaySatznummern; } set { displaySatznummern = value; } }
		public bool DisplayStatusBar { get { return displayStatusBar; } set { displayStatusBar = value; } }
		public bool LineBreak { get { return lineBreak; } set { lineBreak = value; } }
		public bool LineNumbers { get { return lineNumbers; } set { lineNumbers = value; } }
		public bool SearchOnlyVisibleLines { get { return searchOnlyVisibleLines; } set { searchOnlyVisibleLines = value; } }
		public bool Folded { get { return folded; } set { folded = value; } }
		public string BackGroundBitmapName { get { return backGroundBitmapName; } set { backGroundBitmapName = value; } }
		public string LastLineContents { get { return lastLineContents; } set { lastLineContents = value; } }
		public string InstrLine { get { return instrLine; } set { instrLine = value; } }
		public short ExDebug { get { return exDebug; } set { exDebug = value; } }
		public short CursorIPLine { get { return cursorIPLine; } set { cursorIPLine = value; } }
		public short LogLevel { get { return logLevel; } set { logLevel = value; } }
		public short UserMode { get { return userMode; } set { userMode = value; } }
	}
}
