namespace ShareFolder.UI.Menus
{
	/// <summary>
	/// Positions of the views among a provider's button panel's children.
	/// </summary>
	public enum ViewID
	{
		StartUpView
	}
}
