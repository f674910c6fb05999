#pragma warning disable 1591

namespace Scout.Studio.Mobile {
	
	
	/// <summary>
	/// Fallback class generated in case designer.cs file was not generated
	/// </summary>
	public partial class Resource {
	}
}
#pragma warning restore 1591
