#pragma warning disable 1591

namespace Evsavik.Droid {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
