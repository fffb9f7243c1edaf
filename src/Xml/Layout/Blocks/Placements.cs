using System;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// How nodes are placed among their siblings; Normal is an inline node in the flow of its
	/// line, with no keeps.
	/// </summary>
	internal class Placements : INodeTraits
	{
		public static readonly INodeTraits Normal = new Placements(true, false);

		private bool inline;
		private bool block;

		private Placements(bool inline, bool block)
		{
			this.inline = inline;
			this.block = block;
		}

		public bool IsInline
		{
			get { return inline; }
		}

		public bool IsBlock
		{
			get { return block; }
		}

		public bool KeepTogether
		{
			get { return false; }
		}

		public bool KeepWithNext
		{
			get { return false; }
		}

		public bool KeepWithPrevious
		{
			get { return false; }
		}
	}
}
