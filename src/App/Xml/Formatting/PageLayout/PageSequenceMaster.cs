/*
 * Steps through the children of a page-sequence-master in document order, assigning a master to
 * each page of a sequence. PageSequenceEnumerator keeps the index of the current child and a
 * cursor built from it. When that cursor refuses a page, the enumerator moves to the next child
 * whose kind it recognises and whose Create call returns a cursor. Children of other kinds, or
 * ones that fail to build, are skipped, and running past the last child ends the enumeration.
 */
using System;
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Blocks;
using Xml.Layout.Spans;

namespace App.Xml.Formatting.PageLayout
{
	/// <summary>
	/// 類似 switch 的結構，根據條件判斷套用哪一個 page 輸出方式
	/// </summary>
	internal class PageSequenceMaster : FoElement, IPageSequenceChild
	{
		#region PageSequenceEnumerator
		public class PageSequenceEnumerator : IPageMasterCursor
		{
			/// <summary>
			/// Cursor for the child at index; null before the first MoveNext and after the children
			/// run out.
			/// </summary>
			private IPageMasterCursor currentCursor;
			private PageSequenceMaster sequenceMaster;
			private int index;

			public PageSequenceEnumerator(PageSequenceMaster master)
			{
				sequenceMaster = master;
				currentCursor = null;

				// Starts before the first child so that the first MoveNext increments it to 0.
				index = -1;
			}
			public IPageMasterCursor Clone()
			{
				// The copy gets a clone of the active cursor and the same index, so it can be
				// advanced ahead without moving this enumerator.
				PageSequenceMaster.PageSequenceEnumerator copy = new PageSequenceMaster.PageSequenceEnumerator(sequenceMaster);
				if (currentCursor != null)
					copy.currentCursor = currentCursor.Clone();

				copy.index = index;
				return copy;
			}
			public bool MoveNext(bool firstPage, bool lastPage, bool blankPage, bool oddPage)
			{
				// A new child's cursor is tried right away on the same page, and if it refuses too
				// the loop moves on. Example: with children A (one page) and B, the second page
				// finds A refusing, builds B's cursor and returns B's answer.
				while (true)
				{
					if (currentCursor != null)
						if (currentCursor.MoveNext(firstPage, lastPage, blankPage, oddPage))
							return true;

					currentCursor = null;

					while (currentCursor == null)
					{
						index++;
						// Once past the end, the index keeps growing on later calls, each of which
						// returns false.
						if (sequenceMaster.Contents != null && index < sequenceMaster.Contents.Count)
						{
							FoElement child = sequenceMaster.Contents[index] as FoElement;

							// Simple-page-master children go through the same
							// RepeatablePageMaster.Create as the reference elements.
							if (child.Name == FoNames.SimplePageMaster)
							{
								currentCursor = RepeatablePageMaster.Create(child, sequenceMaster.OwnerSequence);
							}
							else
							if (child.Name == FoNames.RepeatablePageMasterReference)
							{
								currentCursor = RepeatablePageMaster.Create(child, sequenceMaster.OwnerSequence);
							}
							else
							if (child.Name == FoNames.RepeatablePageMasterAlternatives)
							{
								currentCursor = ConditionalPageMaster.Create(child, sequenceMaster.OwnerSequence);
							}
							else
							if (child.Name == FoNames.SinglePageMasterReference)
							{
								currentCursor = RepeatablePageMaster.Create(child, sequenceMaster.OwnerSequence);
							}
							else
							{
								currentCursor = null;
							}
						}
						else
						{
							return false;
						}
					}
				}
			}
			/// <summary>
			/// Null until MoveNext has returned true, and again after it returns false.
			/// </summary>
			public PageLayout2 Current(int pageNumber, FormattingContext pageSize, FoSettings settings, FoElement element)
			{
				if (currentCursor != null)
					return currentCursor.Current(pageNumber, pageSize, settings, element);
				return null;
			}
		}
		#endregion

		private PageSequence ownerSequence;
		public PageSequenceMaster(QualifiedName name, IXmlElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, owner, context, lineInfo)
		{
			ownerSequence = owner as PageSequence;
		}
		public PageSequence OwnerSequence
		{
			get
			{
				return ownerSequence;
			}
		}
		public IPageMasterCursor CreateEnumerator()
		{
			return new PageSequenceEnumerator(this);
		}

		public static IElementParser Factory
		{
			get
			{
				return new PageSequenceMasterFactory();
			}
		}

		private class PageSequenceMasterFactory : IElementParser
		{
			#region IElementParser members
			FoElement IElementParser.Parse(QualifiedName name, System.Xml.XmlReader reader, FoParser parser, FoElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
			{
				// The owner becomes OwnerSequence only when it is a PageSequence; otherwise
				// OwnerSequence is null for the cursors built from this element.
				return parser.ParseElementContent(new PageSequenceMaster(name, owner, context, lineInfo), owner, null) as FoElement;
			}
			FlowNode IElementParser.Assemble(FoElement element, FlowNode parent, ContentContext content)
			{
				return null;
			}
			BlockObject IElementParser.Finish(FoElement element, BlockObject block, ContentContext content)
			{
				return null;
			}
			ElementKind IElementParser.GetKind(FoElement element)
			{
				return ElementKind.Empty;
			}
			bool IElementParser.IsInline(FoElement element)
			{
				return false;
			}
			bool IElementParser.IsBlock(FoElement element)
			{
				return false;
			}
			QualifiedName IElementParser.TagName
			{
				get
				{
					return FoNames.PageSequenceMaster;
				}
			}
			#endregion
		}
	}
}
