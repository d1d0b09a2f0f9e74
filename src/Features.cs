/*
 * Maps the editor's named features onto the host's command table, keyed by each name's enum text.
 * Features keeps only the CommandManager, and its indexer builds a new Entry on every read, so
 * entries hold no state of their own and two entries for one name see the same enabled and checked
 * values. A CommandItem made through an entry is registered under that same key.
 */
using System;
using BelneVel.KRCModel.Commands;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// The editor's entries in the host's command table. An entry's key is its name's text, and
	/// its enabled and checked states are the host's states under that key.
	/// </summary>
	internal class Features
	{
		/// <summary>
		/// ProcedureIdentifier is a member's position, from ToggleShowDetails at 0 to PrintFiles at
		/// 26, so inserting or reordering members renumbers every later procedure.
		/// </summary>
		public enum Name
		{
			ToggleShowDetails,
			ToggleShowDefinitionLine,
			MoveMarkerToCursor,
			ToggleEnableBlockfunctions,
			ToggleShowSeparatorLines,
			ToggleUseInstructionPointerAsLineNumber,
			ToggleDisplayStatusBar,
			ToggleLineWrap,
			ToggleShowLineNumbers,
			ShowFileHandler,
			EditCut,
			EditCopy,
			EditPaste,
			EditDelete,
			InlineFormCommand,
			DisplayFindForm,
			DisplayReplaceForm,
			FoldMenu,
			CloseFullEditBuffer,
			ShowFullEditBuffer,
			OpenFullEditBuffer,
			ShowProgramBuffer,
			CommandMenu,
			TechnologyMenu,
			Cancel,
			PrintBuffer,
			PrintFiles
		}

		internal class Entry
		{
			CommandManager commands;
			Name name;

			public Entry(CommandManager commands, Name name)
			{
				this.commands = commands;
				this.name = name;
			}

			public bool Enabled
			{
				get { return commands.IsEnabled(name.ToString()); }
				set { commands.SetEnabled(name.ToString(), value); }
			}

			public bool Checked
			{
				get { return commands.IsChecked(name.ToString()); }
				set { commands.SetChecked(name.ToString(), value); }
			}

			public short ProcedureIdentifier
			{
				get { return (short)name; }
			}

			public CommandItem CreateCommandItem(CommandItem.CommandDelegate handler)
			{
				return new CommandItem(name.ToString(), handler);
			}
		}

		CommandManager commands;

		public Features(CommandManager commands)
		{
			this.commands = commands;
		}

		public Entry this[Name name]
		{
			get { return new Entry(commands, name); }
		}
	}
}
