/*
 * Pairs one parsed path value with the command it begins, or PathCommand.None when it continues
 * one.
 */
using Core.Model;

namespace Core.Model.Status
{
	internal class PathSegment
	{
		public readonly ParsedValue Value;
		public readonly PathCommand Command;
		public PathSegment(ParsedValue value, PathCommand command)
		{
			Value = value;
			Command = command;
		}
	}
}
