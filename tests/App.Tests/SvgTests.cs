using App.Core;
using App.Rendering;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The SVG tree read from a document. Painting it waits for the painter
	/// (SvgPaintingTests, left out of the build with it).
	/// </summary>
	public class SvgTests
	{
		[Fact]
		public void BrokenPathDataAndUnknownElementsWarnAndTheRestStays()
		{
			Recorder recorder = new Recorder();
			SvgRootElement root = new SvgRootElement("<svg xmlns='http://www.w3.org/2000/svg' width='400' height='300'>"
				+ "<path id='p' d='M 10 10 L 100 10 L x 50' stroke='black'/><blink/><title>t</title>"
				+ "<g fill='blue'><rect x='200' y='100' width='100' height='100'/></g></svg>", null, recorder);
			Assert.Equal(2, recorder.Warnings.Count);
			Assert.Equal(2, root.Children.Count);
			SvgRectElement rect = (SvgRectElement)((SvgGroupElement)root.Children[1]).Children[0];
			Assert.Equal(0, rect.Color.Fill.GetColor().ToColor(null, 1).ToRgb().Components[0]);
			Assert.Equal(19, SvgPathBuilder.FindError(((SvgPathElement)root.FindById("#p")).GetData().Value));
			Assert.Equal(2, new SvgPathBuilder("M 10 10 L 100 10 L x 50", null, false, true).Points.Count);
		}
	}
}
