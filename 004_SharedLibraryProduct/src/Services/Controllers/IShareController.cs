/*
 * Declares the sharing operations a product calls. Most come in pairs whose only difference is the
 * owner window, given as a WPF Window or as a native handle. Some SelectShareLocation and
 * ShareFileToLocation overloads take a destination id. CheckTargetPath and the void
 * ShareFileToLocation work on an upload location instead of a window.
 */
namespace SharedLibrary.Product.Services.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using SharedLibrary.Product.Services.Model;
    using SharedLibrary.Product.UI.Interfaces;

    /// <summary>Shares a product's file to a cloud destination and manages the user's destinations.</summary>
    public interface IShareController
    {
        void ManageCloudPlaces(Window parentWindow);

        void ManageCloudPlaces(IntPtr parentHandle);

        List<ICloudPlace> GetCloudPlaces();

        bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback);

        bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback);

        bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback, string destinationId);

        bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback, string destinationId);

        bool ShareFileToLocation(Window parentWindow, IShareProductCallback productCallback, string destinationId, string fileToShare);

        bool ShareFileToLocation(IntPtr parentHandle, IShareProductCallback productCallback, string destinationId, string fileToShare);

        /// <summary>
        /// Unlike the other ShareFileToLocation overloads, this one takes no owner window and
        /// reports no result.
        /// </summary>
        void ShareFileToLocation(string fileToShare, IUploadLocation uploadLocation, IShareProductCallback shareProductCallback);

        bool CheckTargetPath(string fileToShare, IUploadLocation uploadLocation);

        bool CancelShare();
    }
}
