using System;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// A tech package registered before the control existed, waiting to be passed on.
	/// </summary>
	internal class TechPackageItem
	{
		public string Name;
		public object Parameter;

		public TechPackageItem(string name, object parameter)
		{
			Name = name;
			Parameter = parameter;
		}
	}
}
