/*
 * Shows a live back-camera preview for the shared ExtCameraView on Android through the
 * Android.Hardware.Camera API, and turns page events into camera actions. When the element is
 * attached, the renderer inflates a layout holding a TextureView and listens for its surface. Once
 * the surface is available, the camera is opened, oriented, sized and started, and it is released
 * when the surface is destroyed. Events from the element drive zoom, flash or torch, preview
 * re-orientation and capture, while touches start a tap-to-focus whose callback restores the
 * default focus mode. The camera handle, the saved surface texture and the stored sizes are shared
 * by all of these paths.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TheInventoryManager.Droid.CustomRenderer;
using TheInventoryManager.Extention;
using TheInventoryManager.Helpers;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Camera = Android.Hardware.Camera;

[assembly: ExportRenderer(typeof(ExtCameraView), typeof(CameraViewRander))]
namespace TheInventoryManager.Droid.CustomRenderer
{
    /// <summary>
    /// Renders ExtCameraView as a native ViewGroup. The renderer is also the TextureView surface
    /// listener, the touch listener and the autofocus callback, so it passes itself to each of
    /// those APIs.
    /// </summary>
    public class CameraViewRander : ViewRenderer<ExtCameraView, ViewGroup>, TextureView.ISurfaceTextureListener, Android.Views.View.IOnTouchListener, Android.Hardware.Camera.IAutoFocusCallback
    {
        /// <summary>
        /// Holds the open camera. It is null before OpenCamera succeeds and after CloseCamera, and
        /// most handlers return early while it is null.
        /// </summary>
        Camera camera = null;
        readonly Camera.CameraInfo CameraInfo = new Camera.CameraInfo();

        Android.Hardware.Camera.CameraInfo _cameraInfo;
        Android.Views.View view;
        readonly double startScale = 1.0;
        /// <summary>
        /// Static, so every renderer instance shares the last pinch scale. Zero means no pinch has
        /// been seen yet, and a first update then only records the scale without moving the zoom
        /// step.
        /// </summary>
        public static double LastScale = 0;
        /// <summary>
        /// Accumulated pinch scale, which is kept at 1 or above.
        /// </summary>
        double currentScale = 1.0;
        /// <summary>
        /// Zoom step sent to the camera as Parameters.Zoom. Pinch updates move it by one at a time,
        /// and Page_CameraZoom sets it directly.
        /// </summary>
        int scale = 0;
        MediaPlayer _mediaPlayer;
        Activity activity;
        /// <summary>
        /// Facing used by the torch check; SetupUserInterface sets it to Back.
        /// </summary>
        CameraFacing cameraType;

        ImageView imageView;
        TextureView textureView;
        Android.Widget.Button button;
        /// <summary>
        /// Surface saved by OnSurfaceTextureAvailable and bound to the camera again after parameter
        /// changes in the flash and focus paths.
        /// </summary>
        SurfaceTexture surfaceTexture;
        CrossCustomCamera crossCustomCamera = new CrossCustomCamera();
        ExtCameraView customview;
        PinchGestureRecognizer pinchGesture = new PinchGestureRecognizer();

        int imgHeight, imgWidth;

        bool _isCameraStarted;
        /// <summary>
        /// Sensor mount angle read from CameraInfo.Orientation in OpenCamera and used by
        /// SetCameraOrientation.
        /// </summary>
        int _cameraHardwareRotation;
        /// <summary>
        /// Surface size from OnSurfaceTextureAvailable. SetCameraOrientation rewrites it into the
        /// preview size that SetTexture applies to this view's layout.
        /// </summary>
        int _w, _h;
        ScreenOrientation _previousOrientation = (ScreenOrientation)~0;

        public bool isUpdateUI;
        /// <summary>
        /// Last renderer size seen by OnSizeChanged, kept so that Page_Updatetexture can redo the
        /// orientation later without a new size change.
        /// </summary>
        public int pageHeight;
        public int pageWidth;

        Activity CurrentContext => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
        private static int FOCUS_AREA_SIZE = 300;
        /// <summary>
        /// Hooks the pinch handler to a gesture recognizer owned by the renderer and starts the
        /// zoom at step 0.
        /// </summary>
        public CameraViewRander()
        {
            scale = 0;
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;
        }

        /// <summary>
        /// Records the new size before checking the camera, so the size is kept even while the
        /// camera is closed. It then picks a fixed display orientation from the screen rotation:
        /// landscape at Rotation90 uses 0 and at Rotation270 uses 180; portrait at Rotation0 uses
        /// 90 and at Rotation180 uses 270. Other combinations leave the orientation and layout as
        /// they were. Errors are logged and not rethrown.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            try
            {
                base.OnSizeChanged(w, h, oldw, oldh);

                var last_width = w;
                var last_height = h;


                pageHeight = last_height;
                pageWidth = last_width;
                var displayRotation = activity.WindowManager.DefaultDisplay;
                FrameLayout.LayoutParams stoppingLetterLayout = new FrameLayout.LayoutParams(190, 190);

                if (camera == null)
                    return;

                if (last_width > last_height)
                {
                    if (displayRotation.Rotation == SurfaceOrientation.Rotation90)
                    {
                        textureView.LayoutParameters = new FrameLayout.LayoutParams(last_width, last_height);
                        camera.SetDisplayOrientation(0);
                    }
                    else if (displayRotation.Rotation == SurfaceOrientation.Rotation270)
                    {
                        textureView.LayoutParameters = new FrameLayout.LayoutParams(last_width, last_height);
                        camera.SetDisplayOrientation(180);
                        camera.StopPreview();
                        camera.StartPreview();
                    }

                    stoppingLetterLayout.SetMargins(40, 40, 40, 40);
                    stoppingLetterLayout.Gravity = GravityFlags.Center | GravityFlags.End;
                }
                else
                {
                    if (displayRotation.Rotation == SurfaceOrientation.Rotation0)
                    {
                        textureView.LayoutParameters = new FrameLayout.LayoutParams(last_width, last_height);
                        camera.SetDisplayOrientation(90);
                    }

                    if (displayRotation.Rotation == SurfaceOrientation.Rotation180)
                    {
                        textureView.LayoutParameters = new FrameLayout.LayoutParams(last_width, last_height);
                        camera.SetDisplayOrientation(270);
                    }

                    stoppingLetterLayout.SetMargins(40, 40, 40, 40);
                    stoppingLetterLayout.Gravity = GravityFlags.Bottom | GravityFlags.Center;
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        /// <summary>
        /// Turns each running pinch update into at most one zoom step. The scale grows by e.Scale
        /// minus 1 and is clamped at 1, and the step moves by one in the direction of change
        /// against LastScale. For example, with LastScale 1.20, an update with e.Scale 1.05 gives
        /// currentScale 1.25 and raises the step by one.
        /// </summary>
        void PinchGesture_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            try
            {
                if (e.Status == GestureStatus.Running)
                {
                    currentScale += (e.Scale - 1) * startScale;
                    currentScale = Math.Max(1, currentScale);

                    if (LastScale != 0 && LastScale > currentScale)
                    {
                        scale += -1;
                    }
                    else if (LastScale != 0 && LastScale < currentScale)
                    {
                        scale += 1;
                    }
                    LastScale = currentScale;
                    Android.Hardware.Camera.Parameters parameters = camera.GetParameters();

                    // A step above MaxZoom leaves Zoom unchanged, and a negative step is reset to
                    // 0 before it is applied.
                    if (parameters.MaxZoom >= scale)
                    {
                        if (scale < 0)
                        {
                            scale = 0;
                            parameters.Zoom = scale;
                        }
                        else
                            parameters.Zoom = scale;
                    }
                    camera.SetParameters(parameters);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }
        /// <summary>
        /// Wires up the renderer when a new element arrives. It returns early when an old element
        /// is being replaced or there is no element; otherwise it subscribes to the element's five
        /// events, makes this the touch listener and builds the view. customview is set to
        /// e.NewElement before that check. SetupUserInterface must run before AddView because it
        /// creates the view being added.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ExtCameraView> e)
        {
            base.OnElementChanged(e);
            customview = e.NewElement;

            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.NewElement != null)
            {
                ExtCameraView myElement = e.NewElement;

                myElement.RecallUI += Page_RecallUI;
                myElement.FlashChange += Page_FlashChange;
                myElement.PhotoClick += Page_PhotoClick;
                myElement.CameraZoom += Page_CameraZoom;
                myElement.Updatetexture += Page_Updatetexture;

                this.SetOnTouchListener(this);
            }

            try
            {
                SetupUserInterface();
                SetupEventHandlers();
                AddView(view);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        /// <summary>
        /// Reapplies the same rotation-to-orientation table as OnSizeChanged, using the stored page
        /// size. It does nothing while the camera is closed or until a nonzero size has been
        /// recorded. Unlike OnSizeChanged, the Rotation270 case here does not restart the preview.
        /// </summary>
        private void Page_Updatetexture(object sender, EventArgs e)
        {
            try
            {
                if (camera == null)
                    return;

                if ((pageWidth > 0) && (pageHeight > 0))
                {
                    var displayRotation = activity.WindowManager.DefaultDisplay;
                    FrameLayout.LayoutParams stoppingLetterLayout = new FrameLayout.LayoutParams(190, 190);

                    if (pageWidth > pageHeight)
                    {

                        if (displayRotation.Rotation == SurfaceOrientation.Rotation90)
                        {
                            textureView.LayoutParameters = new FrameLayout.LayoutParams(pageWidth, pageHeight);
                            camera.SetDisplayOrientation(0);
                        }
                        else if (displayRotation.Rotation == SurfaceOrientation.Rotation270)
                        {
                            textureView.LayoutParameters = new FrameLayout.LayoutParams(pageWidth, pageHeight);
                            camera.SetDisplayOrientation(180);
                        }

                        stoppingLetterLayout.SetMargins(40, 40, 40, 40);
                        stoppingLetterLayout.Gravity = GravityFlags.Center | GravityFlags.End;
                    }
                    else
                    {
                        if (displayRotation.Rotation == SurfaceOrientation.Rotation0)
                        {
                            textureView.LayoutParameters = new FrameLayout.LayoutParams(pageWidth, pageHeight);
                            camera.SetDisplayOrientation(90);
                        }

                        if (displayRotation.Rotation == SurfaceOrientation.Rotation180)
                        {
                            textureView.LayoutParameters = new FrameLayout.LayoutParams(pageWidth, pageHeight);
                            camera.SetDisplayOrientation(270);
                        }

                        stoppingLetterLayout.SetMargins(40, 40, 40, 40);
                        stoppingLetterLayout.Gravity = GravityFlags.Bottom | GravityFlags.Center;
                    }
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        /// <summary>
        /// Sets the zoom step straight from the sender, which must be a boxed int. Any other sender
        /// throws on the cast, and the error is logged and shown as a message. For example, with
        /// MaxZoom 30, a sender of 45 keeps the previous zoom but still replaces the step that
        /// later pinches start from.
        /// </summary>
        private void Page_CameraZoom(object sender, EventArgs e)
        {
            try
            {
                if (camera == null)
                    return;

                scale = (int)sender;

                Android.Hardware.Camera.Parameters parameters = camera.GetParameters();

                if (parameters.MaxZoom >= scale)
                {
                    if (scale < 0)
                    {
                        scale = 0;
                        parameters.Zoom = scale;
                    }
                    else
                        parameters.Zoom = scale;

                }

                // Focus goes back to continuous, where supported, after every slider zoom change.
                if (parameters.SupportedFocusModes != null && parameters.SupportedFocusModes.Any(x => x == "continuous-picture"))
                    parameters.FocusMode = "continuous-picture";
                camera.SetParameters(parameters);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                Common.DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Reads the flash position from the sender as a boxed int. When the camera lists any flash
        /// mode, the element is told that flash is available. Position 0 turns the flash off,
        /// position 1 turns the torch on only for the back camera, and other positions change
        /// nothing. With no flash modes, the element is told flash is unavailable and an info
        /// message is shown.
        /// </summary>
        private void Page_FlashChange(object sender, EventArgs e)
        {
            try
            {
            if (camera == null)
                return;
            int position = (int)sender;

            Android.Hardware.Camera.Parameters parameters = camera.GetParameters();
            var portSettings = parameters.SupportedFlashModes;

            if (portSettings != null && portSettings.Count > 0)
            {
                Element.SetFlashResult(true);

                if (position == 0) // flash off
                {
                    parameters.PictureFormat = ImageFormatType.Jpeg;
                    parameters.FlashMode = Android.Hardware.Camera.Parameters.FlashModeOff;


                    // Focus prefers continuous-picture, then auto; the preview texture is bound
                    // again after the parameters are applied.
                    if (parameters.SupportedFocusModes.Count > 0)
                    {
                        if (parameters.SupportedFocusModes.Any(x => x == "continuous-picture"))
                            parameters.FocusMode = "continuous-picture";
                        else if (parameters.SupportedFocusModes.Count > 0)
                        {
                            if (parameters.SupportedFocusModes.Any(x => x == "auto"))
                                parameters.FocusMode = "auto";
                        }
                    }

                    camera.SetParameters(parameters);
                    camera.SetPreviewTexture(surfaceTexture);
                }
                else if (position == 1 && cameraType == Android.Hardware.CameraFacing.Back) // torch on
                {
                    parameters.PictureFormat = ImageFormatType.Jpeg;
                    parameters.FlashMode = Android.Hardware.Camera.Parameters.FlashModeTorch;

                    if (parameters.SupportedFocusModes.Count > 0)
                    {
                        if (parameters.SupportedFocusModes.Any(x => x == "continuous-picture"))
                            parameters.FocusMode = "continuous-picture";
                        else if (parameters.SupportedFocusModes.Count > 0)
                        {
                            if (parameters.SupportedFocusModes.Any(x => x == "auto"))
                                parameters.FocusMode = "auto";
                        }
                    }
                    camera.SetParameters(parameters);
                    camera.SetPreviewTexture(surfaceTexture);
                }
            }
            else
            {
                Element.SetFlashResult(false);
                Common.DisplayInfoTopMessage(ResourceMessage.strNoFlash);
            }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// Inflates CameraLayout with this as the parent for layout parameters but without
        /// attaching it, which leaves AddView to OnElementChanged. Making this the TextureView's
        /// surface listener means the camera opens only once the surface exists. It also stores the
        /// hosting Activity, which the orientation code reads for the display rotation.
        /// </summary>
        private void SetupUserInterface()
        {
            try
            {
                activity = Context as Activity;
                view = activity.LayoutInflater.Inflate(Resource.Layout.CameraLayout, this, false);

                cameraType = Android.Hardware.CameraFacing.Back;
                textureView = view.FindViewById<TextureView>(Resource.Id.textureView);
                textureView.SurfaceTextureListener = this;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        private void SetupEventHandlers()
        {

        }
        /// <summary>
        /// Measures the inflated view at exactly the renderer's bounds and places it at the
        /// renderer's own origin. For example, with l at 0 and r at 1080, the child is measured and
        /// laid out 1080 pixels wide.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            try
            {
                base.OnLayout(changed, l, t, r, b);

                var msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);

                var msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

                view.Measure(msw, msh);
                view.Layout(0, 0, r - l, b - t);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {

        }

        /// <summary>
        /// Runs when the TextureView surface is ready. The surface and its size are saved first
        /// because SetTexture needs both; then the camera is opened and the preview is started.
        /// </summary>
        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
            try
            {
                surfaceTexture = surface;
                _w = width;
                _h = height;

                OpenCamera();
                SetTexture();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }

        /// <summary>
        /// Releases the camera together with the surface. Returning true tells the TextureView that
        /// it may release the SurfaceTexture itself.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            try
            {
                CloseCamera();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }

            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {

        }

        /// <summary>
        /// Opens the camera only when the Media plugin reports both a camera and photo support,
        /// closing any earlier camera first. The integer value of CameraFacing.Back is used as the
        /// camera id for both GetCameraInfo and Open, and the sensor angle is kept for
        /// SetCameraOrientation. A failed open closes the camera again, which leaves it null so
        /// that SetTexture skips; other errors are dropped without a log entry.
        /// </summary>
        void OpenCamera()
        {
            try
            {
                if (Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    CloseCamera();
                    try
                    {
                        _cameraInfo = new Android.Hardware.Camera.CameraInfo();
                        Android.Hardware.Camera.GetCameraInfo((int)CameraFacing.Back, _cameraInfo);
                        camera = Android.Hardware.Camera.Open((int)CameraFacing.Back);

                        _cameraHardwareRotation = _cameraInfo.Orientation;
                    }
                    catch (Exception)
                    {
                        CloseCamera();
                    }
                }
                else
                {
                    Toast.MakeText(Forms.Context, "Camera unavailable", ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                var exMessage = ex.Message;
            }
        }

        /// <summary>
        /// Stops the preview, releases the camera and clears the field, so repeated calls do
        /// nothing and the null checks elsewhere see the camera as closed.
        /// </summary>
        void CloseCamera()
        {
            if (camera != null)
            {
                camera.StopPreview();
                camera.Release();
                camera = null;
                _isCameraStarted = false;
            }
        }

        /// <summary>
        /// Orientation must run first, because SetCameraOrientation may enlarge _w and _h to match
        /// the preview aspect. Those values then size this view before the preview is bound to the
        /// saved surface and started. Only IOException is caught here; other errors reach the
        /// caller's catch.
        /// </summary>
        void SetTexture()
        {
            if (camera == null)
                return;

            SetCameraOrientation();
            this.LayoutParameters.Width = _w;
            this.LayoutParameters.Height = _h;

            try
            {
                camera.SetPreviewTexture(surfaceTexture);
                camera.StartPreview();
            }
            catch (Java.IO.IOException ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
            }
        }
        /// <summary>
        /// Returns at once when OpenCamera did not read the camera info. Otherwise it derives the
        /// display orientation from the screen rotation, applies focus, format and orientation,
        /// then fits _w and _h to the preview's aspect ratio.
        /// </summary>
        void SetCameraOrientation()
        {
            try
            {
                if (_cameraInfo == null)
                    return;

                var displayRotation = activity.WindowManager.DefaultDisplay;

                var rotationAngle = 0;
                switch (displayRotation.Rotation)
                {
                    case SurfaceOrientation.Rotation0: rotationAngle = 0; break;
                    case SurfaceOrientation.Rotation90: rotationAngle = 90; break;
                    case SurfaceOrientation.Rotation180: rotationAngle = 180; break;
                    case SurfaceOrientation.Rotation270: rotationAngle = 270; break;
                }
                // Subtracts the screen rotation from the sensor mount angle and takes it modulo
                // 360, so the result is 0, 90, 180 or 270. A sensor at 90 with the screen at 0
                // gives 90, and at screen 90 gives 0.
                var displayOrientation = (_cameraHardwareRotation - rotationAngle + 360) % 360;
                // Focus prefers continuous-picture, then auto, and the picture format is JPEG. The
                // parameters are applied before the display orientation is set.
                var parameters = camera.GetParameters();
                var portSettings = parameters.SupportedFocusModes;

                if (parameters.SupportedFocusModes.Count > 0)
                {
                    if (parameters.SupportedFocusModes.Any(x => x == "continuous-picture"))
                        parameters.FocusMode = "continuous-picture";
                    else if (parameters.SupportedFocusModes.Count > 0)
                    {
                        if (parameters.SupportedFocusModes.Any(x => x == "auto"))
                            parameters.FocusMode = "auto";
                    }
                }

                parameters.PictureFormat = ImageFormatType.Jpeg;

                camera.SetParameters(parameters);
                camera.SetDisplayOrientation(displayOrientation);


                var previewSize = parameters.PreviewSize;
                // The ratio is preview height over width, so a 1920 by 1080 preview gives 0.5625.
                // If the current height times that ratio is less than the width, both sides are
                // first refitted from the width.
                var ratio = (double)previewSize.Height / previewSize.Width;
                if ((int)(_h * (ratio)) < _w)
                {
                    _h = (int)(_w * ratio);
                    _w = (int)(_h / ratio);
                }
                // When the orientation is 0 or 180, the height is recomputed from the width. At 90
                // or 270 the width is recomputed from the height. Either way, the side that was
                // overwritten is grown back afterwards.
                if (displayOrientation % 180 == 0)
                {
                    var height = _h;
                    _h = (int)(_w * ratio);

                    CorrectDimensions(height, _h);
                }
                else
                {
                    // For example, take a 1080 by 2000 surface with ratio 0.5625 and display
                    // orientation 90. The earlier check fails because 1125 is not below 1080, so
                    // _w becomes 1125 here and CorrectDimensions(1080, 1125) leaves it, giving a
                    // view of 1125 by 2000.
                    var width = _w;
                    _w = (int)(_h * ratio);

                    CorrectDimensions(width, _w);
                }

            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Scales both stored sides up by fullSize over scaledSize when the recomputed side came
        /// out smaller, which keeps the aspect ratio. For example, fullSize 1920 and scaledSize
        /// 1080 multiply _w and _h by about 1.78. A scaledSize equal to or larger than fullSize
        /// changes nothing.
        /// </summary>
        void CorrectDimensions(int fullSize, int scaledSize)
        {
            if (scaledSize < fullSize)
            {
                var scale = (double)fullSize / scaledSize;
                _w = (int)(_w * scale);
                _h = (int)(_h * scale);
            }
        }

        /// <summary>
        /// Captures by taking a snapshot of the frame shown in the TextureView rather than by
        /// taking a camera picture. SetCaptureProcess(false) goes to the element first; then the
        /// preview stops, the frame is read, the shutter sound plays and the frame is compressed to
        /// JPEG at quality 70. The preview is restarted only after the result has been sent.
        /// </summary>
        async void Page_PhotoClick(object sender, EventArgs e)
        {
            try
            {
                Element.SetCaptureProcess(false);

                byte[] byteData = null;

                camera.StopPreview();

                Bitmap image = textureView.Bitmap;


                this.PlayAudio();
                using (MemoryStream imageStream = new MemoryStream())
                {
                    await image.CompressAsync(Bitmap.CompressFormat.Jpeg, 70, imageStream);
                    byteData = imageStream.ToArray();


                    imageStream.Flush();
                    imageStream.Close();
                    image.Recycle();
                }

                // The bitmap read earlier has already been recycled, so the size comes from
                // reading textureView.Bitmap again, minus 50 on each side.
                Element.SetPhotoResult(byteData, textureView.Bitmap.Width - 50, textureView.Bitmap.Height - 50);


                camera.StartPreview();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
                // Reports the failed capture, so the page gives the capture button back.
                Element.Cancel();
            }
        }

        /// <summary>
        /// The sender carries the flag itself and must be a boxed bool.
        /// </summary>
        private void Page_RecallUI(object sender, EventArgs e)
        {
            isUpdateUI = (bool)sender;
        }

        /// <summary>
        /// Returns a new bitmap holding src rotated by the given degrees through a matrix, with
        /// width and height swapped for 90 or 270 degrees; src itself is not changed.
        /// </summary>
        private Bitmap RotateImage(Bitmap src, float degrees)
        {
            DisplayMetrics dm = Resources.DisplayMetrics;
            int wid = dm.WidthPixels;
            int heig = dm.HeightPixels;
            Android.Graphics.Matrix mtx = new Android.Graphics.Matrix();
            mtx.PostRotate(degrees);
            return Bitmap.CreateBitmap(src, 0, 0, src.Width, src.Height, mtx,
                    false);
        }

        /// <summary>
        /// Plays the capture_sound raw resource using the application context. It returns false,
        /// after logging, if creating or starting the player throws; Page_PhotoClick discards the
        /// result.
        /// </summary>
        public bool PlayAudio()
        {
            try
            {
                // Creates a new player for every shot, after releasing the previous one.
                _mediaPlayer?.Release();
                _mediaPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.capture_sound);
                _mediaPlayer.Start();
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var errorMessage = ex.Message;
                return false;
            }

            return true;
        }



        /// <summary>
        /// Turns the flash off, asks for continuous-picture focus when the listed focus modes
        /// include it or auto, and binds the preview to the saved surface again.
        /// </summary>
        public void CameraFocusOff()
        {
            try
            {
                Android.Hardware.Camera.Parameters parameters = camera.GetParameters();

                parameters.FlashMode = Android.Hardware.Camera.Parameters.FlashModeOff;

                if (parameters.SupportedFocusModes
                    .Count > 0)
                {
                    if (parameters.SupportedFocusModes.Any(x => x == "continuous-picture") || parameters.SupportedFocusModes.Any(x => x == "auto"))
                        parameters.FocusMode = "continuous-picture";
                }

                camera.SetParameters(parameters);
                camera.SetPreviewTexture(surfaceTexture);
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }

        }

        /// <summary>
        /// Starts tap-to-focus on each finger-down. Returning true for every event consumes the
        /// whole gesture, so the view keeps receiving that gesture's later events.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                // touch down code

                focusOnTouch(e);
            }

            return true;
        }

        /// <summary>
        /// Cancels any running focus first. When the camera accepts focus areas, it focuses on a
        /// 200-pixel square around the tap and reports the tap point to the element; otherwise it
        /// just runs autofocus. In both cases, this renderer receives OnAutoFocus when focusing
        /// ends.
        /// </summary>
        private void focusOnTouch(MotionEvent e)
        {
            var areas = new List<Android.Hardware.Camera.Area>();
            if (camera != null)
            {
                try
                {
                    camera.CancelAutoFocus();
                    Android.Hardware.Camera.Parameters parameters = camera.GetParameters();
                    if (parameters.MaxNumFocusAreas > 0)
                    {
                        // Multiplying and dividing by the same page width and height leaves the
                        // raw touch coordinates in view pixels.
                        var pinchPoint = new Xamarin.Forms.Point((float)(((Xamarin.Forms.Page)Xamarin.Forms.Application.Current.MainPage).Width * e.GetX() / ((Xamarin.Forms.Page)Xamarin.Forms.Application.Current.MainPage).Width), (float)(((Xamarin.Forms.Page)Xamarin.Forms.Application.Current.MainPage).Height * e.GetY() / ((Xamarin.Forms.Page)Xamarin.Forms.Application.Current.MainPage).Height));

                        var tapPointX = pinchPoint.X;
                        var tapPointY = pinchPoint.Y;
                        var focusRect = new Android.Graphics.Rect((int)(tapPointX - 100), (int)(tapPointY - 100), (int)(tapPointX + 100), (int)(tapPointY + 100));
                        // Camera focus areas use coordinates from -1000 to 1000 across the
                        // preview, so each edge is scaled by 2000 over the view size and shifted
                        // by 1000. In a view 1000 pixels wide, a tap at x 500 gives left 400 and
                        // right 600, which map to -200 and 200.
                        var areaRect1 = new Android.Graphics.Rect(focusRect.Left * 2000 / this.Width - 1000, focusRect.Top * 2000 / this.Height - 1000, focusRect.Right * 2000 / this.Width - 1000, focusRect.Bottom * 2000 / this.Height - 1000);
                        parameters.FocusMode = "auto";
                        // A weight of 800 lies inside the 1 to 1000 range that the camera API
                        // accepts for a focus area.
                        areas.Add(new Android.Hardware.Camera.Area(areaRect1, 800));

                        parameters.FocusAreas = areas;

                        camera.SetParameters(parameters);
                        camera.AutoFocus(this);

                        customview.SetFocusNewResult(tapPointX, tapPointY);
                    }
                    else
                    {
                        camera.AutoFocus(this);
                    }
                }
                catch (Exception ex)
                {
                    FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                }
            }
        }
        /// <summary>
        /// Called by the camera when a focus run ends, whether or not it succeeded. If the mode is
        /// continuous-picture or auto, it switches back to the preferred mode, drops any focus
        /// areas left by a tap and restarts the preview. The camera parameter hides the field of
        /// the same name, so the callback acts on the camera that reported.
        /// </summary>
        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
            try
            {
                Android.Hardware.Camera.Parameters parameters = camera.GetParameters();

                if (parameters.FocusMode == "continuous-picture" || parameters.FocusMode == "auto")
                {
                    if (parameters.SupportedFocusModes.Count > 0)
                    {
                        if (parameters.SupportedFocusModes.Any(x => x == "continuous-picture"))
                            parameters.FocusMode = "continuous-picture";
                        else if (parameters.SupportedFocusModes.Count > 0)
                        {
                            if (parameters.SupportedFocusModes.Any(x => x == "auto"))
                                parameters.FocusMode = "auto";
                        }
                    }

                    if (parameters.FocusAreas != null)
                    {
                        if (parameters.FocusAreas.Count > 0)
                        {
                            parameters.FocusAreas = null;
                        }
                    }
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                var exMessage = ex.Message;
            }
        }
    }
}
