/*
 * Contract for a service that maps image bytes to new image bytes.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IRotedImage
    {
        byte[] RotedImage(byte[] image);
    }
}
