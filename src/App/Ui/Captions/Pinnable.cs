using System;

namespace App.Ui.Captions
{
	/// <summary>
	/// A docking zone whose windows a caption's pin button can hide to the edge and bring back.
	/// </summary>
	internal interface Pinnable
	{
		/// <summary>Whether the pin button applies now.</summary>
		bool CanPin();

		/// <summary>Whether the window is hidden to the edge.</summary>
		bool IsPinned(Window window);

		/// <summary>Hides the window's zone to the edge.</summary>
		void Pin(Window window);

		/// <summary>Shows the hidden windows docked again.</summary>
		void Unpin();

		/// <summary>Raised when the hidden state changes.</summary>
		event EventHandler StateChanged;

		AutoHideControl.State CurrentState { get; }
	}
}
