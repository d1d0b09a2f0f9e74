using System;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// The kind of buffer change the control asks to confirm, as the control numbers it.
	/// </summary>
	internal enum ConfirmType : short
	{
	}

	/// <summary>
	/// A buffer change waiting for confirmation: its kind and the control's handle for it.
	/// </summary>
	internal class ConfirmData
	{
		ConfirmType type;
		int handle;

		public ConfirmData(ConfirmType type, int handle)
		{
			this.type = type;
			this.handle = handle;
		}

		public ConfirmType Type
		{
			get { return type; }
		}

		public int Handle
		{
			get { return handle; }
		}
	}
}
