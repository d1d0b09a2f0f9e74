// Stand-in for the operator interface's model of the controller (not to be had here): user mode,
// services, settings store, command table, meta paths, the message list and help.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Elements;

namespace BelneVel.KRCModel
{
	public class KrcModel : IServiceProvider
	{
		short userMode;
		Hashtable services = new Hashtable();
		Hashtable metaPaths = new Hashtable();
		Persistence persistence;
		CommandManager commands = new CommandManager();
		ArrayList messageList = new ArrayList();
		ArrayList helpRequests = new ArrayList();

		public event EventHandler UserModeChanged;

		public KrcModel(string settingsFolder)
		{
			persistence = new Persistence(settingsFolder);
		}

		public short UserMode
		{
			get { return userMode; }
			set
			{
				userMode = value;
				if (UserModeChanged != null)
				{
					UserModeChanged(this, EventArgs.Empty);
				}
			}
		}

		public void AddService(Type serviceType, object service)
		{
			services[serviceType] = service;
		}

		public object GetService(Type serviceType)
		{
			return services[serviceType];
		}

		public Persistence Persistence
		{
			get { return persistence; }
		}

		public CommandManager Commands
		{
			get { return commands; }
		}

		public void MapMetaPath(string metaName, string folder)
		{
			metaPaths[metaName.ToUpper(CultureInfo.InvariantCulture)] = folder;
		}

		/// <summary>
		/// "KRC:\R1\A.SRC" becomes the file A.SRC in the folder R1 of the folder mapped to "KRC:".
		/// </summary>
		public string ExpandMetaPath(string path)
		{
			int colon = path.IndexOf(':');
			string folder = (colon > 0) ? (string)metaPaths[path.Substring(0, colon + 1).ToUpper(CultureInfo.InvariantCulture)] : null;
			if (folder == null)
			{
				return path;
			}
			return Path.Combine(folder, path.Substring(colon + 1).Replace('\\', '/').TrimStart('/'));
		}

		public ArrayList MessageList
		{
			get { return messageList; }
		}

		public void AddMessage(InfoMessage message)
		{
			messageList.Add(message);
		}

		public ArrayList HelpRequests
		{
			get { return helpRequests; }
		}

		public void Help(string module, string dbKey)
		{
			helpRequests.Add(module + ":" + dbKey);
		}
	}

	/// <summary>
	/// Stores an owner's settings as XML, one file per owner's class in the settings folder.
	/// </summary>
	public class Persistence
	{
		string folder;

		public Persistence(string folder)
		{
			this.folder = folder;
		}

		string FileOf(object owner)
		{
			return Path.Combine(folder, owner.GetType().Name + ".xml");
		}

		public object Deserialize(object owner, Type type)
		{
			if (!File.Exists(FileOf(owner)))
			{
				return Activator.CreateInstance(type);
			}
			using (FileStream stream = File.OpenRead(FileOf(owner)))
			{
				return new XmlSerializer(type).Deserialize(stream);
			}
		}

		public void Serialize(object owner, object value)
		{
			Directory.CreateDirectory(folder);
			using (FileStream stream = File.Create(FileOf(owner)))
			{
				new XmlSerializer(value.GetType()).Serialize(stream, value);
			}
		}
	}

	public class KRCException : Exception
	{
		public KRCException(InfoMessage info) : base(info.ToString())
		{
		}
	}
}

namespace BelneVel.KRCModel.Elements
{
	public class InfoMessage
	{
		string key;
		string[] arguments;

		public InfoMessage(string key, string[] arguments)
		{
			this.key = key;
			this.arguments = arguments;
		}

		public override string ToString()
		{
			return (key + " " + String.Join(" ", arguments)).Trim();
		}
	}

	public delegate void DialogAnswerHandler(string answer);

	/// <summary>
	/// A question to the user: it keeps its possible answers and calls back once when answered.
	/// </summary>
	public class DialogMessage : InfoMessage
	{
		string[] answers;
		string answer;
		DialogAnswerHandler handler;

		public DialogMessage(string key, string[] arguments, string[] answers, DialogAnswerHandler handler) : base(key, arguments)
		{
			this.answers = answers;
			this.handler = handler;
		}

		/// <summary>
		/// Null until the dialog is answered.
		/// </summary>
		public string Answer
		{
			get { return answer; }
		}

		public bool Reply(string text)
		{
			foreach (string possible in answers)
			{
				if ((answer == null) && (String.Compare(possible, text, true, CultureInfo.InvariantCulture) == 0))
				{
					answer = possible;
					handler(possible);
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			return base.ToString() + " [" + String.Join("/", answers) + "]";
		}
	}
}
