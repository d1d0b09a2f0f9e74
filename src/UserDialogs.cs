using System;
using BelneVel.KRCModel.Elements;
using BelneVel.PlugIn.XEditor;

namespace BelneVel.AxXeditLib
{
	/// <summary>
	/// The questions XEDIT hands to the user. The host answers them later, so each call returns at
	/// once and the answer carries out the decision.
	/// </summary>
	internal class UserDialogs
	{
		const string Yes = "Yes";
		const string No = "No";
		const string Cancel = "Cancel";

		/// <summary>
		/// One question and what its answer needs to carry out the decision.
		/// </summary>
		private class Question
		{
			XEDIT xedit;
			BofMessages key;
			internal OpenBufferArgs oba;
			internal ConfirmData cd;
			internal PrintFlags flags;
			internal string[] files;

			public Question(XEDIT xedit, BofMessages key)
			{
				this.xedit = xedit;
				this.key = key;
			}

			public void Ask(string[] answers, params string[] args)
			{
				MessageHelper.SendDialog(key, answers, new DialogAnswerHandler(OnAnswer), args);
			}

			void OnAnswer(string answer)
			{
				bool yes = (answer == Yes);
				switch (key)
				{
					case BofMessages.SaveFileChanges:
						// Cancel keeps the buffer open and opens nothing.
						if (answer == Cancel) return;
						xedit.CloseBuffer(yes);
						xedit.RefreshProStates();
						if (oba != null) xedit.OpenBuffer(oba);
						break;
					case BofMessages.ConfirmBufferModification:
						xedit.ContinueBufferModification(cd, yes);
						break;
					case BofMessages.PrintOnlySelectedText:
						xedit.PrintFile(yes ? (flags | PrintFlags.MarkedLines) : flags);
						break;
					case BofMessages.PrintWithOpendFolds:
						xedit.PrintFiles(files, yes ? (flags | PrintFlags.OpendLinesOnly) : flags);
						break;
				}
			}
		}

		XEDIT xedit;

		public UserDialogs(XEDIT xedit)
		{
			this.xedit = xedit;
		}

		public void ConfirmFileChanges(string fileName, OpenBufferArgs oba)
		{
			Question question = new Question(xedit, BofMessages.SaveFileChanges);
			question.oba = oba;
			question.Ask(new string[] { Yes, No, Cancel }, fileName);
		}

		/// <summary>
		/// The change waits, so false is returned; the answer continues it or drops it.
		/// </summary>
		public bool ConfirmBufferModification(ConfirmData cd)
		{
			Question question = new Question(xedit, BofMessages.ConfirmBufferModification);
			question.cd = cd;
			question.Ask(new string[] { Yes, No });
			return false;
		}

		public void PrintOnlySelectedText(PrintFlags flags)
		{
			Question question = new Question(xedit, BofMessages.PrintOnlySelectedText);
			question.flags = flags;
			question.Ask(new string[] { Yes, No });
		}

		public void PrintWithOpendFolds(string[] files, PrintFlags flags)
		{
			Question question = new Question(xedit, BofMessages.PrintWithOpendFolds);
			question.flags = flags;
			question.files = files;
			question.Ask(new string[] { Yes, No }, String.Join(";", files));
		}
	}
}
