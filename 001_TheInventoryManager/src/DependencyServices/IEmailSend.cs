/*
 * Contract for a service that sends mail given image bytes.
 */
namespace TheInventoryManager.DependencyServices
{
    public interface IEmailSend
    {
        void SendMail(byte[] image);
    }
}
