namespace JalsaVan
{
	[global::System.Runtime.CompilerServices.CompilerGenerated]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Android.Resource.Designer", "17.0.0.0")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
