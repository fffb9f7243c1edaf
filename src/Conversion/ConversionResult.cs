/*
 * Summarises one conversion run: the time it took, the diagnostics logged during it and the first
 * error, if any. Results can be merged with Add and rendered as a one-line status, optionally
 * followed by the messages.
 */
using System;
using System.Resources;
using System.Collections;
using System.Runtime.InteropServices;
using App.Core;

namespace Conversion
{
	/// <summary>
	/// Information about the execution of the rasper.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("F677A52B-D1C7-49e4-AEA1-11BE5CDA2B5B")]
	internal class ConversionResult
	{
		private Exception error;
		private TimeSpan duration;
		private ArrayList messages;

		/// <summary>
		/// Copies only recorder entries at position firstIndex or later. Passing the message count
		/// taken before a run therefore keeps just that run's messages, each turned into a
		/// Diagnostic.
		/// </summary>
		internal ConversionResult(TimeSpan duration, Recorder recorder, int firstIndex, Exception error)
		{
			messages = new ArrayList(recorder.Messages.Count - firstIndex);
			IEnumerator ie = recorder.Messages.GetEnumerator();
			int i = 0;

			while (ie.MoveNext())
			{
				if (i >= firstIndex)
				{
					LogEntry w = (LogEntry)ie.Current;
					messages.Add(new Diagnostic(w.Message, w.Data));
				}
				i++;
			}

			this.error = error;
			this.duration = duration;
		}

		internal ConversionResult(Exception error)
		{
			this.error = error;
			messages = new ArrayList();
			duration = new TimeSpan();
		}

		public ConversionResult()
		{
			error = null;
			duration = new TimeSpan();
			messages = new ArrayList();
		}

		public ArrayList Messages
		{
			get
			{
				return messages;
			}
		}

		public bool Succeeded
		{
			get
			{
				// Success means only that no exception was recorded; logged messages do not affect
				// it.
				return error == null;
			}
		}

		public Exception Error
		{
			get
			{
				return error;
			}
		}

		/// <summary>
		/// Messages are concatenated and durations summed, but an existing error is kept, so a
		/// merged result reports the first failure.
		/// </summary>
		public void Add(ConversionResult other)
		{
			messages.AddRange(other.messages);
			duration += other.duration;
			if(error == null)
				error = other.error;
		}
		
		public TimeSpan Duration
		{
			get
			{
				return duration;
			}
		}

		public string ToString(string prefix, bool includeMessages)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(prefix);
			// With prefix "Job", 1.234 seconds and no messages, this gives "Job succeed in 1.23
			// seconds with no messages". Without a prefix the sentence is capitalised.
			if (builder.Length > 0)
			{
				if (Succeeded == true)
					builder.AppendFormat(" succeed in {0} seconds with {1} messages", new object[] { duration.TotalSeconds.ToString("F2"), messages.Count == 0 ? "no" : messages.Count.ToString() });
				else
					builder.AppendFormat(" failed with message : {0}", new object[] { error.Message });
			}
			else
				if (Succeeded)
					builder.AppendFormat("Succeed in {0} seconds with {1} messages", new object[] { duration.TotalSeconds.ToString("F2"), messages.Count == 0 ? "no" : messages.Count.ToString() });
				else
					builder.AppendFormat("Failed with message : {0}", new object[] { error.Message });
			// Messages are listed one per line only for a successful result.
			if (includeMessages && Succeeded)
			{
				foreach (Diagnostic message in messages)
				{
					builder.AppendFormat("\n{0}", message.ToString());
				}
			}
			return builder.ToString();
		}

		public override string ToString()
		{
			// A null prefix leaves the builder empty, so the capitalised form is used.
			return ToString(null, true);
		}
	}
}
