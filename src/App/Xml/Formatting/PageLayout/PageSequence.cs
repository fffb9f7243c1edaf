/*
 * Holds the layout masters of a document and resolves names to them. CreateChild runs once the
 * children are parsed: it keeps the recorder, indexes region references by region name, and
 * indexes page-sequence children by master-name. Lookups then use these tables. An unknown master
 * falls back to a lazily created default master that logs an error each time it builds a layout,
 * and an unknown region falls back to RegionReference.Default.
 */
using System.Collections;
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Blocks;
using Xml.Layout.Spans;
using AppCore = App.Core;
using XmlParsing = Xml.Parsing;

namespace App.Xml.Formatting.PageLayout
{
	/// <summary>
	/// layout-masters
	/// </summary>
	internal class PageSequence : FoElement
	{
		/// <summary>
		/// Null until CreateChild runs; masters and layouts report their warnings here.
		/// </summary>
		private AppCore.Recorder recorder;
		private PageMaster defaultMaster;

		/// <summary>
		/// Master-name key to simple or sequence master; a repeated name keeps the last child.
		/// </summary>
		private System.Collections.Hashtable masters = new System.Collections.Hashtable();
		private System.Collections.Hashtable regionReferences = new System.Collections.Hashtable();

		public PageSequence(QualifiedName name, IXmlElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, owner, context, lineInfo)
		{
		}
		public AppCore.Recorder Validation
		{
			get
			{
				return recorder;
			}
		}
		/// <summary>
		/// the simple-page-master
		/// </summary>
		public PageMaster FindPageMaster(QualifiedName masterName)
		{
			// A name bound to a page-sequence-master fails the cast and falls through to the same
			// handling as an unknown name.
			if (masters.ContainsKey(masterName))
			{
				PageMaster spm = masters[masterName] as PageMaster;
				if (spm != null)
					return spm;
			}

			// An empty name gives null instead of the default master; any other miss gives the
			// default.
			if (masterName.Name.Length > 0)
				return this.DefaultMaster;
			return null;
		}
		/// <summary>
		/// look up the page-sequence-master or the simple-page-master
		/// </summary>
		public IPageSequenceChild FindPageSequenceChild(QualifiedName masterName)
		{
			if (masters.ContainsKey(masterName))
				return masters[masterName] as IPageSequenceChild;

			// Unlike FindPageMaster, an empty or unknown name here yields the default master.
			return DefaultMaster;
		}
		public override IXmlElement CreateChild(IXmlAttributeCollection attributes, System.Collections.IList childList, AppCore.Recorder validation)
		{
			recorder = validation;
			children = childList;

			RegionReference reference;
			// Iterates children, which was just set from childList; a null list is skipped.
			if (children != null)
			{
				foreach (FoElement child in children)
				{
					if (child.Name == FoNames.RegionReferenceElement)
					{
						reference = child as RegionReference;
						if (reference != null)
							regionReferences[reference.RegionName] = reference;
					}
				}
			}
			MasterReference masterName;
			if (childList != null)
			{
				foreach (FoElement child in childList)
				{
					// Only IPageSequenceChild children with a MasterReference master-name are
					// indexed; others stay in children but cannot be found by name.
					if (child is IPageSequenceChild)
					{
						masterName = child[FoNames.MasterName] as MasterReference;
						if (masterName != null)
							masters[masterName.Key] = child;
					}
				}
			}
			return this;
		}
		public RegionReference FindRegion(QualifiedName regionName)
		{
			if (regionReferences.ContainsKey(regionName))
				return regionReferences[regionName] as RegionReference;
			return RegionReference.Default;
		}
		public PageMaster DefaultMaster
		{
			get
			{
				// Created on first use and reused, so every miss shares one instance.
				if (defaultMaster == null)
					defaultMaster = new DefaultPageMaster(this);

				return defaultMaster;
			}
		}

		public static IElementParser Factory
		{
			get
			{
				return new PageSequenceFactory();
			}
		}

		#region DefaultPageMaster

		private class DefaultPageMaster : PageMaster
		{
			/// <summary>
			/// Line info is taken from the owning element, so its messages point at the sequence,
			/// and its master-name is the fixed "#default".
			/// </summary>
			public DefaultPageMaster(IXmlElement owner) : base(FoNames.SimplePageMaster, owner, null, owner as FoElement)
			{
				attributeSet = new XmlParsing.AttributeSet(FoNames.Namespace);
				attributeSet[FoNames.MasterName] = new XmlParsing.Name("#default", owner.Owner2.Factory.Namespaces);
			}

			public override PageLayout2 CreateLayout(int pageNumber, FormattingContext pageSize, FoSettings settings, FoElement element)
			{
				// 提供邊界參考，報告錯誤
				ownerSequence.Validation.Messages.Add(new AppCore.Error("Can not find page-master " + ElementInfo.Create(element), "FO", ElementInfo.Create(element)));

				// Logs on every call, then builds an ordinary layout from an attribute set holding
				// only master-name.
				return base.CreateLayout(pageNumber, pageSize, settings, element);
			}
		}
		#endregion

		private class PageSequenceFactory : IElementParser
		{
			#region IElementParser members
			FoElement IElementParser.Parse(QualifiedName name, System.Xml.XmlReader reader, FoParser parser, FoElement owner, ElementContext context, System.Xml.IXmlLineInfo lineInfo)
			{
				return parser.ParseElementContent(new PageSequence(name, owner, context, lineInfo), owner, null) as FoElement;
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
					// Registered under the layout-master-set tag, so that element is parsed into a
					// PageSequence.
					return FoNames.LayoutMasterSet;
				}
			}
			#endregion
		}

	}
}
