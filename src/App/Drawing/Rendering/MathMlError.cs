/*
 * Defines the MathML error type, which tags each error with the category "MathML" before passing
 * the message and source location to the Error base.
 */
using App.Core;
using System.Xml;
namespace App.Drawing.Rendering;
internal class MathMlError : Error
{
	/// <summary>
	/// The outer constructors are private, so instances can only be made through this nested class
	/// or through Create, which reports a missing root math element.
	/// </summary>
	public class Xml : MathMlError
	{
		public Xml(string message, object token)
			: base(message, token)
		{
		}

		public Xml(string message, XmlReader xm, IXmlLineInfo li)
			: base(message, xm, li)
		{
		}

		public Xml(string message, XmlSource token)
			: base(message, token)
		{
		}
	}

	public const string MissingRootMessage = "Can not find root <math../> element";

	private MathMlError(string message, object token)
		: base(message, "MathML", token)
	{
	}

	private MathMlError(string message, XmlReader xm, IXmlLineInfo li)
		: base(message, "MathML", xm, li)
	{
	}

	private MathMlError(string message, XmlSource token)
		: base(message, "MathML", (object)token)
	{
	}

	public static MathMlError Create(XmlSource token)
	{
		return new Xml("Can not find root <math../> element", token);
	}
}
