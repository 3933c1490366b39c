namespace Library
{
	/// <summary>
	/// The host's init file, handed on by ToolWindowLoad.Invoke to an add-on's DoWindow.
	/// </summary>
	public class InitFile
	{
	}
}
