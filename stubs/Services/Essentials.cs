// Stand-in for the Xamarin.Essentials members DocuApp calls; the served library throws for each.
// The device stand-in flips Connectivity.NetworkAccess with its offline / online commands.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// The device's network switch.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Launcher
    {
        /// <summary>
        /// Opens the address in the device's browser, which prints it.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[browser] " + new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
