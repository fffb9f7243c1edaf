/*
 * Configuration node holding the image downsampling switch and maximum resolution, read from and
 * written back to the fo/image/maxDPI entry, where the text "none" stands for downsampling turned
 * off.
 */
#pragma warning disable 1591

#region Using directives

using System;
using System.ComponentModel;

#endregion


namespace Toolkit.Drawing.Images
{
   internal class ImageOptions : App.Core.ConfigNode
   {
       private int maxResolution = 300;
        private bool downsampleImages = true;

       public ImageOptions()
       {}

       /// <summary>
       /// Links to the given options as ParentNode rather than copying their values.
       /// </summary>
       public ImageOptions(ImageOptions givenOptions) {
          this.ParentNode = givenOptions;
       }

       public override App.Core.ConfigNode GetChild(string name) {
            return null;
       }

       protected override void Load(App.Core.ConfigNode.ConfigElement section)
       {
          // A "none" entry turns downsampling off and keeps whatever resolution is already stored.
          string str = section.GetSection("fo").GetGroup("image").GetEntry("maxDPI").Value;
            if (str == "none") {
                downsampleImages = false;
                return;
            }
          downsampleImages = true;
            // Any other entry turns downsampling on and resets to 300 before parsing, so an empty
            // or missing value ends at the default.
            maxResolution = 300;
          if ((str != null) && (str.Length > 0))
          {
             // Goes through the range-checking setter; unparsable text or a value outside 36 to
             // 10000 throws and is swallowed, leaving 300, e.g. "5000" gives 5000 but "20" or
             // "abc" gives 300.
             try { MaxResolution = int.Parse(str); } catch {} 
          }
       }

       protected override void Save(App.Core.ConfigNode.ConfigElement section) {
          // Mirrors Load: the resolution is written only while downsampling is on, otherwise
          // "none".
          section.GetSection("fo").GetGroup("image").GetEntry("maxDPI").Value = downsampleImages ? maxResolution.ToString() : "none";
       }

      /// <summary>
      /// Set or get if images will be downsampled
      /// </summary>
      [App.Core.ConfigurableObject.DisplayName("Downsample Images"), Category("Image Options"), Description("Downsample images with resolution above a certain value."),
      App.Core.ConfigurableObject.ConfigProperty(Key = "make-downsampling", IsSwitch = true, Type = App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(RefreshProperties.All)]
        public bool DownsampleImages {
            get {
                return downsampleImages;
            }
            set {
                downsampleImages = value;
            }
        }

        /// <summary>
        /// Set or get the images resolution
        /// </summary>
        [App.Core.ConfigurableObject.DisplayName("Maximal Image Resolution"), Category("Image Options"), Description("Maximal resolution of images (in dpi). All images with resolution above this value will be downsampled."),
        App.Core.ConfigurableObject.ConfigProperty(Key = "max-dpi", DependsOn = "make-downsampling"), App.Core.ConfigurableObject.ConfigDefault("300", 300, 0)]
        public int MaxResolution {
            get {
                return maxResolution;
            }
            set {
                // Accepts 36 through 10000 inclusive; anything else throws ArgumentException and
                // leaves the old value.
                if (value >= 36 && value <= 10000) {
                    maxResolution = value;
                    return;
                }
                throw new ArgumentException("Maximal resolution must be between 36 and 10000 dpi");
            }
        }

        /// <summary>
        /// Indicate if control enable to modify the image resolution
        /// </summary>
        [App.Core.ConfigurableObject.ConfigSupport(Key = "make-downsampling", Kind = App.Core.ConfigurableObject.ConfigSupportKind.GetPropertiesSupported)]
        private bool GetPropertiesSupported(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool isSupported) {
            // Takes support from the downsampling switch, and returns true regardless of its
            // value.
            isSupported = downsampleImages;
            return true;
        }

   }

}
