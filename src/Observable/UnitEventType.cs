/*
 * Unit events an observer can subscribe to: a product started or a product finished.
 */
namespace Observable
{
	public enum UnitEventType
	{
		StartProduct,
		FinishProduct
	}
}
