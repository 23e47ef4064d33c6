// Stand-in for the Adjust attribution SDK: it records the launch it is told of.
namespace com.adjust.sdk
{
    public static class AdjustUtil
    {
        public enum AdjustEnvironment { Sandbox, Production }
        public enum LogLevel { Verbose, Debug, Info, Warn, Error, Assert }
    }

    public static class Adjust
    {
        public static string appToken { get; private set; }
        public static AdjustUtil.AdjustEnvironment environment { get; private set; }

        public static void appDidLaunch(string appToken, AdjustUtil.AdjustEnvironment environment, AdjustUtil.LogLevel logLevel, bool eventBuffering)
        {
            Adjust.appToken = appToken;
            Adjust.environment = environment;
        }
    }
}
