/*
 * Builds and edits a transition action whose S entry is Trans and whose Trans entry holds a
 * transition style dictionary. The public Create overloads go through the private one, and the
 * overload without a flag attaches the new dictionary.
 */
using System;
using App.Markers;

namespace App.Markers
{
	internal class TransitionAction : PdfAction
	{
		public const string Type = "Trans";

		public TransitionAction(PdfObject pdfObject) : base(pdfObject)
		{
		}


		private static TransitionAction Create(bool bAutoAttach)
		{
			PdfDictionary p1 = PdfFactory.CreateDictionary();
			p1["S"] = PdfFactory.CreateName(Type);
			TransitionAction p2 = App.Markers.Resources.Get(p1, typeof(TransitionAction)) as TransitionAction;
			if (bAutoAttach) PdfFactory.Attach(p1);
			return p2;
		}
		public static TransitionAction Create(bool bAutoAttach, TransitionStyle transition)
		{
			TransitionAction p1 = TransitionAction.Create(bAutoAttach);
			p1.Transition = transition;
			return p1;
		}
		public static TransitionAction Create(TransitionStyle transition)
		{
			TransitionAction p1 = TransitionAction.Create(true);
			p1.Transition = transition;
			return p1;
		}


		/// <summary>
		/// The transition style.
		/// </summary>
		public TransitionStyle Transition
		{
			get
			{
				// The Trans entry is fetched as a dictionary and wrapped as a TransitionStyle
				// through Resources.
				return App.Markers.Resources.Get(Dictionary["Trans"] as PdfDictionary, typeof(TransitionStyle)) as TransitionStyle;
			}
			set
			{
				Dictionary["Trans"] = value.Dictionary;
			}
		}
	}
}
