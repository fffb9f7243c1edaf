/*
 * Declares the abstract base for the named device color spaces and the one-component DeviceGray
 * space. Create asks Resources for the wrapper of the name DeviceGray and, when indirect is set,
 * makes its target indirect. The parameterless overload keeps it direct.
 */
namespace App.Markers {
    internal abstract class DeviceColorSpace : ColorSpace {
        internal DeviceColorSpace(PdfObject obj) : base(obj) {
        }
    }

    internal class DeviceGrayColorSpace : DeviceColorSpace {
        public static DeviceGrayColorSpace Create(bool indirect) {
            DeviceGrayColorSpace result = App.Markers.Resources.Get(PdfValues.GetName("DeviceGray"), typeof(DeviceGrayColorSpace)) as DeviceGrayColorSpace;
            if (indirect) {
                // result is used without a null check, so Resources must return a
                // DeviceGrayColorSpace for this name.
                PdfFactory.MakeIndirect(result.Target);
            }
            return result;
        }

        public static DeviceGrayColorSpace Create() {
            return Create(false);
        }

        internal DeviceGrayColorSpace(PdfObject obj) : base(obj) {
        }

        public override int ComponentCount {
            get {
                return 1;
            }
        }

        public override string Family {
            get {
                return "DeviceGray";
            }
        }
    }
}
