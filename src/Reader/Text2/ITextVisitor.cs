/*
 * Callbacks for walking text nodes: start, end and text events, plus enter and exit calls that
 * also receive a state value.
 */
namespace Reader.Text2
{
	internal interface ITextVisitor
	{
		void VisitStart( n689A context, ITextNode node );
		void VisitEnd( n689A context, ITextNode node );
		void VisitText( n689A context, ITextNode node );
		void VisitEnter( n689A context, ITextNode node, Unicode.n68A0 state );
		void VisitExit( n689A context, ITextNode node, Unicode.n68A0 state );
	}
}
