/*
 * Empty marker interface in the Observable namespace; it declares no members.
 */
namespace Observable
{
	public interface IObservable
	{
	}
}
