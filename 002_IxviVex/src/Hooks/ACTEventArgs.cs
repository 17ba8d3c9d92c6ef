using System;

namespace IxviVex.Hooks;

/// <summary>
/// No constructor sets these, so unassigned ClassName and Title stay null.
/// </summary>
public class ACTEventArgs : EventArgs
{
	public string ClassName;

	public nint Handle;

	public bool IsDialogWindow;

	public string Title;
}
