using System;
using System.Collections;
using System.Xml.Serialization;
using BelneVel.PlugIn.XEditor;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// The key of a configuration set: a user mode and an edit mode.
	/// </summary>
	public class EditorState
	{
		short userMode;
		// Kept as a number, since without a buffer the edit mode is -1, which has no name.
		int editMode;

		public EditorState()
		{
		}

		public EditorState(short userMode, EditModes editMode)
		{
			this.userMode = userMode;
			this.editMode = (int)editMode;
		}

		public short UserMode
		{
			get { return userMode; }
			set { userMode = value; }
		}

		public int EditMode
		{
			get { return editMode; }
			set { editMode = value; }
		}

		public override bool Equals(object obj)
		{
			EditorState other = obj as EditorState;
			return (other != null) && (other.userMode == userMode) && (other.editMode == editMode);
		}

		public override int GetHashCode()
		{
			return (userMode << 8) ^ editMode;
		}
	}

	/// <summary>
	/// The editor's display settings for one state, or the root settings new states start from.
	/// </summary>
	public class XEditConfigSet
	{
		bool lineWrap;
		bool showDEFLine;
		bool showDetails;
		bool enableBlockFunktions;
		bool displayStatusBar;
		bool showLineNumbers;
		bool showSeparatorLines;
		bool useIPAsLineNumber;
		string backGroundBitmap = String.Empty;
		EditorState state;
		internal XEditConfigSet root;

		internal XEditConfigSet CopyFor(EditorState newState)
		{
			XEditConfigSet copy = (XEditConfigSet)MemberwiseClone();
			copy.state = newState;
			copy.root = this;
			return copy;
		}

		public EditorState State
		{
			get { return state; }
			set { state = value; }
		}

		public bool LineWrap
		{
			get { return lineWrap; }
			set { lineWrap = value; }
		}

		/// <summary>
		/// The definition line is kept in the root set: a state's set reports and changes the root's.
		/// </summary>
		public bool ShowDEFLine
		{
			get { return (root != null) ? root.ShowDEFLine : showDEFLine; }
			set
			{
				if (root != null) root.ShowDEFLine = value;
				else showDEFLine = value;
			}
		}

		public bool ShowDetails
		{
			get { return showDetails; }
			set { showDetails = value; }
		}

		public bool EnableBlockFunktions
		{
			get { return enableBlockFunktions; }
			set { enableBlockFunktions = value; }
		}

		public bool DisplayStatusBar
		{
			get { return displayStatusBar; }
			set { displayStatusBar = value; }
		}

		public bool ShowLineNumbers
		{
			get { return showLineNumbers; }
			set { showLineNumbers = value; }
		}

		public bool ShowSeparatorLines
		{
			get { return showSeparatorLines; }
			set { showSeparatorLines = value; }
		}

		public bool UseIPAsLineNumber
		{
			get { return useIPAsLineNumber; }
			set { useIPAsLineNumber = value; }
		}

		public string BackGroundBitmap
		{
			get { return backGroundBitmap; }
			set { backGroundBitmap = value; }
		}
	}

	/// <summary>
	/// The plug-in's configuration: the root set and one set per user mode and edit mode, stored
	/// as XML through the host's persistence.
	/// </summary>
	public class XEditConfigurations
	{
		XEditConfigSet rootConfig = new XEditConfigSet();
		ArrayList sets = new ArrayList();

		public XEditConfigSet RootConfig
		{
			get { return rootConfig; }
			set { rootConfig = value; }
		}

		[XmlArrayItem(typeof(XEditConfigSet))]
		public ArrayList Sets
		{
			get { return sets; }
			set { sets = value; }
		}

		/// <summary>
		/// The set stored for a state, made on first use with the root's values.
		/// </summary>
		public XEditConfigSet this[EditorState state]
		{
			get
			{
				foreach (XEditConfigSet set in sets)
				{
					if (state.Equals(set.State))
					{
						set.root = rootConfig;
						return set;
					}
				}
				XEditConfigSet newSet = rootConfig.CopyFor(state);
				sets.Add(newSet);
				return newSet;
			}
		}
	}
}
