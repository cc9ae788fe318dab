namespace MelriRex.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class for the images in Resources.resx (embedded as
    ///   "MelriRex.Properties.Resources.resources").
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MelriRex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap Spinner2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Spinner2", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap Spinner_DarkBG {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Spinner_DarkBG", resourceCulture)));
            }
        }
    }
}
