/*
 * Provides the four-component DeviceCMYK color space, taken from Resources as the wrapper for the
 * name DeviceCMYK instead of being built from an array. With indirect set, the wrapper's target is
 * made indirect; the parameterless overload keeps it direct.
 */
namespace App.Markers {
    internal class DeviceCmykColorSpace : DeviceColorSpace {
        public static DeviceCmykColorSpace Create(bool indirect) {
            DeviceCmykColorSpace result = App.Markers.Resources.Get(PdfValues.GetName("DeviceCMYK"), typeof(DeviceCmykColorSpace)) as DeviceCmykColorSpace;
            if (indirect) {
                // result is used without a null check, so Resources must return a
                // DeviceCmykColorSpace for this name.
                PdfFactory.MakeIndirect(result.Target);
            }
            return result;
        }

        public static DeviceCmykColorSpace Create() {
            return Create(false);
        }

        internal DeviceCmykColorSpace(PdfObject obj) : base(obj) {
        }

        public override int ComponentCount {
            get {
                return 4;
            }
        }

        public override string Family {
            get {
                return "DeviceCMYK";
            }
        }
    }
}
