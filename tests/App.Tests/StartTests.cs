using System;
using Xunit;

namespace App.Tests
{
	public class StartTests
	{
		[Fact]
		public void EmptyArgumentThrows()
		{
			Assert.Throws<IndexOutOfRangeException>(() => App.RecentFiles.CommandLine.Parse(new string[] { "" }));
		}
	}
}
