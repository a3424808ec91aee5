// Stand-in for the licence server, which can't be had here: it refuses every command, always.
namespace LicenceServer
{
    public static class Server
    {
        public static bool Authorize(string command)
        {
            return false;
        }
    }
}
