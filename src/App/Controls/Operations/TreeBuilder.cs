using System;
using System.Windows.Forms;
using System.Collections;
using App.Core;
using App.Controls.Common;
using Conversion;
using App.Drawing.Document;

namespace App.Controls.Operations
{
    /// <summary>
    /// Builds tree nodes and log entries from operation results.
    /// </summary>
    internal class TreeBuilder
	{
		/// <summary>
		/// Image indexes of the message tree
		/// </summary>
		public enum TreeImage
		{
			Passed = 0,
			Message = 1,
			Warning = 2,
			Error = 3,
			Category = 4,
			Conversion = 5,
			FormatStep = 6,
			ParseStep = 7,
			Generic = 8,
			TransformStep = 9,
			Saving = 10,
			FormattingResult = 11,
			TransformationResult = 12,
			ValidationResult = 13

		}

		///<summary>Recursively Creates a tree node from the transform result</summary>
		///<param name="nodes">The list of tree nodes to add the nodes to</param>
		///<param name="reportNode">The report node </param>
		///<param name="recorder">The recorder of the operation</param>
		protected static void AddChildNodes(System.Collections.IList nodes, ReportNode reportNode, Recorder recorder)
		{
			foreach (ReportNode child in reportNode)
			{
				// Report nodes without messages are skipped entirely, including their children.
				if (child.CountMessages() > 0)
				{
					int image = (int)TreeImage.Passed;
					// The icon is chosen by prefix of the lower-cased description; later checks
					// win, so "conv" overrides the earlier prefixes.
					if (child.Description.ToLower().StartsWith("pars"))
					{
						image = (int)TreeImage.ParseStep;
					}
					if (child.Description.ToLower().StartsWith("form"))
					{
						image = (int)TreeImage.FormatStep;
					}
					if (child.Description.ToLower().StartsWith("trans"))
					{
						image = (int)TreeImage.TransformStep;
					}
					if (child.Description.ToLower().StartsWith("conv"))
					{
						image = (int)TreeImage.Conversion;
					}
					TreeNode node = new TreeNode(child.Description,image,image); 
					nodes.Add(node);
					AddChildNodes(node.Nodes,child, recorder);
				}
			}


			// Each category dictionary is keyed by message text, so duplicate messages appear
			// once; empty messages are dropped.
			foreach (String category in reportNode.Subcategories.Keys)
			{
				System.Collections.IDictionary messages = 
					(System.Collections.IDictionary)reportNode.Subcategories[category];


				TreeNode categoryNode = new TreeNode(category,(int)TreeImage.Category,(int)TreeImage.Category); 
				foreach (String message in messages.Keys)
				{
					if (message.Length != 0)
					{
						categoryNode.Nodes.Add(new TreeNode(message,(int)TreeImage.Message,(int)TreeImage.Message));
					}
				}
				nodes.Add(categoryNode);
			}
		}

