namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Display texts for unit types.
	/// </summary>
	public static class StringsLorvira
	{
		public const string UnitType = "Unit type";
		public const string UnitTypes = "Unit types";
	}
}
