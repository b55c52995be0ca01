namespace TheInventoryManager.Helpers
{
    using TheInventoryManager.DependencyServices;

    /// <summary>
    /// Custom camera implementation.
    /// </summary>
    public class CustomCameraImplementation : ICustomCamera
    {
        /// <summary>
        /// Gets the custom camera view.
        /// </summary>
        /// <value>The custom camera view.</value>
        public ICustomCameraView CustomCameraView
        {
            get
            {
                // This reads the shared static on every call, so it reflects the view set most
                // recently. It stays null until platform code assigns one.
                return CustomCameraInstance.CustomCameraView;
            }
        }
    }

    /// <summary>
    /// Internal Camera implementation.
    /// </summary>
    static class CustomCameraInstance 
    {
        /// <summary>
        /// Gets or sets the custom camera view.
        /// </summary>
        /// <value>The custom camera view.</value>
        internal static ICustomCameraView CustomCameraView { get; set; }
    }
}
