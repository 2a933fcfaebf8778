/*
 * Contract for uploading image bytes under an id and returning a string result.
 */
namespace Web.Framework.Common.Infrastructure.Services
{
    public interface IFileUploadService
    {
        string Upload(byte[] image, string id);
    }
}
