/*
 * Base view model for destination panels. It holds two URI path fragments and
 * SuppressCookiePersistence, which calls WinINet's InternetSetOption with a null handle to set the
 * cookie-persistence suppression behavior.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using SharedLibrary.Product.Services.Clients;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class DestinationControlVm : ViewModelBase
    {
        public const string DestinationShowUriComponent = "/Destinations/Show";
        public const string DestinationListUriComponent = "Destinations/List";

        public static void SuppressCookiePersistence()
        {
            // The option value is passed by pointer, so an int is copied into unmanaged memory,
            // passed with its size, and freed after the call.
            var optionPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            Marshal.StructureToPtr((int)INTERNET_SUPPRESS_COOKIE_PERSIST, optionPtr, true);
            InternetSetOption((IntPtr)0, INTERNET_OPTION_SUPPRESS_BEHAVIOR, optionPtr, sizeof(int));
            Marshal.FreeCoTaskMem(optionPtr);
        }

        const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
    }
}
