namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// The callback used to receive the result of a request.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// Called when the result is ready.
        /// </summary>
        void onResult(R result);
    }
}
