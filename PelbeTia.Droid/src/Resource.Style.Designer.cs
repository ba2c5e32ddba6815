#pragma warning disable 1591

namespace PelbeTia.Droid {
    
    
    /// <summary>
    ///  resource wrapper for the Android resources defined in @(AndroidResource)
    /// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
