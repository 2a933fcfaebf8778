/*
 * Saves image bytes as App_Data/Images/<id> under the application's physical root, creating the
 * Images folder on first use, and returns the full file path; File.WriteAllBytes overwrites any
 * existing file with that id.
 */
using System.IO;
using System.Web;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class FileUploadService : IFileUploadService
    {
        public string Upload(byte[] image, string id)
        {
            string dir = HttpContext.Current.Server.MapPath("~/App_Data");
            string myDir = Path.Combine(dir, "Images");
            if (!Directory.Exists(myDir))
            {
                Directory.CreateDirectory(myDir);
            }

            string path = Path.Combine(myDir, id);

            File.WriteAllBytes(path, image);

            return path;
        }
    }
}
