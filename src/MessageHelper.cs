using System;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Elements;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// Messages the plug-in reports through an exception.
	/// </summary>
	internal enum Messages
	{
		InvalidModeForOnlineOpt
	}

	/// <summary>
	/// Messages the plug-in sends to the host's message list, and the questions it asks there.
	/// </summary>
	internal enum BofMessages
	{
		FileCannotBeEdited,
		SaveDialogSuppressed,
		XEditNoInsertInOpenFold,
		FileToLarge,
		SearchRegion,
		SearchNoFind,
		SearchNotfound,
		ReplaceCount,
		SaveFileChanges,
		ConfirmBufferModification,
		PrintOnlySelectedText,
		PrintWithOpendFolds
	}

	/// <summary>
	/// Sends the plug-in's messages and questions to the host's message list.
	/// </summary>
	internal class MessageHelper
	{
		internal static KrcModel krcModel;

		private MessageHelper()
		{
		}

		public static void SendInfo(BofMessages key, params string[] args)
		{
			krcModel.AddMessage(new InfoMessage(key.ToString(), args));
		}

		public static InfoMessage CreateInfo(Messages key)
		{
			return new InfoMessage(key.ToString(), new string[0]);
		}

		/// <summary>
		/// Asks a question; the handler is called once the user has answered it.
		/// </summary>
		public static void SendDialog(BofMessages key, string[] answers, DialogAnswerHandler handler, params string[] args)
		{
			krcModel.AddMessage(new DialogMessage(key.ToString(), args, answers, handler));
		}
	}
}
