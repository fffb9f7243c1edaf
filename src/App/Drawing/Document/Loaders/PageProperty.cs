/*
 * Represents a named page value with a one-shot trigger: setting IsTriggered to true notifies
 * subscribers once and then detaches them.
 */
using System;
using System.Resources;
using App.Core;
using App.Model;

namespace App.Drawing.Document.Loaders
{
	internal abstract class PageProperty
	{
		protected String name;
		protected object currentValue;
		protected bool triggered;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public delegate void TriggeredHandler(PageProperty property);
		public event TriggeredHandler Triggered;
		public virtual bool IsTriggered
		{
			get
			{
				return triggered;
			}
			set
			{
				if ((triggered = value) == true && Triggered != null)
				{
					Triggered(this);
					// After this, later true assignments notify no one unless handlers subscribe
					// again.
					Triggered = null;
				}
			}
		}

		public virtual object Value
		{
			get
			{
				return currentValue;
			}
			set
			{
				currentValue = value;
			}
		}
	}
}