		///<summary>Creates a tree view node from the transform result</summary>
		///<param name="status">The transformation status</param>
		///<param name="stage">The type of operation</param>
		///<returns>The tree node</returns>
		public static System.Windows.Forms.TreeNode CreateResultNode(Recorder recorder, DocumentOperations.OperationStatus status, DocumentOperations.OperationStage stage, long ticks, System.Exception exception, bool showFileName, String fileName)
		{
			TreeNode tn = new TreeNode();

            if (exception != null)
            {
                tn.Nodes.Add(new TreeNode(exception.Message,(int)TreeImage.Error,(int)TreeImage.Error));
            }
	
			if (recorder != null)
			{
				AddChildNodes(tn.Nodes,recorder.Root, recorder);
			}

            // The exception counts as one extra message on top of those the recorder holds.
            int messageCount = (exception == null ? 0 : 1) + (recorder == null ? 0 : recorder.Messages.Count);

			string text;

			if (status != DocumentOperations.OperationStatus.Failed)
			{
                string[] msg = new string[]{
                    stage.ToString(),
                    " completed with ",
                    messageCount == 0 ? "no" : messageCount.ToString(),
                    " messages",
                    ticks > 0 ? ", time used: " + Math.Round((1.0e-7) * ticks, 2) + " sec." : string.Empty};

                text = String.Join("",msg);
			}
			else
			{
                string[] msg = new string[]{
                    stage.ToString(),
                    " failed with ",
                    messageCount == 0 ? "no" : messageCount.ToString(),
                    " messages"};

				text = String.Join("",msg);
			}			
			
			string caption = text;


			if (showFileName)
			{
				try
				{
					// GetFileName throws on invalid path characters, in which case the full name
					// is shown instead.
					caption = "[" + System.IO.Path.GetFileName(fileName) + "] " + caption;
				}
				catch
				{
					caption = "[" + fileName + "] " + caption;
				}
			}

			tn.Text = caption;

			if (showFileName)
			{
				// Failed maps to the Warning image and other statuses to the Passed image.
				tn.ImageIndex = status==DocumentOperations.OperationStatus.Failed ? (int)TreeImage.Warning : (int)TreeImage.Passed;
			}
			else
			{
				// The Saving stage has no case, so its node keeps the default image index.
				switch (stage)
				{
					case DocumentOperations.OperationStage.Formatting : 
					{
						tn.ImageIndex = (int)TreeImage.FormattingResult;
						break;
					}
					case DocumentOperations.OperationStage.Transformation : 
					{
						tn.ImageIndex = (int)TreeImage.TransformationResult;
						break;
					}
					case DocumentOperations.OperationStage.Validation : 
					{
						tn.ImageIndex = (int)TreeImage.ValidationResult;
						break;
					}
				}
			}
			// The selected image is kept the same so the icon does not change when the node is
			// selected.
			tn.SelectedImageIndex = tn.ImageIndex;

			return tn;
		}

		///<summary>Creates a message document</summary>
		///<param name="status">The transformation status</param>
		///<param name="stage">The type of operation</param>
		///<returns>The entry for the log</returns>
		public static ResultListItem CreateResultItem(Recorder recorder, DocumentOperations.OperationStatus status, DocumentOperations.OperationStage stage, long ticks, String fileName, String outputPath) 
		{
			System.Collections.ArrayList nodes = new System.Collections.ArrayList();
			if (recorder != null)
			{
				AddChildNodes(nodes,recorder.Root, recorder);
			}
			// The duration is formatted as a point in time counted from tick zero, so 2.5 s gives
			// 0:00:02 through TimeFormatter (whole seconds).
			String duration = ticks > 0 ? TimeFormatter.FormatTime(new DateTime(ticks)) : String.Empty;
            int messageCount = recorder != null ? recorder.Messages.Count : 0;

			// Every status other than Success, including Aborted, is logged as Failed.
			return new ResultListItem(fileName, status==DocumentOperations.OperationStatus.Success ? ResultListItem.ResultKind.Succeeded : ResultListItem.ResultKind.Failed,duration, messageCount,nodes, outputPath);
		}

		///<summary>Creates a message document</summary>
		///<param name="status">The transformation status</param>
		///<param name="stage">The type of operation</param>
		///<returns>The entry for the log</returns>
		public static ResultListItem CreateResultItem(Recorder recorder, DocumentOperations.OperationStatus status,System.Exception exception, DocumentOperations.OperationStage stage, long ticks, String fileName, String outputPath) 
		{
			System.Collections.ArrayList nodes = new System.Collections.ArrayList();
			if (recorder != null)
			{
				AddChildNodes(nodes,recorder.Root, recorder);
			}
			String duration = ticks > 0 ? TimeFormatter.FormatTime(new DateTime(ticks)) : String.Empty;
            int messageCount = recorder != null ? recorder.Messages.Count : 0;

			return new ResultListItem(fileName, status==DocumentOperations.OperationStatus.Success ? ResultListItem.ResultKind.Succeeded : ResultListItem.ResultKind.Failed,exception,duration, messageCount, nodes, outputPath);
		}
	}
}
