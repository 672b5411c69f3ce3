// Stand-in for the cloud (sign-in, profile and library servers): not the real service, a small
// local replacement that lets the product's code run. Usage: CloudServer.exe --port N
namespace CloudServer
{
    using System;

    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : 8085;
            using (var server = new CloudServer(port))
            {
                server.Start();
                Console.WriteLine("Cloud stand-in listening on {0} (client {1}, user {2}); Enter stops it.", server.BaseUri, CloudServer.ClientId, server.Users[0].UserName);
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
        }
    }
}
