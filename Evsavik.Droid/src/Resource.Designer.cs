#pragma warning disable 1591

namespace Evsavik.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
	public partial class Resource
	{
		
		static Resource()
		{
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
