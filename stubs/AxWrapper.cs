// Stand-in for the operator interface's ActiveX wrapper base (not to be had here, and Mono's AxHost
// has no COM): it makes the editor control from its CLSID, connects the plug-in to the model and
// keeps what the plug-in hands to the host (menu bar, softkey bar, commands, show requests).
using System;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn;
using PrimaryInterOp.xedit;

namespace BelneVel.AxWrapper
{
	public abstract class AxWrapperBase : UserControl, IPlugIn
	{
		/// <summary>
		/// What the plug-in uses of an ActiveX host: OLE colour numbers and the event connection.
		/// </summary>
		protected class AxHost
		{
			public static Color GetColorFromOleColor(uint color)
			{
				return ColorTranslator.FromOle((int)color);
			}

			public static uint GetOleColorFromColor(Color color)
			{
				return (uint)ColorTranslator.ToOle(color);
			}

			public class ConnectionPointCookie
			{
				XeditControl source;

				/// <summary>
				/// The event interface argument is ignored and the sink is only stored on the
				/// control. WinForms' AxHost.ConnectionPointCookie instead looks up the source's
				/// COM connection point for that interface and advises the sink there.
				/// </summary>
				public ConnectionPointCookie(object source, object sink, Type eventInterface)
				{
					this.source = (XeditControl)source;
					this.source.Sink = (_DXeditEvents)sink;
				}

				public void Disconnect()
				{
					source.Sink = null;
				}
			}
		}

		protected AxHost.ConnectionPointCookie cookie;
		protected internal KrcModel krcModel;
		protected string moduleName;
		protected IPlugIn thisPlugIn;
		protected PlugInDisplay thisPlugInDisplay;
		string clsid;
		object ocx;
		CommandMap commandMap;
		MenuBarIdentifyer menuBar;
		MenuBarIdentifyer softKeyBar;

		public event EventHandler ShowRequest;

		protected AxWrapperBase(string clsid, DispMode displayState, CmdBarMode commandBarMode)
		{
			this.clsid = clsid;
			moduleName = GetType().Name;
			thisPlugIn = this;
			thisPlugInDisplay = new PlugInDisplay(this, displayState);
		}

		public object GetOcx()
		{
			return ocx;
		}

		public void Connect(KrcModel model)
		{
			krcModel = model;
			foreach (Type type in typeof(XeditControl).Assembly.GetTypes())
			{
				if (type.IsClass && type.GUID == new Guid(clsid))
				{
					ocx = Activator.CreateInstance(type);
				}
			}
			AttachInterfaces();
			CreateSink();
			_InitOCX();
			OnConnection();
		}

		public void Disconnect()
		{
			OnDisconnection();
			_ExitOCX();
			DetachSink();
		}

		protected virtual void OnConnection()
		{
			_UserMode = krcModel.UserMode;
			krcModel.UserModeChanged += new EventHandler(OnUserModeChanged);
		}

		protected virtual void OnDisconnection()
		{
			krcModel.UserModeChanged -= new EventHandler(OnUserModeChanged);
		}

		protected virtual void OnUserModeChanged(object sender, EventArgs ea)
		{
			_UserMode = krcModel.UserMode;
		}

		protected virtual void CreateSink()
		{
		}

		protected virtual void DetachSink()
		{
		}

		protected virtual void AttachInterfaces()
		{
		}

		protected internal virtual void SetSoftKeyBar(string module, string name)
		{
			softKeyBar = new MenuBarIdentifyer(module, name);
		}

		public MenuBarIdentifyer SoftKeyBar
		{
			get { return softKeyBar; }
		}

		protected void SetMenuBar(MenuBarIdentifyer menu)
		{
			menuBar = menu;
		}

		protected virtual MenuBarIdentifyer GetMenuBarIntern()
		{
			return menuBar;
		}

		public MenuBarIdentifyer MenuBar
		{
			get { return GetMenuBarIntern(); }
		}

		public virtual void Show(object[] parameter)
		{
		}

		protected void RaiseShowRequest()
		{
			RaiseShowRequest(false);
		}

		protected void RaiseShowRequest(bool redisplay)
		{
			if (ShowRequest != null)
			{
				ShowRequest(this, EventArgs.Empty);
			}
		}

		public bool IsPlugInVisible
		{
			get { return Visible; }
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			OnIsPlugInVisibleChanged();
		}

		protected virtual void OnIsPlugInVisibleChanged()
		{
		}

		protected void SetCommandMap(CommandMap map)
		{
			commandMap = map;
		}

		string IPlugIn.ModuleName
		{
			get { return moduleName; }
		}

		CommandMap IPlugIn.Commands
		{
			get { return commandMap; }
		}

		public void IncParam(short index, bool plus, short step)
		{
			_IncParam(index, plus, step);
		}

		public short LogLevel
		{
			get { return _LogLevel; }
			set { _LogLevel = value; }
		}

		public uint OleBackColor
		{
			get { return _BackColor; }
			set { _BackColor = value; }
		}

		protected abstract void _InitOCX();
		protected abstract void _ExitOCX();
		protected abstract short _ModulProc(short procID, string parameterList);
		protected abstract void _IncParam(short nIndex, bool bPlus, short nStep);
		protected abstract void _NewConDB();
		protected abstract void _NewLanguage();
		protected abstract short _LogLevel { get; set; }
		protected abstract uint _BackColor { get; set; }
		protected abstract short _UserMode { get; set; }
		protected abstract int _DefaultWidth { get; }
	}

	/// <summary>
	/// The base of the plug-in's event sink: help goes to the model, and the softkey bar the
	/// control asks for goes to the plug-in.
	/// </summary>
	public class AxEventMulticasterBase
	{
		protected AxWrapperBase parent;

		public AxEventMulticasterBase(AxWrapperBase parent)
		{
			this.parent = parent;
		}

		protected void Help(string module, string dbKey)
		{
			parent.krcModel.Help(module, dbKey);
		}

		internal void RequestSoftKeyBar(string name)
		{
			parent.SetSoftKeyBar(((IPlugIn)parent).ModuleName, name);
		}
	}
}
