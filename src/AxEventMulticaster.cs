/*
 * Receives the editor control's _DXeditEvents callbacks and forwards them to the XEDIT passed to
 * the constructor, mostly through its On and Raise methods. Each forwarding method casts the
 * parent held by the base class back to XEDIT, so that parent must stay an XEDIT. Ref arguments
 * pass straight through, so whatever a handler leaves in them goes back to the control. Several
 * callbacks have empty bodies and never reach the parent.
 */
using System;
using System.Windows.Forms;
using PrimaryInterOp.xedit;
using BelneVel.AxWrapper;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// This class is propagated to a VB wrapper that uses it to call our .NET
	/// event handlers.
	/// </summary>
	internal class AxEventMulticaster : AxEventMulticasterBase, _DXeditEvents
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">The object using this multicaster.</param>
		public AxEventMulticaster(XEDIT parent) : base(parent)
		{
		}

		#region _DXeditEvents Members

		/// <summary>
		/// Help requests are the only event handed to the base class instead of the parent control.
		/// </summary>
		public virtual void ShowHelp(string strModule, string strDbKey)
		{
			base.Help(strModule, strDbKey);
		}

		public virtual void BofMessage(short errorId)
		{
			((XEDIT)(base.parent)).OnBofMessage(errorId);
		}

		public virtual void BufferTooLarge(string bufferName)
		{
			((XEDIT)(base.parent)).OnBufferTooLarge(bufferName);
		}

		public virtual void FindResult(short resultCode)
		{
			((XEDIT)(base.parent)).OnFindResult(resultCode);
		}

		public virtual void ConfirmBufferModification(short nType, int internalData, ref bool bIsAllowed)
		{
			ConfirmType type;

			try
			{
				// The short code becomes a ConfirmType and is packed with internalData into a
				// ConfirmData, so the handler gets a typed value instead of two raw numbers.
				type = (ConfirmType)nType;
			}
			catch(InvalidCastException cast)
			{
				throw new ArgumentException("Parameter nType could not be casted to ConfirmTypes in ConfirmBufferModification", "nType", cast);
			}

			// The parent's return value goes back to the control through the ref parameter. If the
			// parent returns false, bIsAllowed is false.
			bIsAllowed = ((XEDIT)(base.parent)).OnConfirmBufferModification(new ConfirmData(type, internalData));
		}

		public virtual void LineSelectChanged(bool selectMode)
		{
			((XEDIT)(base.parent)).RaiseLineSelectChanged(selectMode);
		}

		/// <summary>
		/// reload starts with the value the control passed and ends with whatever the handler
		/// leaves in it. The delete and change variants below work the same way.
		/// </summary>
		public virtual void InsertLineProblem(string fileName, short recordNumber, string contents, ref bool reload)
		{
			((XEDIT)(base.parent)).RaiseInsertLineProblem(fileName, recordNumber, contents, ref reload);
		}

		public virtual void DeleteLineProblem(string fileName, short recordNumber, ref bool reload)
		{
			((XEDIT)(base.parent)).RaiseDeleteLineProblem(fileName, recordNumber, ref reload);
		}

		public virtual void ChangeLineProblem(string fileName, short recordNumber, string contents, ref bool reload)
		{
			((XEDIT)(base.parent)).RaiseChangeLineProblem(fileName, recordNumber, contents, ref reload);
		}

		public virtual void NewActiveBuffer(string bufferName, short bufferNumber)
		{
			((XEDIT)(base.parent)).RaiseNewActiveBuffer(bufferName, bufferNumber);
		}

		/// <summary>
		/// Both doIt and displayIt are ref, so a handler may change either before the control reads
		/// them back.
		/// </summary>
		public virtual void DoAutoLoad(ref bool doIt, string name, short number, ref bool displayIt)
		{
			((XEDIT)(base.parent)).RaiseDoAutoLoad(ref doIt, name, number, ref displayIt);
		}

		public virtual void DisableStartProblem(bool doDisable, int internalLockCounter)
		{
			((XEDIT)(base.parent)).RaiseDisableStartProblem(doDisable, internalLockCounter);
		}

		public virtual void TransferCompleteEx(short typ, string name)
		{
			((XEDIT)(base.parent)).RaiseTransferCompleteEx(typ, name);
		}

		/// <summary>
		/// Mode changes stop here. PROModeChanged below is the mode callback that reaches the
		/// parent.
		/// </summary>
		public virtual void ModeOPChanged(short newMode)
		{
		}

		public virtual void FileNotLoaded(string missingFile)
		{
			((XEDIT)(base.parent)).RaiseFileNotLoaded(missingFile);
		}

		public virtual void PROState0Changed(short newState)
		{
		}

		public virtual void InlineFormClosed(string szModule, string szCmd, string szVariant, bool bAccepted)
		{
			((XEDIT)(base.parent)).RaiseInlineFormClosed(szModule, szCmd, szVariant, bAccepted);
		}

		public virtual void ShowParamList(string szFormatDescr, string szHandle)
		{
			((XEDIT)(base.parent)).RaiseShowParamList(szFormatDescr, szHandle);
		}

		public virtual void InlineFormReady(bool bReady)
		{
			((XEDIT)(base.parent)).RaiseInlineFormReady(bReady);
		}

		public virtual void MarkerSet2Satz(short satzNummer)
		{
			((XEDIT)(base.parent)).RaiseMarkerSet2Satz(satzNummer);
		}

		/// <summary>
		/// The structure list and the handle travel in both directions, and the handler's final
		/// strings are returned to the control. GetActualParams works the same way.
		/// </summary>
		public virtual void HideParamList(ref string strStructureList, ref string strHandle, bool bUndo)
		{
			((XEDIT)(base.parent)).RaiseHideParamList(ref strStructureList, ref strHandle, bUndo);
		}

		public virtual void GetActualParams(ref string strStructureList, ref string strHandle, bool bChangedOnly)
		{
			((XEDIT)(base.parent)).RaiseGetActualParams(ref strStructureList, ref strHandle, bChangedOnly);
		}

		/// <summary>
		/// With an empty body, isOk keeps the value the control passed in. ChangeLineInKern behaves
		/// the same.
		/// </summary>
		public virtual void InsertLineInKern(ref bool isOk)
		{
		}

		public virtual void PROModeChanged(short newMode)
		{
			((XEDIT)(base.parent)).OnPROModeChanged(newMode);
		}

		public virtual void ChangeLineInKern(ref bool isOk)
		{
		}

		/// <summary>
		/// This calls PROStateChanged directly on the parent, not an On or Raise method.
		/// </summary>
		public virtual void PROStateChanged(short newState)
		{
			((XEDIT)(base.parent)).PROStateChanged(newState);
		}

		public virtual void IPNameChanged(string newName)
		{
			((XEDIT)(base.parent)).RaiseIPNameChanged(newName); 
		}

		public virtual void IPChanged(short newIP)
		{
			((XEDIT)(base.parent)).RaiseIPChanged(newIP);		
		}

		/// <summary>
		/// This plain transfer notice is dropped. Only TransferCompleteEx, which also carries a
		/// name, is forwarded.
		/// </summary>
		public virtual void TransferComplete(short typ)
		{
		}

		public virtual void ReplaceBuffer(ref bool doIt, short number)
		{
			((XEDIT)(base.parent)).RaiseReplaceBuffer(ref doIt, number);
		}
		
		public virtual void LineChanged(bool edited)
		{
			((XEDIT)(base.parent)).RaiseLineChanged(edited);
		}

		#endregion
	}
}
