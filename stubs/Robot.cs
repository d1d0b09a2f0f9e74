// Stand-in for the controller's robot and its two interpreters (not to be had here): an operation
// mode and program states that the host sets and that raise their events.
using System;
using BelneVel.KRCModel.Robot.Interpreter;

namespace BelneVel.KRCModel.Robot
{
	public enum OperationModes { T1, T2, Auto, Ext }

	public delegate void ModeOperationChangedEventHandler(object sender, ModeOperationChangedEventArgs e);

	public class ModeOperationChangedEventArgs : EventArgs
	{
		OperationModes newModeOp;

		public ModeOperationChangedEventArgs(OperationModes newModeOp)
		{
			this.newModeOp = newModeOp;
		}

		public OperationModes NewModeOp
		{
			get { return newModeOp; }
		}
	}

	public interface IRobot
	{
		event ModeOperationChangedEventHandler ModeOperationChanged;
		InterpreterList Interpreters { get; }
	}

	public class KrcRobot : IRobot
	{
		OperationModes modeOperation;
		InterpreterList interpreters = new InterpreterList();

		public event ModeOperationChangedEventHandler ModeOperationChanged;

		public OperationModes ModeOperation
		{
			get { return modeOperation; }
			set
			{
				modeOperation = value;
				if (ModeOperationChanged != null)
				{
					ModeOperationChanged(this, new ModeOperationChangedEventArgs(value));
				}
			}
		}

		public InterpreterList Interpreters
		{
			get { return interpreters; }
		}
	}
}

namespace BelneVel.KRCModel.Robot.Interpreter
{
	public enum InterpreterTypes { GoInterpreter, CoInterpreter }

	public enum ProStates { Resetted, Disconnected, StopNotRdy, Stop, Running, Program_OnlineOptMode }

	public delegate void ProgramStateChangedEventHandler(object sender, ProgramStateChangedEventArgs e);

	public class ProgramStateChangedEventArgs : EventArgs
	{
		ProStates newProState;

		public ProgramStateChangedEventArgs(ProStates newProState)
		{
			this.newProState = newProState;
		}

		public ProStates NewProState
		{
			get { return newProState; }
		}
	}

	public class KrcInterpreter
	{
		ProStates programState;
		string[] linkList = new string[0];

		public event ProgramStateChangedEventHandler ProgramStateChanged;

		public ProStates ProgramState
		{
			get { return programState; }
			set
			{
				programState = value;
				if (ProgramStateChanged != null)
				{
					ProgramStateChanged(this, new ProgramStateChangedEventArgs(value));
				}
			}
		}

		public string[] LinkList
		{
			get { return linkList; }
			set { linkList = value; }
		}
	}

	public class InterpreterList
	{
		KrcInterpreter[] interpreters = new KrcInterpreter[] { new KrcInterpreter(), new KrcInterpreter() };

		public KrcInterpreter this[InterpreterTypes type]
		{
			get { return interpreters[(int)type]; }
		}
	}
}
