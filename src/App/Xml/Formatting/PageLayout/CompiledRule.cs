/*
 * Turns page-master reference elements into cursors that a page sequence steps through while
 * choosing each page's layout. Both Create factories look up the referenced master through the
 * PageSequence. They fall back from the master-reference attribute to master-name, record
 * warnings, and return null when nothing usable is found. ConditionalPageMaster2 accepts a page
 * only when the page's first/last, odd/even and blank flags satisfy its three stored codes, while
 * RepeatablePageMaster accepts any page until its count runs out. Once MoveNext returns true,
 * Current builds the layout from the resolved master, and Clone yields a separate cursor that can
 * be advanced without changing this one.
 */
using System;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using App.Core;
using App.Drawing.Document;
using Core.Xml;
using Xml.Layout.Spans;

namespace App.Xml.Formatting.PageLayout
{
	internal class ConditionalPageMaster2 : IPageMasterCursor {

		/// <summary>
		/// The three codes are the attribute Type values read in Create; MoveNext compares them as
		/// plain integers, and a value matching none of its cases adds no condition.
		/// </summary>
		int oddOrEven;
		int pagePosition;
		int blankOrNotBlank;

		internal PageMaster resolvedMaster;

		public ConditionalPageMaster2(PageMaster master, int oddOrEven, int pagePosition, int blankOrNotBlank ) {
			this.resolvedMaster = master;
			this.oddOrEven = oddOrEven;
			this.pagePosition = pagePosition;
			this.blankOrNotBlank = blankOrNotBlank;
		}

		/// <summary>
		/// Returns null for a null element, after a "required" warning when neither attribute gives
		/// a usable reference, and after an "undefined" warning when no master has the key, so
		/// callers must drop null results. An empty master-reference is discarded only when no
		/// master is registered under its key; master-name is then tried, with a warning noting the
		/// substitution.
		/// </summary>
		public static ConditionalPageMaster2 Create(FoElement element, PageSequence sequence) {
			if ( element == null ) {
				return null;
			}
			MasterReference oldMasterReference = element[FoNames.MasterReference] as MasterReference;
			if (oldMasterReference != null && oldMasterReference.ToString().Length == 0 && sequence.FindPageMaster(oldMasterReference.Key) == null) oldMasterReference = null;
			if ( oldMasterReference == null ) {
				oldMasterReference = element[FoNames.MasterName] as MasterReference;
				if (oldMasterReference != null && oldMasterReference.Key.Name.Length == 0 && sequence.FindPageMaster(oldMasterReference.Key) == null) oldMasterReference = null;

				if ( oldMasterReference == null ) {
					sequence.Validation.Warnings.Add( new Warning( "Master-reference required. Element skipped.", "FO", ElementInfo.Create( element ) ) );
					return null;
				} else {
					sequence.Validation.Warnings.Add( new Warning( "Master-name is used instead of master-reference.", "FO", ElementInfo.Create( element ) ) );
				}
			}

			PageMaster nextMaster = sequence.FindPageMaster( oldMasterReference.Key );

			if ( nextMaster != null ) {
				return new ConditionalPageMaster2( nextMaster,
					element[ FoNames.OddOrEven ].Type,
					element[ FoNames.PagePosition ].Type,
					element[ FoNames.BlankOrNotBlank ].Type );
			} else {
				sequence.Validation.Warnings.Add( new Warning( "Master-reference " + oldMasterReference + " is undefined.", "FO" , ElementInfo.Create( element ) ) );
			}
			return null;
		}


		#region IPageMasterCursor メンバ

		public IPageMasterCursor Clone() {
			return new ConditionalPageMaster2( this.resolvedMaster, this.oddOrEven, this.pagePosition, this.blankOrNotBlank );
		}

