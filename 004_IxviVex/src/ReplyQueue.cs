/*
 * Writes the reply list to a text file as a header line followed by one formatted line per item.
 * LockQueue opens the same file as a shared read-write stream and records whether it was new, and
 * unLockQueue closes that stream. readReplyQueue only returns a new empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace IxviVex
{
	public class ReplyQueue
	{
		private string filename;

		private FileStream Q;

		/// <summary>
		/// True when LockQueue found no file at the path before opening it.
		/// </summary>
		private bool addHeader;

		public List<ReplyQueueItem> replyQ;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<ReplyQueueItem> readReplyQueue()
		{
			List<ReplyQueueItem> list = new List<ReplyQueueItem>();
			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void writeQueue()
		{
			if (eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.ePeOpZXsx(668))
			{
				return;
			}
			// Passing false overwrites any existing contents rather than appending.
			StreamWriter streamWriter = new StreamWriter(this.filename, false);
			ReplyQueue.WriteTextLine(streamWriter, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17762));
			foreach (ReplyQueueItem replyQueueItem in this.replyQ)
			{
				string format = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17858);
				object[] values = new object[4];
				// Only the date is kept; the time of day is dropped.
				values[0] = replyQueueItem.reply.ReplyDate.ToShortDateString();
				values[1] = replyQueueItem.reply.MessageID;
				values[2] = replyQueueItem.reply.MessageText;
				values[3] = replyQueueItem.reply.PhoneNumber;
				// The four values fill placeholders {0} to {3} of the format string.
				streamWriter.WriteLine(format, values);
			}
			streamWriter.Flush();
			streamWriter.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LockQueue()
		{
			// Checked before the stream is opened, because FileMode.OpenOrCreate makes the file exist,
			// so afterwards the check would always be false.
			this.addHeader = !File.Exists(this.filename);
			this.Q = new FileStream(this.filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unLockQueue()
		{
			// Q stays null if LockQueue was never called.
			if (this.Q != null)
			{
				this.Q.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteTextLine(object writer, object text)
		{
			((TextWriter)writer).WriteLine((string)text);
		}
	}
}
