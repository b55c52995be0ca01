namespace TheInventoryManager.DependencyServices
{
    /// <summary>
    /// Implemented per platform, so the app can close itself when Back is pressed.
    /// </summary>
    public interface ICloseAppOnBackButton
    {
        /// <summary>
        /// Close App on Back Buton Pressed
        /// </summary>
        void CloseApp();

    }
}
