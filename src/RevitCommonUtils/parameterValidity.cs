namespace Welvidor.RevitCommonUtils
{
	/// <summary>
	///  parameter validity enum type, representing how parameter can be managed 
	/// </summary>
	public enum parameterValidity
	{
		/// <summary>
		/// The Description text is the display name and differs from the member name, so look
		/// members up by value, not by that text.
		/// </summary>
		[System.ComponentModel.Description("BelviLix")] SharedProject = 1,
		[System.ComponentModel.Description("Family Creation")] FamilyCreation = 2,
		[System.ComponentModel.Description("3rd party RFA")] Rfa3rdParty = 3
	}
}
