/*
 * Represents a simple-page-master element and turns it into page layouts. The parser factory
 * builds it from markup, and its owner is kept when that owner is a PageSequence. CreateEnumerator
 * hands out a cursor that accepts every page and builds a fresh SimplePageLayout from this master
 * on each Current call. Problems are reported through the owning sequence's recorder.
 */
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Blocks;
using Xml.Layout.Spans;

namespace App.Xml.Formatting.PageLayout
{
	internal class PageMaster : FoElement, IPageSequenceChild
	{
		protected PageSequence ownerSequence;
		public PageMaster(QualifiedName name, IXmlElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, owner, context, lineInfo)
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
			return new PageMasterEnumerator(this);
		}
		/// <summary>
		/// Page number and element are not used here, though the default master's override uses the
		/// element. Needs ownerSequence, whose recorder receives the layout's warnings.
		/// </summary>
		public virtual PageLayout2 CreateLayout(int pageNumber, FormattingContext pageSize, FoSettings settings, FoElement element)
		{
			return new PageLayout2.SimplePageLayout(this, settings, pageSize, ownerSequence.Validation);
		}

		public static IElementParser Factory
		{
			get
			{
				return new PageMasterFactory();
			}
		}

		#region PageMasterEnumerator
		public class PageMasterEnumerator : IPageMasterCursor
		{
			internal PageMaster pageMaster;
			public PageMasterEnumerator(PageMaster master)
			{
				pageMaster = master;
			}
			public IPageMasterCursor Clone()
			{
				return new PageMasterEnumerator(pageMaster);
			}
			/// <summary>
			/// Always true, so one master covers any number of pages whatever the page flags.
			/// </summary>
			public bool MoveNext(bool firstPage, bool lastPage, bool blankPage, bool oddPage)
			{
				return true;
			}
			public PageLayout2 Current(int pageNumber, FormattingContext pageSize, FoSettings settings, FoElement element)
			{
				return pageMaster.CreateLayout(pageNumber, pageSize, settings, element);
			}
		}
		#endregion

		private class PageMasterFactory : IElementParser
		{
			#region IElementParser members
			FoElement IElementParser.Parse(QualifiedName name, System.Xml.XmlReader reader, FoParser parser, FoElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
			{
				// Content is parsed into a new PageMaster; Assemble, Finish and the kind queries
				// below mark it as producing no flow, block or inline output.
				return parser.ParseElementContent(new PageMaster(name, owner, context, lineInfo), owner, null) as FoElement;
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
					return FoNames.SimplePageMaster;
				}
			}
			#endregion
		}
	}
}
