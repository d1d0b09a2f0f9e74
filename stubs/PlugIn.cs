// Stand-in for the operator interface's plug-in framework (not to be had here): the attributes
// the host reads from a plug-in, its display object and its menu bar names.
using System;
using System.Windows.Forms;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	public enum DispPlacement { Unspecified }

	public enum DispMode { Hidden = 0, SizeableInPlugInArea }

	public enum CmdBarMode { }

	public enum PlugInRole { BaseKr60 }

	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInPlacementAttribute : Attribute
	{
		public DispMode DisplayMode;

		public PlugInPlacementAttribute(DispPlacement placement)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInEditorAttribute : Attribute
	{
		public bool CanProgramCorrection;
		public bool CanDebug;

		public PlugInEditorAttribute(string[] fileTypes)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInQualityAttribute : Attribute
	{
		public PlugInQualityAttribute(PlugInRole role)
		{
		}
	}

	public interface IPlugIn
	{
		string ModuleName { get; }
		CommandMap Commands { get; }
	}

	/// <summary>
	/// How the host displays a plug-in: Hidden hides its control, any other mode shows it.
	/// </summary>
	public class PlugInDisplay
	{
		Control owner;
		DispMode displayMode;

		public PlugInDisplay(Control owner, DispMode displayMode)
		{
			this.owner = owner;
			DisplayMode = displayMode;
		}

		public DispMode DisplayMode
		{
			get { return displayMode; }
			set
			{
				displayMode = value;
				owner.Visible = (value != DispMode.Hidden);
			}
		}
	}

	public class MenuBarIdentifyer
	{
		string module;
		string name;

		public MenuBarIdentifyer(string module, string name)
		{
			this.module = module;
			this.name = name;
		}

		public override string ToString()
		{
			return module + "/" + name;
		}
	}
}
