/*
 * Walks the alternatives of one repeatable-page-master-alternatives entry as a page-master cursor.
 * Create reads the repeat limit, builds one ConditionalPageMaster2 for each child that yields one,
 * and warns through the sequence's recorder when none do. Each MoveNext spends one repeat, then
 * picks the first alternative whose own MoveNext accepts the page flags. Current hands off to that
 * pick, so it returns a layout only after MoveNext has succeeded.
 */
using System;
using System.Collections;
using Core.Xml;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Spans;
using AppCore = App.Core;

namespace App.Xml.Formatting.PageLayout
{
	/// <summary>
	/// repeatable page master
	/// </summary>
	internal class ConditionalPageMaster : IPageMasterCursor
	{
		/// <summary>
		/// Counts down once per MoveNext call, even when no alternative matches that page.
		/// </summary>
		private int repeatCount;
		private ArrayList alternatives;
		internal ConditionalPageMaster2 currentReference;
		public ConditionalPageMaster(ArrayList alternativeList, int count, ConditionalPageMaster2 current)
		{
			alternatives = alternativeList;
			repeatCount = count;
			currentReference = current;
		}
		public static ConditionalPageMaster Create(FoElement element, PageSequence sequence)
		{
			if (element != null)
			{
				int maximumRepeats = 1;

				// The alternatives read maximum-repeats; any other element keeps 1.
				if (element.Name == FoNames.RepeatablePageMasterAlternatives)
				{
					IXmlAttribute repeats;
					repeats = element[FoNames.MaximumRepeats];
					if (repeats.Type == 1)
					{
						maximumRepeats = -1;
					}
					else
					{
						// Other values are evaluated with no context and a 0 base, then truncated
						// to int. For example, 3 allows three MoveNext calls; the fourth returns
						// false.
						maximumRepeats = ((int)repeats.Apply(null, 0d).Value);
					}

				}


				ArrayList alternativeList = new ArrayList();
				if (element.Contents != null)
				{
					foreach (FoElement child in element.Contents)
					{
						ConditionalPageMaster2 reference = ConditionalPageMaster2.Create(child, sequence);
						if (reference != null)
							alternativeList.Add(reference);
					}
				}

				if (alternativeList.Count == 0)
				{
					sequence.Validation.Messages.Add(new AppCore.Warning("Must be at least one conditional-page-master-reference.", "FO", ElementInfo.Create(element)));
				}
				else
				{
					return new ConditionalPageMaster(alternativeList, maximumRepeats, null);
				}
			}
			return null;
		}
		public IPageMasterCursor Clone()
		{
			// The copy shares the alternatives list and the chosen reference object but has its
			// own counter, so advancing the copy does not spend the original's repeats.
			return new ConditionalPageMaster(alternatives, repeatCount, currentReference);
		}
		public bool MoveNext(bool firstPage, bool lastPage, bool blankPage, bool oddPage)
		{
			if (repeatCount == 0)
				return false;
			// The counter counts down to zero from maximum-repeats; from -1 (no limit) it never
			// reaches zero.
			repeatCount--;

			// Cleared first so that a failed match leaves Current returning null rather than the
			// previous page's layout.
			currentReference = null;
			foreach (ConditionalPageMaster2 alternative in alternatives)
			{
				if (alternative.MoveNext(firstPage, lastPage, blankPage, oddPage))
				{
					currentReference = alternative;
					return true;
				}
			}
			return false;
		}
		public PageLayout2 Current(int pageNumber, FormattingContext pageSize, FoSettings settings, FoElement element)
		{
			if (currentReference != null)
				return currentReference.Current(pageNumber, pageSize, settings, element);
			return null;
		}
	}
}
