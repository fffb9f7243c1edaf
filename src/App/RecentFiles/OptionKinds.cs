/*
 * Declares a nested enum of thirteen members whose values run from 1 to 13, one per member.
 */
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Windows.Forms;

namespace App.RecentFiles
{
	internal class OptionKinds
	{
		public enum OptionKind
		{
			Option1  = 1,
			Option2  = 2,
			Option3  = 3,
			Option4  = 4,
			Option5  = 5,
			Option6  = 6,
			Option7  = 7,
			Option8  = 8,
			Option9  = 9,
			Option10 = 10,
			Option11 = 11,
			Option12 = 12,
			Option13 = 13
		}
	}
}
