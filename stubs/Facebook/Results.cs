// Stand-in for the Facebook SDK's result types: a result carries the raw JSON a caller parses, or an error text.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult { }

    public interface IAppInviteResult : IResult { }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public Result(string rawResult, string error = null)
        {
            RawResult = rawResult;
            Error = error;
        }

        public string Error { get; }
        public string RawResult { get; }
    }
}
