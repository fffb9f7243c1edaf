/*
 * Builds a flow object for a sequence of content and computes its layout position. Create and
 * Clone build new SequenceArea nodes. ComputePosition returns null at the start of a line;
 * otherwise it wraps the first child's position in a nested Position. Position can turn back into
 * a SequenceArea through CreateText, and it can deep-copy itself.
 */
using Core.Xml;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using App.Xml.Formatting.PageLayout;
using Xml.Layout.Blocks;

namespace Xml.Formatting.Index
{
	internal class SequenceArea : FlowObject 
	{
		public SequenceArea( 
			FlowNode parent, 
			FoElement element, 
			FormattingState state ) : base( parent, element, state ) 
		{
		}


		/// <summary>
		/// The assemble handler of index-page-citation-list.
		/// </summary>
		public static new FlowNode Create( FoElement element, FlowNode parent, ContentContext context )
		{
			// The node takes context.State as its formatting state, so it shares the state of the
			// context that creates it.
			return new SequenceArea( parent, element, context.State );
		}


		public override QualifiedName Kind 
		{
			get { return FlowKinds.Sequence; }
		}


		public override ChildRule ChildRuleSet
		{
			get { return ChildRules.Sequence; }
		}


		protected override FlowObject Clone() 
		{
			return new SequenceArea( Parent, this.Element, this.Properties.Context2 );
		}


		public override BlockObject ComputePosition( ContentContext context, BlockObject parent )
		{
			// No position is made at line start; callers must handle the null result.
			if ( AtLineStart )
			{
				return null;
			}

			BlockObject position = new SequenceArea.Position( this.Element );

			if ( Children.Count > 0 )
			{
				// Only the first child is asked for a position, with the new Position as its
				// parent; later children are ignored here.
				BlockObject childPosition = ( Children[ 0 ] as FlowNode ).GetPosition( context, position );
        
				if ( position is ElementLayout)
				{
					( ( ElementLayout ) position ).SetContent( childPosition, ( Children[ 0 ] as FlowNode ).SourceElement );
				}
				else
				{
					throw new System.Exception( "Invalid fo position" );
				}

				return position;
			}
			else
			{
				// A node that is not at line start must have at least one child, or this exception
				// is thrown.
				throw new System.Exception( "Not first area doesn't contains kids" );
			}
		}


		public class Position : ElementLayout {
			public Position( FoElement element ) : base( element )
			{
			}

			public override FlowNode CreateText( FlowNode parent, ContentContext context )
			{
				// Rebuilds a SequenceArea for the same element, using the given context's state.
				return new SequenceArea( parent, this.Element, context.State );
			}

			public override BlockObject Clone( BlockObject parent )
			{
				SequenceArea.Position copy = new SequenceArea.Position( this.Element );
				// The copy keeps the same Index. Content is cloned with the copy as its parent, so
				// the copy owns its own content tree. Null Content stays null.
				copy.Index = this.Index;
        
				if ( this.Content != null )
				{
					copy.Content = this.Content.Clone( copy );
				}

				return copy;
			}
		}
	}
}
