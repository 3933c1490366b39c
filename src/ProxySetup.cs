namespace Library
{
	/// <summary>
	/// The host's proxy settings, handed on by ToolWindowLoad.Invoke to an add-on's DoWindow.
	/// </summary>
	public class ProxySetup
	{
	}
}
