using System;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// A place a line may end: between the node before it and the node after it (Previous and
	/// Next; a text cursor stands for both when the break falls inside a text), where it lies on
	/// the line (Position), how long the line is when it ends here (Width), and what kind of
	/// break it is (Info).
	/// </summary>
	internal class BreakPoint
	{
		public double Position;
		public double Width;
		public BreakInfo Info;
		public FlowNode Previous;
		public FlowNode Next;
	}
}
