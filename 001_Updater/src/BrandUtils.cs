/*
 * Public, settable static strings holding an HTTP text-file address and a host name.
 */
namespace Updater
{
    public static class BrandUtils
    {
        public static string UpdateFile = "http://www.update-host.example/updates.txt";

        public static string InternetConnectionTestDomain = "www.google.com";
    }
}
