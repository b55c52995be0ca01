namespace TheInventoryManager.DependencyServices
{
    /// <summary>
    /// Lets shared pages force, release or sensor-drive the screen orientation through the platform
    /// implementation.
    /// </summary>
    public interface IOrientationService
    {
        /// <summary>
        /// Set Orientation to Landscape
        /// </summary>
        void Landscape();


        /// <summary>
        /// Set Orientation To Portrait
        /// </summary>
        void Portrait();

        /// <summary>
        /// Set orientation Unspecified
        /// </summary>
        void Unspecified();

        /// <summary>
        /// Set orientation to sensor orientation
        /// </summary>
        void SensorOriented();
    }
}
