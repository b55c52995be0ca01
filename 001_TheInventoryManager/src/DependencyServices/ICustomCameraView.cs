/*
 * Contract for a camera preview. It is started on a chosen camera, front by default, and can be
 * stopped and reset. A taken picture is passed to a callback as a string.
 */
using System;
using SkiaSharp;
using Xamarin.Forms;
using TheInventoryManager.Helpers;

namespace TheInventoryManager.DependencyServices
{
    public interface ICustomCameraView
    {
        CameraSelection SelectedCamera { get; set; }
        CameraOrientation CameraOrientation { get; set; }
        void TakePicture(Action<string> callback);
        void Start(CameraSelection selectedCamera = CameraSelection.Front);
        void Stop();
        void Reset();
    }
}
