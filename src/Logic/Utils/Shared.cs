using log4net;
using log4net.Config;

namespace time.track.utils
{
    public static class Shared
    {
        // Logs to the console, which is the FastCGI server's output.
        public static readonly ILog Log = LogManager.GetLogger(typeof(Shared));

        static Shared()
        {
            BasicConfigurator.Configure();
        }
    }
}
