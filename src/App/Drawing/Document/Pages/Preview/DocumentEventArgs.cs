/*
 * Holds the preview's enums and two interfaces. IMouseHandler receives pointer move, down and up
 * events as DoublePoint coordinates. INavigationController covers zoom, rotation, fitting, paging,
 * continuous or single view, selection, annotations and text search. DisplayName attributes on
 * ViewMode and FitMode members attach labels through ConfigurableObject.
 */
using System;
using System.Drawing;
using System.Collections;

using App.Core;

namespace App.Drawing.Document.Pages.Preview
{
	/// <summary>
	/// Shares its name with System.Windows.Forms.Cursors, so a file importing both namespaces must
	/// qualify the name.
	/// </summary>
	internal enum Cursors
	{
		Default,
		Hand
	
	}

	internal enum SelectionMode
	{
		None,
		Selecting,
		Dragging
	}

	internal enum ViewMode
	{
		[ConfigurableObject.DisplayName("Single Page View")]
		SinglePage,
		[ConfigurableObject.DisplayName("Continuous View")]
		Continuous
	}


	internal interface IMouseHandler
	{
		void MouseMove( DoublePoint point );
		void MouseDown( DoublePoint point );
		void MouseUp( DoublePoint point );
	}


	/// <summary>
	/// A page's orientation in the preview: the low two bits count quarter turns (Rotate270 is 3,
	/// the bits of Rotate90 plus Rotate180), while Flip and Locked are separate bits 8 and 32.
	/// </summary>
	internal enum RenderFlags
	{
		Normal = 0,
		Rotate90 = 1,
		Rotate180 = 2,
		Rotate270 = 3,
		/// <summary>
		/// A combined value such as Rotate90 plus Flip (9) has no member of its own, so ToString
		/// prints it as a number.
		/// </summary>
		Flip = 8,
		Locked = 32
	}

	internal enum FitMode
	{
		[ConfigurableObject.DisplayName("Normal")]
		Normal,
		[ConfigurableObject.DisplayName("Fit Width")]
		FitWidth,
		[ConfigurableObject.DisplayName("Fit Heigth")]
		FitHeight,
		[ConfigurableObject.DisplayName("Fit Image")]
		FitImage
	}

	internal interface INavigationController
	{
		void ZoomIn();
		void ZoomOut();

		void Rotate(int angle);
		void FitWidth();
		void FitHeight();
		void FitPage();
		void ActualSize();

		int Rotation { get; set; }

		void GoToFirst();
		void GoToLast();
		void GoToPrevious();
		void SetContinuous( bool continuous );
		/// <summary>
		/// Takes an untyped ArrayList, so the compiler does not check the element types.
		/// </summary>
		void SetPages( System.Collections.ArrayList pages );
		void GoToPage( int page );

		void Refresh();
		void Clear();
		void Reset();

		int PageCount { get; }

		int CurrentPage { get; set; }

		SelectionMode Selection { get; set; }

		ViewMode ViewMode { get; set; }

		System.Collections.Hashtable Annotations { get; set; }

		void SearchText( string text );

		IRenderContext Zoom { get; set; }

		void SelectText(string text);
	}
}
