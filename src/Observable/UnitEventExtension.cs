using System.Collections.Generic;

namespace Observable
{
	public static class UnitEventExtension
	{
		/// <summary>
		/// Returns a new list of the two production events on every call, so callers may change it.
		/// </summary>
		public static IList<UnitEventType> GetProductList()
		{
			var productList = new List<UnitEventType>
			{
				UnitEventType.StartProduct,
				UnitEventType.FinishProduct
			};

			return productList;
		}
	}
}
