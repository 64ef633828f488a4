/*
 * Streams image files from the site's images folder to the browser and falls back to default
 * images when a file is missing. ImageResult maps a path relative to ~/Images/, loads the file and
 * sets the content type from the image's detected format. It then writes the encoded image into
 * the response. The controller's actions only decide which avatar path to send. That is either the
 * current user's, named by nickname, or an employee's, looked up by id through BMPersonal and
 * named by login. The mini variants prefer a _thumb file before the full image, and the last
 * fallback is profiles/default.jpg.
 */
using System;
using System.Drawing;
using System.Web.Mvc;
using Nyx.Models;
using Nyx.DataLibrary;
using System.IO;
using System.Drawing.Imaging;

namespace Nyx.Controllers
{
    /// <summary>
    /// Action result that writes one image file straight into the response body instead of
    /// rendering a view.
    /// </summary>
    public class ImageResult : ActionResult
    {
        /// <summary>
        /// Ruta del archivo
        /// </summary>
        public string File { get; set; }

        public ImageResult(string path) : base()
        {
            File = path;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            // A null, empty or blank path fails before any file access.
            if (String.IsNullOrWhiteSpace(File)) throw new ArgumentNullException("Image");

            string path = context.HttpContext.Server.MapPath("~/Images/");
            // File is appended to the mapped folder as given, so it can include a subfolder, as in
            // profiles/user1.jpg.
            string filePath = path + File;
            // When the requested file is absent, default.jpg in the images root is sent. That is a
            // different file from the profiles/default.jpg the controller falls back to.
            if (!System.IO.File.Exists(filePath))
                filePath = path + "default.jpg";

            Image img = Image.FromFile(filePath);
            // RawFormat is the format the file was decoded from, so the image is re-encoded in
            // that same format below.
            ImageFormat format = img.RawFormat;
            // Clearing drops any buffered output so that only the image bytes follow.
            context.HttpContext.Response.Clear();

            // A format not listed here leaves ContentType at whatever value the response already
            // had.
            if (format.Equals(ImageFormat.Bmp))
                context.HttpContext.Response.ContentType = "image/bmp";
            else if (format.Equals(ImageFormat.Gif))
                context.HttpContext.Response.ContentType = "image/gif";
            else if (format.Equals(ImageFormat.Icon))
                context.HttpContext.Response.ContentType = "image/vnd.microsoft.icon";
            else if (format.Equals(ImageFormat.Jpeg))
                context.HttpContext.Response.ContentType = "image/jpeg";
            else if (format.Equals(ImageFormat.Png))
                context.HttpContext.Response.ContentType = "image/png";
            else if (format.Equals(ImageFormat.Tiff))
                context.HttpContext.Response.ContentType = "image/tiff";
            else if (format.Equals(ImageFormat.Wmf))
                context.HttpContext.Response.ContentType = "image/wmf";

            img.Save(context.HttpContext.Response.OutputStream, format);
            // Releases the image's handle and the lock on its file.
            img.Dispose();
        }
    }

    [Zeion.Security.ZeionAuthorize]
    public class ImagesController : Controller
    {
        /// <summary>
        /// Path relative to the images folder, used when no employee is found or no profile image
        /// exists.
        /// </summary>
        const string DEFAULT_AVATAR = "profiles/default.jpg";

        public ActionResult Avatar()
        {
            // Avatar files are named after the nickname; for example, nickname user1 gives
            // profiles/user1.jpg.
            string relativePath = string.Format("profiles/{0}.jpg",
                UserProfile.Current.NickName);

            // Checking here makes a missing avatar fall back to profiles/default.jpg instead of to
            // ImageResult's root default.jpg.
            if (System.IO.File.Exists(HttpContext.Server.MapPath("~/images/") + relativePath))
                return new ImageResult(relativePath);
            else
                return new ImageResult(DEFAULT_AVATAR);
        }

        public ActionResult Account(uint id)
        {
            string relativePath = DEFAULT_AVATAR;

            // An unknown id leaves relativePath at the default, so the existence check below then
            // tests the default file itself.
            Entities.Empleado empleado = BMPersonal.ObtenerEmpleado(id);
            if (empleado != null)
                relativePath = string.Format("profiles/{0}.jpg", empleado.Login);

            if (System.IO.File.Exists(HttpContext.Server.MapPath("~/images/") + relativePath))
                return new ImageResult(relativePath);
            else
                return new ImageResult(DEFAULT_AVATAR);
        }

        public ActionResult Mini()
        {
            string relativePath = string.Format("profiles/{0}.jpg",
                UserProfile.Current.NickName);
            // The thumbnail name adds _thumb before the extension; for example, user1 gives
            // profiles/user1_thumb.jpg.
            string thumbRelativePath = string.Format("profiles/{0}_thumb.jpg",
                UserProfile.Current.NickName);

            string path = HttpContext.Server.MapPath("~/images/");
            // Order of preference: thumbnail, then full-size image, then the shared default.
            if (System.IO.File.Exists(path + thumbRelativePath))
                return new ImageResult(thumbRelativePath);
            else if (System.IO.File.Exists(path + relativePath))
                return new ImageResult(relativePath);
            else
                return new ImageResult(DEFAULT_AVATAR);
        }

        public ActionResult AccountMini(uint id)
        {
            string relativePath = DEFAULT_AVATAR;
            // Both paths start at the default, so an unknown employee falls through to the default
            // image whichever branch matches.
            string thumbRelativePath = DEFAULT_AVATAR;

            string path = HttpContext.Server.MapPath("~/images/");

            Entities.Empleado empleado = BMPersonal.ObtenerEmpleado(id);
            if (empleado != null)
            {
                relativePath = string.Format("profiles/{0}.jpg",
                    empleado.Login);
                thumbRelativePath = string.Format("profiles/{0}_thumb.jpg",
                    empleado.Login);
            }

            // Same preference order as Mini: thumbnail, full-size image, default.
            if (System.IO.File.Exists(path + thumbRelativePath))
                return new ImageResult(thumbRelativePath);
            else if (System.IO.File.Exists(path + relativePath))
                return new ImageResult(relativePath);
            else
                return new ImageResult(DEFAULT_AVATAR);
        }
    }
}
