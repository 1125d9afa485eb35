/*
 * Symbol template kinds, numbered upward from AirArrow as 1.
 */
namespace Welvidor.SymbolUtils
{
	#region Enums
	public enum symbolTemplateType
	{
		AirArrow = 1,
		Annotation,
		StaticGenaric,
		CircuitSymbol,
		SymbolWithLabels
	}
	#endregion

}
