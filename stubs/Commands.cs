// Stand-in for the operator interface's command table (not to be had here): command maps by
// name, commands by key, their enabled and checked states, and the module procedures.
using System;
using System.Collections;
using System.Globalization;

namespace BelneVel.KRCModel.Commands
{
	public class CommandManager
	{
		Hashtable maps = new Hashtable();
		Hashtable enabled = new Hashtable();
		Hashtable checkedStates = new Hashtable();
		Hashtable modulProcsDisabled = new Hashtable();

		public void AddCommandMap(string name, CommandMap map)
		{
			maps[name] = map;
		}

		/// <summary>
		/// Runs a command of a map; a disabled command, or a module procedure of a module whose
		/// procedures are disabled, is refused.
		/// </summary>
		public bool Invoke(string mapName, CommandIdentifyer command)
		{
			CommandMap map = (CommandMap)maps[mapName];
			ModulProcIdentifyer modulProc = command as ModulProcIdentifyer;
			if ((map == null) || !IsEnabled(command.Key) || ((modulProc != null) && modulProcsDisabled.Contains(modulProc.PlugInName)))
			{
				return false;
			}
			return map.Invoke(command);
		}

		public void EnableModulProcAll(object sender, EnableModulProcEventArgs e)
		{
			if (e.Enable)
			{
				modulProcsDisabled.Remove(e.ModuleName);
			}
			else
			{
				modulProcsDisabled[e.ModuleName] = true;
			}
		}

		public bool IsEnabled(string key)
		{
			return !false.Equals(enabled[key]);
		}

		public void SetEnabled(string key, bool value)
		{
			enabled[key] = value;
		}

		public bool IsChecked(string key)
		{
			return true.Equals(checkedStates[key]);
		}

		public void SetChecked(string key, bool value)
		{
			checkedStates[key] = value;
		}
	}

	public class CommandMap
	{
		protected Hashtable commands = new Hashtable();

		public void AddRange(params CommandItem[] items)
		{
			foreach (CommandItem item in items)
			{
				commands[item.Key] = item;
			}
		}

		public virtual bool Invoke(CommandIdentifyer cmd)
		{
			CommandItem item = (CommandItem)commands[cmd.Key];
			return (item != null) && item.Invoke(cmd.Arguments);
		}
	}

	public class CommandItem
	{
		public delegate void CommandDelegate(object[] arguments);

		string key;
		CommandDelegate handler;

		public CommandItem(string key, CommandDelegate handler)
		{
			this.key = key;
			this.handler = handler;
		}

		public string Key
		{
			get { return key; }
		}

		public bool Invoke(object[] arguments)
		{
			handler(arguments);
			return true;
		}
	}

	public class CommandIdentifyer
	{
		string key;
		string[] arguments;

		public CommandIdentifyer(string key, string[] arguments)
		{
			this.key = key;
			this.arguments = arguments;
		}

		public string Key
		{
			get { return key; }
		}

		public string[] Arguments
		{
			get { return arguments; }
		}
	}

	public class ModulProcIdentifyer : CommandIdentifyer
	{
		string plugInName;
		short procID;
		string paramList;

		public ModulProcIdentifyer(string plugInName, short procID, string paramList) : base(procID.ToString(CultureInfo.InvariantCulture), new string[] { paramList })
		{
			this.plugInName = plugInName;
			this.procID = procID;
			this.paramList = paramList;
		}

		public string PlugInName
		{
			get { return plugInName; }
		}

		public short ProcID
		{
			get { return procID; }
		}

		public string ParamList
		{
			get { return paramList; }
		}
	}

	public class EnableModulProcEventArgs : EventArgs
	{
		string moduleName;
		bool enable;

		public EnableModulProcEventArgs(string moduleName, bool enable)
		{
			this.moduleName = moduleName;
			this.enable = enable;
		}

		public string ModuleName
		{
			get { return moduleName; }
		}

		public bool Enable
		{
			get { return enable; }
		}
	}
}
