namespace RenlaTra.AddOns.Interfaces
{
	/// <summary>
	///     A handler that the add-on loader runs over the CRM pages: it is given the licence type, may
	///     rewrite the page's HTML, and gives text to append to it.
	/// </summary>
	public interface IAddOnHandler
	{
		string LicenseType { set; }

		string AppendText { get; }

		void Process(ref string htmlContent);
	}
}
