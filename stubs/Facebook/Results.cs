// Stand-in for the Facebook SDK's result types: every result the stand-in hands back is a cancelled one (no error text, no data).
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

    internal class CancelledResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error => null;
        public string RawResult => null;
    }
}
