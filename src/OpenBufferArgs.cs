/*
 * Holds an open request's arguments, set once by the constructor and only read afterwards.
 * UserDialogs stores it with the save-changes question, and that question's answer reopens it
 * through OpenBuffer after closing the current buffer, unless the user picks Cancel.
 */
using System;
using BelneVel.PlugIn.XEditor;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// An open request as it was made, kept while the current buffer is being closed.
	/// </summary>
	internal class OpenBufferArgs
	{
		string fullName;
		EditModes editMode;
		/// <summary>
		/// The record to place the cursor on; it is passed to OpenBuffer unchanged.
		/// </summary>
		short cursorSatz;
		short cursorColumn;
		OpenModes openMode;

		public OpenBufferArgs(string fullName, EditModes editMode, short cursorSatz, short cursorColumn, OpenModes openMode)
		{
			this.fullName = fullName;
			this.editMode = editMode;
			this.cursorSatz = cursorSatz;
			this.cursorColumn = cursorColumn;
			this.openMode = openMode;
		}

		public string FullName
		{
			get { return fullName; }
		}

		public EditModes EditMode
		{
			get { return editMode; }
		}

		public short CursorSatz
		{
			get { return cursorSatz; }
		}

		public short CursorColumn
		{
			get { return cursorColumn; }
		}

		public OpenModes OpenMode
		{
			get { return openMode; }
		}
	}
}
