using System;

namespace App.Controls.Configuration {
	/// <summary>
	/// Place of a property in the preferences grid: lower indexes come first
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	sealed class ObjectAttribute : Attribute {
		private int m_Index;
		public int Index { get { return m_Index; } }
		public ObjectAttribute(int index) {
			m_Index = index;
		}
	}
}
