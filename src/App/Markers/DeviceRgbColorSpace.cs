/*
 * Declares the abstract base for array-based color spaces, which CieColorSpace extends, and the
 * three-component DeviceRGB space. Create asks Resources for the wrapper of the name DeviceRGB
 * and, when indirect is set, makes its target indirect. The parameterless overload keeps it
 * direct.
 */
namespace App.Markers {
    internal abstract class ArrayColorSpace : ColorSpace {
        internal ArrayColorSpace(PdfObject obj) : base(obj) {
        }
    }

    internal class DeviceRgbColorSpace : DeviceColorSpace {
        public static DeviceRgbColorSpace Create(bool indirect) {
            DeviceRgbColorSpace result = App.Markers.Resources.Get(PdfValues.GetName("DeviceRGB"), typeof(DeviceRgbColorSpace)) as DeviceRgbColorSpace;
            if (indirect) {
                // result is used without a null check, so Resources must return a
                // DeviceRgbColorSpace for this name.
                PdfFactory.MakeIndirect(result.Target);
            }
            return result;
        }

        public static DeviceRgbColorSpace Create() {
            return Create(false);
        }

        internal DeviceRgbColorSpace(PdfObject obj) : base(obj) {
        }

        public override int ComponentCount {
            get {
                return 3;
            }
        }

        public override string Family {
            get {
                return "DeviceRGB";
            }
        }
    }
}
