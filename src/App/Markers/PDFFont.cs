/*
 * Builds readable descriptions of a font and of a character missing from it. The stored values are
 * used only by the ToString methods.
 */
using App.Core;

namespace App.Markers
{
	internal class FontReference
	{
		public static FontReference Create(string fontName, object context) {
			FontReference result = new FontReference();
			result.name = fontName;
			result.owner = context;
			return result;
		}
		public override string ToString() {
			// Gives, for example, "font F1 in ctx", or just "font F1" when no context object was
			// supplied.
			if (owner != null) return "font " + name + " in " + owner.ToString();
			return "font " + name;
		}
		private object owner;
		private string name;
	}

	internal class CharacterWarningFactory
	{
		public static CharacterWarningFactory Create(char character, string fontName, object context) {
			CharacterWarningFactory result = new CharacterWarningFactory();
			result.missing = character;
			result.font = FontReference.Create(fontName, context);
			return result;
		}
		/// <summary>
		/// Puts the character in front of the font description, for example "x in font F1 in ctx".
		/// </summary>
		public override string ToString() {
			return missing.ToString() + " in " + font.ToString();
		}
		private FontReference font;
		private char missing;
	}
}
