/*
 * Wraps a PDF interactive form field dictionary and exposes its entries as typed properties.
 * Factory picks the wrapper class by climbing the Parent chain to find the field type, OR-ing
 * flags on the way, because a child dictionary may inherit both. FieldKind climbs the same way;
 * the other getters read only this dictionary, and all setters write to this dictionary. Kids
 * caches the list it builds, while Actions keeps only a wrapper assigned through its setter.
 */
namespace App.Markers
{
	using System;

	/// Interactive form field
	internal class Field : PdfWrapper
	{
        public Field(PdfObject obj)
            : base(obj)
        { }

		/// Creates the field object matching the field type and flags
		public static PdfWrapper Factory(PdfObject obj) 
		{
			// A null input yields null rather than a wrapper.
			if (obj == null) return null;

			PdfDictionary dict = obj as PdfDictionary;
			// Flags are collected from this dictionary and from each ancestor visited, so a bit
			// set on either the child or a parent counts.
			int flags = 0;

			// The walk stops at the first dictionary carrying FT, or at the root when no Parent
			// dictionary remains; the wrapper built below still wraps the original obj, not the
			// dictionary where FT was found.
			while (true)
			{
				if (dict["Ff"] is PdfInteger)
					flags |= (dict["Ff"] as PdfInteger).IntValue;

				if (dict["FT"] is PdfName || !(dict["Parent"] is PdfDictionary))
					break;

				dict = dict["Parent"] as PdfDictionary;
			}

			// Mandatory attribute
			PdfName type = dict["FT"] as PdfName;
			// No FT anywhere on the chain, or an FT that is not a name, gives null.
			if (type == null) return null;

            switch (type.Value)
            {
                case "Btn":
                    {
                        // Pushbutton is tested before radio, so with both bits set the result is
                        // PushButtonField. Example: child Ff 32768 and parent Ff 16384 with FT Btn
                        // give flags 49152; 49152 & 65536 is 0 and 49152 & 32768 is nonzero, so a
                        // RadioButtonField is returned.
                        if ((flags & 65536) != 0)
                            return new PushButtonField(obj);
                        if ((flags & 32768) != 0)
                            return new RadioButtonField(obj);
                        else
                            return new CheckBoxField(obj);
                    }
                
                case "Tx":
                    return new TextField(obj);
                
                case "Ch":
                    return new ChoiceField(obj);
                
                case "Sig":
                    return new SignatureField(obj);
                
                // An unrecognised FT name falls through to the null return.
                default:
                    break;
            }

            return null;
		}

		#region Field Type : FT
		/// <summary>
		/// Unlike Factory, this returns a FieldType and throws for a missing or unrecognised FT
		/// instead of returning null.
		/// </summary>
		public FieldType FieldKind
		{
			get
			{
                PdfDictionary dict = Dictionary;
                while (!(dict["FT"] is PdfName) && dict["Parent"] is PdfDictionary)
                    dict = dict["Parent"] as PdfDictionary;

                PdfName type = dict["FT"] as PdfName;
                switch ((type == null ? "" : type.Value))
				{
					case "Btn": return FieldType.Button;
					case "Tx": return FieldType.Text;
					case "Ch": return FieldType.Choice;
					case "Sig": return FieldType.Signature;
				}
				throw new Exception("Unknown field type");
			}
			set
			{
				// The setter writes FT on this dictionary only, even when the type was inherited
				// from a parent.
				string name = "";
				switch (value)
				{
					case FieldType.Button: name = "Btn"; break;
					case FieldType.Text: name = "Tx"; break;
					case FieldType.Choice: name = "Ch"; break;
					case FieldType.Signature: name = "Sig"; break;
				}

				Dictionary["FT"] = PdfFactory.CreateName(name);
			}
		}
		#endregion Field Type : FT


        #region Parent : Parent
        public Field Parent
        {
            get
            {
                // Returns null when Parent is absent or not a dictionary; otherwise it wraps it as
                // a Field through Resources.Get.
                PdfDictionary parent = Dictionary["Parent"] as PdfDictionary;
                if (parent == null) return null;
                return Resources.Get(parent, typeof(Field)) as Field;
            }
            set
            {
                Dictionary["Parent"] = value.Dictionary;
            }
        }
        #endregion Parent : Parent


		#region Kids : Kids
        private FieldList kids;
		/// Array of field objects. Mandatory for fields with child nodes, if not, omitted 
		public FieldList Kids
		{
			get
			{
                // The list is built on first read over this dictionary's Kids entry and reused
                // afterwards.
                if (kids == null)
                    kids = new FieldList(Dictionary, "Kids");

                return kids;
			}
			set
			{
                // The setter replaces the cached list and stores its array under Kids, so later
                // reads see the new list.
                kids = value;
                Dictionary["Kids"] = kids.Array;
			}
		}
		#endregion Kids : Kids


		#region Partial Field Name : T

		/// Partial name of the field object
		public string PartialName
		{
			get
			{
				PdfString text = Dictionary["T"] as PdfString;
				if (text == null) return null;
				return text.Value;
			}
			set
			{
				Dictionary["T"] = PdfFactory.CreateString(value);
			}
		}
		#endregion Partial Field Name : T


		#region Field Name User : TU
		public string AlternateName
		{
			get
			{
				PdfString text = Dictionary["TU"] as PdfString;
				if (text == null) return null;
				return text.Value;
			}
			set
			{
				Dictionary["TU"] = PdfFactory.CreateString(value);
			}
		}
		#endregion Field Name User : TU


		#region Mapping name : TM
        public string MappingName
		{
			get
			{
				PdfString text = Dictionary["TM"] as PdfString;
				if (text == null) return null;
				return text.Value;
			}
			set
			{
				Dictionary["TM"] = PdfFactory.CreateString(value);
			}
		}
		#endregion Mapping name : TM

 
		#region Field flags : Ff
		public FieldFlags Flags
		{
            get
            {
                // Only this dictionary's Ff is read; flags inherited from parents, which Factory
                // does combine, are not included here.
                PdfInteger number = Dictionary["Ff"] as PdfInteger;
                if (number == null)
                    return FieldFlags.None;

                return (FieldFlags)number.IntValue;
            }
            set { Dictionary["Ff"] = PdfFactory.CreateInteger((int)value); }
		}
		#endregion Field flags : Ff


		#region Additional Actions : AA
		private FieldActions actions;

		/// Additional-actions dictionary of the field
		public FieldActions Actions
		{
			get
            {
                // A wrapper assigned through the setter is returned as is; otherwise AA is wrapped
                // anew on each read, and null is returned when it is absent or not a dictionary.
                if (actions != null)
                    return actions;

                PdfDictionary additional = Dictionary["AA"] as PdfDictionary;
                if (additional == null)
                    return null;

                return Resources.Get(additional, typeof(FieldActions)) as FieldActions;
			}
			set
			{
				actions = value;
				Dictionary["AA"] = actions.Dictionary;
			}
		}
		#endregion Additional Actions : AA
	}

}
