namespace TheInventoryManager.Helpers
{
    using System;
    using TheInventoryManager.DependencyServices;

    /// <summary>
    /// Cross custom camera.
    /// </summary>
    public class CrossCustomCamera
    {
        /// <summary>
        /// PublicationOnly lets several threads run the factory at once, and the first value
        /// published wins. If the factory throws, the exception is not cached, so the next read of
        /// Current tries again.
        /// </summary>
        static Lazy<ICustomCamera> Implementation = new Lazy<ICustomCamera>(() => CreateCustomCamera(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public static ICustomCamera Current
        {
            get
            {
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }

                return ret;
            }
        }

        /// <summary>
        /// Creates the custom camera.
        /// </summary>
        /// <returns>The custom camera.</returns>
        static ICustomCamera CreateCustomCamera()
        {
            // The wrapper can be created before platform code has set the camera view. The view is
            // read through CustomCameraInstance on each access, not captured here.
            return new CustomCameraImplementation();
        }

        /// <summary>
        /// Nots the implemented in reference assembly.
        /// </summary>
        /// <returns>The implemented in reference assembly.</returns>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
