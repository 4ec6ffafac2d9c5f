/*
 * Result interface in the Java API's namespace; it exposes a request's status.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        /// <summary>
        /// Returns the status of the Request.
        /// </summary>
        Status getStatus();
    }
}