		/// <summary>
		/// The checks run in the order position, parity, blank, and the first failing one returns
		/// false, so true needs all three to pass; e.g. pagePosition 4 with isFirst true fails at
		/// once whatever the other flags are. No count is kept, so one instance can accept any
		/// number of pages.
		/// </summary>
		public bool MoveNext( bool isFirst, bool isLast, bool isBlank, bool isOdd ) {
			switch ( this.pagePosition ) {
				case 0:
					break;

				case 2:
					if ( !isFirst ) return false;
					break;

				case 3:
					if ( !isLast ) return false;
					break;

				// Code 1 needs isFirst and isLast together, while code 4 below rejects a page
				// carrying either flag.
				case 1:
					if ( ! ( isFirst && isLast ) ) return false;
					break;

				case 4:
					if ( ( isFirst || isLast ) ) return false;
					break;
			}
			switch( this.oddOrEven ) {
				case 0:
					break;

				case 2:
					if ( isOdd ) return false;
					break;

				case 1:
					if ( !isOdd ) return false;
					break;
			}
			switch ( this.blankOrNotBlank ) {
				case 0:
					break;

				case 1:
					if ( !isBlank ) return false;
					break;

				case 2:
					if ( isBlank ) return false;
					break;
			}
			return true;
		}

		public PageLayout2 Current(int pageNumber, FormattingContext context, FoSettings settings, FoElement element) {
			return resolvedMaster.CreateLayout( pageNumber, context, settings, element );
		}

		#endregion
	}

	internal class RepeatablePageMaster : IPageMasterCursor {

		/// <summary>
		/// Pages this cursor may still accept; -1 means no limit, because decrementing a negative
		/// value never reaches the zero that stops MoveNext.
		/// </summary>
		private int remaining;


		internal PageMaster resolvedMaster;

		public RepeatablePageMaster(PageMaster master,  int maxRepeat ) {
			this.resolvedMaster = master;
			remaining = maxRepeat;
		}

		public static RepeatablePageMaster Create(FoElement element, PageSequence sequence) {
			if ( element == null ) {
				return null;
			}
			MasterReference masterReference = element[ FoNames.MasterReference ] as MasterReference;
			if ( masterReference != null && masterReference.ToString().Length == 0 && sequence.FindPageMaster(masterReference.Key) == null) masterReference = null;
			if ( masterReference == null ) {
				masterReference = element[ FoNames.MasterName ] as MasterReference;
				if ( masterReference != null && masterReference.ToString().Length == 0 && sequence.FindPageMaster(masterReference.Key) == null) masterReference = null;

				if ( masterReference == null ) {
					sequence.Validation.Warnings.Add( new Warning( "Master-reference required. Element skipped.", "FO", ElementInfo.Create( element ) ) );
					return null;
				} else {
					sequence.Validation.Warnings.Add( new Warning( "Master-name is used instead of master-reference.", "FO", ElementInfo.Create( element ) ) );
				}
			}

			PageMaster nextMaster = sequence.FindPageMaster( masterReference.Key );

			// Elements other than the repeatable kind keep a limit of 1, so their cursor accepts
			// exactly one page. For the repeatable kind, Type 1 selects no limit, and otherwise
			// the evaluated number is truncated to int; 0 gives a cursor that never accepts a
			// page.
			int maxRepeat = 1;
			if ( element.Name == FoNames.RepeatablePageMasterReference ) {
				IXmlAttribute maximumRepeats = element[ FoNames.MaximumRepeats ];
				if ( maximumRepeats.Type == 1 ) {
					maxRepeat = -1;
				} else {
					maxRepeat = (int)maximumRepeats.Apply( null, 0 ).Value;
				}
			}

			if ( nextMaster != null ) {
				return new RepeatablePageMaster( nextMaster, maxRepeat );
			} else {
				sequence.Validation.Warnings.Add( new Warning( "Master-reference " + masterReference + " is undefined.", "FO", ElementInfo.Create( element ) ) );
			}
			return null;
		}

		#region IPageMasterCursor メンバ

		/// <summary>
		/// The copy starts from the current remaining count, not the original maximum, so a cursor
		/// cloned after two pages with a limit of 5 allows 3 more.
		/// </summary>
		public IPageMasterCursor Clone() {
			return new RepeatablePageMaster( this.resolvedMaster, this.remaining );
		}

		/// <summary>
		/// The page flags are ignored; each true result uses up one unit, so a limit of 2 gives
		/// true, true, then false on every later call.
		/// </summary>
		public bool MoveNext( bool isFirst, bool isLast, bool isBlank, bool isOdd ) {
			if ( this.remaining == 0 ) return false;
			this.remaining --;
			return true;
		}

		public PageLayout2 Current(int pageNumber, FormattingContext context, FoSettings settings, FoElement element) {
			return resolvedMaster.CreateLayout( pageNumber, context, settings, element );
		}

		#endregion
	}
}
