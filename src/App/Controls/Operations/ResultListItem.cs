/*
 * Builds one row of a results list view from a finished operation and keeps two text renderings of
 * it. The constructor adds the columns in a fixed order, then flattens the message tree into text
 * for Summary, a readable report, and for Details, a comma-separated line. The exception overload
 * chains to it and only adds the exception.
 */
using System;
using System.Windows.Forms;
using App.Core;
using App.Controls.Operations;
using App.Controls.Common;

namespace App.Controls.Operations
{
	/// <summary>
	/// A log entry describing the result of an operation.
	/// </summary>
	internal class ResultListItem : System.Windows.Forms.ListViewItem
	{
		///<summary>Messages </summary>
		private System.Collections.ArrayList treeNodes = null;
		
		///<summary>Message</summary>
		public System.Collections.ArrayList TreeNodes
		{
			get { return treeNodes; }
		}
			  
		///<summary>Type</summary>
		private ResultKind kind;

        public ResultKind Type
		{
			get { return kind;	}
		}

		private string outputPath;

		public string OutputPath
		{
			get { return outputPath;	}
		}
		
		private String summary = String.Empty;
		private String details = String.Empty;

		public String Summary 
		{
			get {return summary;}
		}

		public String Details 
		{
			get {return details;}
		}
		///<summary>Exception</summary>
		private System.Exception exception;
		///<summary>Exception</summary>
		public System.Exception Exception
		{
			get { return exception; }
		}

		///<summary>Constructor</summary>
		///<param name="fileName">The file</param>
		///<param name="kind">The state</param>
		///<param name="duration">The time used to process</param>
		///<param name="messageCount">No of messages</param>
		///<param name="nodes">The message tree nodes</param>
		///<param name="outputPath">The output path</param>
        public ResultListItem(
			string fileName, 
            ResultKind kind, 
			string duration, 
			int messageCount, 
			System.Collections.ArrayList nodes, String outputPath)
		{
			// The row's own text is the first sub-item, so Details later begins with the file
			// name.
			Text = fileName;
			this.kind = kind;

			// The time shown is when this row is built, not when the operation began.
			String time =  TimeFormatter.FormatTime(System.DateTime.Now);

			SubItems.Add(time);

			switch (kind)
			{
                case ResultKind.Failed:
				{
					SubItems.Add("Failed");
					break;
				}
                case ResultKind.Succeeded:
				{
					SubItems.Add("Succeeded");
					break;
				}
				default:
				{
					SubItems.Add("Unknown");
					break;
				}
			}

			SubItems.Add(duration);

			SubItems.Add(messageCount.ToString());

			// Succeeded is 0 and Failed is 1, so the list's images must be in that order.
			this.ImageIndex = (int)kind;

			this.outputPath = outputPath;
			treeNodes = nodes;
            // The caller's list is kept, not copied, so its null entries are removed in place;
            // nodes must not be null, since Contains is called on it.
            while (treeNodes.Contains(null))
            {
                treeNodes.Remove(null);
            }
			System.Text.StringBuilder messages = new System.Text.StringBuilder();
			
			// Only three levels are written, each indented by one more tab; nodes deeper than
			// grandchildren are left out of the text.
			foreach (TreeNode node in treeNodes)
			{
				messages.Append(node.Text + System.Environment.NewLine);
				
				foreach (TreeNode child in node.Nodes)
				{
					messages.Append("\t" + child.Text + System.Environment.NewLine);

					foreach (TreeNode grandChild in child.Nodes)
					{
						messages.Append("\t\t" + grandChild.Text + System.Environment.NewLine);
					}
				}
			}

			summary = summary + "[" + time + " ] ";

            // A count of 0 reads as "no"; for a failed file a.xml with 3 messages the line is
            // "Formatting of the file a.xml failed with 3 messages" followed by a blank line.
            if (kind == ResultKind.Failed)
            {
                summary = summary +
                    "Formatting of the file "+fileName
                    +" failed with " 
                    + (messageCount == 0 ? "no": messageCount.ToString())
                    + " messages" + System.Environment.NewLine + System.Environment.NewLine;
            }

            if (kind == ResultKind.Succeeded)
            {
                summary = summary + "File " + fileName + " formatted succesfully with " 
                    + (messageCount == 0 ? "no" : messageCount.ToString())
                    + " messages" + System.Environment.NewLine + System.Environment.NewLine;
            }
			
			summary = summary + messages;

			// For a.xml the details read "a.xml, <time>, Failed, <duration>, 3, " followed by the
			// quoted message text; every column, even an empty duration, is followed by a comma
			// and a space.
			foreach (System.Windows.Forms.ListViewItem.ListViewSubItem subItem in SubItems)
			{
				details = details + subItem.Text + ", ";
			}

			details = details + "\"" + messages + "\"";



		}
		///<summary>Constructor</summary>
		///<param name="fileName">The file</param>
		///<param name="kind">The state</param>
		///<param name="duration">The time used to process</param>
		///<param name="messageCount">No of messages</param>
		///<param name="nodes">The message tree nodes</param>
		///<param name="exception">The exception raised by the operation</param>
        ///<param name="outputPath">The output path</param>
        public ResultListItem(
			string fileName, 
            ResultKind kind, 
			System.Exception exception, 
			string duration, 
			int messageCount, 
			System.Collections.ArrayList nodes, String outputPath) : this(fileName,kind,duration,messageCount,nodes,outputPath)
		{
			// This is set after the chained constructor runs, so the summary and details built
			// there never include the exception.
			this.exception = exception;
		}

		///<summary>The outcome of an operation</summary>
		public enum ResultKind
		{
			///<summary>Succeeded</summary>
			Succeeded = 0,
			///<summary>Failed</summary>
			Failed = 1
		}
	}
}
