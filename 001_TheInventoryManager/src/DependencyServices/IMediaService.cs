/*
 * Contract for media actions: opening the gallery, optionally with two ids, or the camera; picking
 * images as ImageDetails; and writing image bytes to a file location. StoreImageFile also reports
 * success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TheInventoryManager.Utility;

namespace TheInventoryManager.DependencyServices
{
    public interface IMediaService
    {
        Task OpenGallery(int? inspItemId = null, int? inventoryId=null);
        Task OpenCamera();

        Task<List<ImageDetails>> OpenGalleryWindow();

        Task SaveImageFile(string filename, string location, byte[] imgByte);

        Task<bool> StoreImageFile(string filename, string location, byte[] imgByte);

    }
}
