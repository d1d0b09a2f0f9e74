// The example host: it does the operator interface's part for the XEDIT plug-in and no more. It
// makes the model and the robot, connects a new XEDIT, and runs one line of standard input after
// the other, printing what each changed.
using System;
using System.Collections;
using System.IO;
using BelneVel.AxXeditLib;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Elements;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Interpreter;
using PrimaryInterOp.xedit;

namespace BelneVel.Example
{
	/// <summary>
	/// Main builds the objects and holds them here, Run applies one input line to them, and
	/// PrintChanges prints only what differs from its last print.
	/// </summary>
	class Program
	{
		static KrcModel model;
		static KrcRobot robot = new KrcRobot();
		static XEDIT xedit;
		/// <summary>
		/// Holds the last printed text of the five watched values, in PrintChanges' index order.
		/// All start null, so the first print shows each of them, and an unset one shows as empty
		/// text.
		/// </summary>
		static string[] shown = new string[5];
		/// <summary>
		/// Counts the messages already printed. The list is read from this index on, so only
		/// appended entries show.
		/// </summary>
		static int messagesShown;
		static int callsShown;

		/// <summary>
		/// Example.exe [folder mapped to KRC:] [settings folder]
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			model = new KrcModel((args.Length > 1) ? args[1] : Path.Combine(Path.GetTempPath(), "xedit-settings"));
			model.MapMetaPath("KRC:", Path.GetFullPath((args.Length > 0) ? args[0] : "KRC"));
			model.AddService(typeof(IRobot), robot);
			xedit = new XEDIT();
			// Subscribed before Connect, so a show request raised while connecting is already
			// answered.
			xedit.ShowRequest += new EventHandler(OnShowRequest);
			xedit.Connect(model);
			XeditControl control = (XeditControl)xedit.GetOcx();
			PrintChanges();

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				try
				{
					// An empty line splits into one empty word, which Run reports as unknown. A
					// line too short for its command throws in Run and is caught below.
					Run(line.Trim().Split(' '));
					// Skipped when Run throws.
					control.CompleteTransfers();
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
				PrintChanges();
			}
			xedit.Disconnect();
		}

		static void Run(string[] words)
		{
			switch (words[0])
			{
				case "XEDIT":
					// For a bare "XEDIT" line the length is -1, so the allocation throws and Main
					// prints the error.
					string[] arguments = new string[words.Length - 2];
					Array.Copy(words, 2, arguments, 0, arguments.Length);
					CommandIdentifyer command = new CommandIdentifyer(words[1], arguments);
					// A leading digit makes a module procedure, so "XEDIT 3 a b" becomes procedure
					// 3 with the parameter list "a b".
					if (Char.IsDigit(words[1], 0))
					{
						command = new ModulProcIdentifyer("XEDIT", Int16.Parse(words[1]), String.Join(" ", arguments));
					}
					bool done = model.Commands.Invoke("XEDIT", command);
					// The checked state is read under the second word, the same key a feature
					// entry uses.
					Console.WriteLine(words[1] + ": " + (done ? "done" : "refused") + (model.Commands.IsChecked(words[1]) ? ", checked" : ""));
					break;
				case "mode":
					robot.ModeOperation = (OperationModes)Enum.Parse(typeof(OperationModes), words[1], true);
					break;
				case "state":
					// "state go running" parses "goInterpreter", ignoring case, to GoInterpreter,
					// and "running" to Running.
					InterpreterTypes type = (InterpreterTypes)Enum.Parse(typeof(InterpreterTypes), words[1] + "Interpreter", true);
					robot.Interpreters[type].ProgramState = (ProStates)Enum.Parse(typeof(ProStates), words[2], true);
					break;
				case "usermode":
					model.UserMode = Int16.Parse(words[1]);
					break;
				case "answer":
					// Answers only the oldest unanswered dialog. An answer that is not one of its
					// choices leaves it open.
					foreach (object message in model.MessageList)
					{
						DialogMessage dialog = message as DialogMessage;
						if ((dialog != null) && (dialog.Answer == null))
						{
							if (!dialog.Reply(words[1])) Console.WriteLine("error: not an answer: " + words[1]);
							return;
						}
					}
					Console.WriteLine("error: no open dialog");
					break;
				default:
					Console.WriteLine("error: unknown line: " + words[0]);
					break;
			}
		}

		static void OnShowRequest(object sender, EventArgs e)
		{
			xedit.Show(new object[0]);
		}

		static void PrintChanges()
		{
			for (; messagesShown < model.MessageList.Count; messagesShown++)
			{
				object message = model.MessageList[messagesShown];
				Console.WriteLine(((message is DialogMessage) ? "dialog: " : "message: ") + message);
			}
			ArrayList calls = ((XeditControl)xedit.GetOcx()).Calls;
			for (; callsShown < calls.Count; callsShown++)
			{
				Console.WriteLine("control: " + calls[callsShown]);
			}
			PrintChange(0, "menu bar", xedit.MenuBar);
			PrintChange(1, "softkey bar", xedit.SoftKeyBar);
			PrintChange(2, "shown", xedit.IsPlugInVisible);
			PrintChange(3, "BufferName", xedit.BufferName);
			PrintChange(4, "FullEditFileName", xedit.FullEditFileName);
		}

		static void PrintChange(int index, string name, object value)
		{
			// Convert.ToString gives empty text for null, so a value going from null to empty text
			// prints nothing.
			string text = Convert.ToString(value);
			if (text != shown[index])
			{
				shown[index] = text;
				Console.WriteLine(name + ": " + text);
			}
		}
	}
}
