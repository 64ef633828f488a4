// Stand-in for the Telnotra/Zeion report pipeline: tasks on the thread pool, their files under the
// Nyx.Descargas folder, the base controller that serves both, the report catalogue.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Threading;
using System.Web.Http;
using Telnotra.Configuration;
using Telnotra.Helpers;
using Telnotra.Reports;
using Telnotra.Security;

namespace Telnotra.Reports
{
    public delegate void TaskHandler(TaskDetail task, out string fileID);

    public class TaskDetail
    {
        public string Id { get; set; }
        /// <summary>Queued, Running, Done or Failed.</summary>
        public string State { get; set; } = "Queued";
        public string FileID { get; set; }
        public string Error { get; set; }
        [IgnoreDataMember] public object Data { get; set; }
        [IgnoreDataMember] public TelnotraPrincipal Principal { get; set; }
    }

    public static class BackgroundTask
    {
        static readonly ConcurrentDictionary<string, TaskDetail> Tareas = new ConcurrentDictionary<string, TaskDetail>();

        /// <summary>Queues handler for the current user; returns the task's id at once.</summary>
        public static string Prepare(object data, TaskHandler handler)
        {
            var task = new TaskDetail
            {
                Id = Guid.NewGuid().ToString("N"), Data = data,
                Principal = new TelnotraPrincipal { Passport = TelnotraMembershipManager.GetCurrentPassport() }
            };
            Tareas[task.Id] = task;
            // The request's context does not flow: the task runs as task.Principal.
            ThreadPool.UnsafeQueueUserWorkItem(_ => Run(task, handler), null);
            return task.Id;
        }

        static void Run(TaskDetail task, TaskHandler handler)
        {
            task.State = "Running";
            TelnotraMembershipManager.TaskPassport = task.Principal.Passport;
            try
            {
                string fileID;
                handler(task, out fileID);
                task.FileID = fileID;
                task.State = "Done";
            }
            catch (Exception ex)
            {
                task.Error = ex.Message;
                task.State = "Failed";
                Telnotra.Log.LogManager.Log(ex);
            }
            TelnotraMembershipManager.TaskPassport = null;
        }

        public static TaskDetail GetTask(string id)
        {
            TaskDetail task;
            return id != null && Tareas.TryGetValue(id, out task) ? task : null;
        }
    }
}

namespace Zeion.Helpers
{
    public class FileDetail
    {
        public string HASH { get; set; }
        public string FileID { get { return HASH; } }
        public string Filepath { get; set; }
    }
}

namespace Telnotra.Helpers
{
    public class FileDetail : Zeion.Helpers.FileDetail { }

    public enum FileType { PDF, EXCEL, CSV }

    public static class DownloadManager
    {
        static readonly string[] Extensiones = { ".pdf", ".xlsx", ".csv" };
        static readonly string[] Mimes = { "application/pdf", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "text/csv" };

        static string Carpeta { get { return ConfigHelper.GetFolder("Nyx.Descargas", "App_Data/Descargas"); } }

        /// <summary>A new id and the path to write: fileName, or the id with the type's extension.</summary>
        public static FileDetail CreateFile(FileType type = FileType.PDF, string fileName = null)
        {
            var hash = Guid.NewGuid().ToString("N");
            var dir = Directory.CreateDirectory(Path.Combine(Carpeta, hash)).FullName;
            return new FileDetail { HASH = hash, Filepath = Path.Combine(dir, Path.GetFileName(fileName ?? hash + Extensiones[(int)type])) };
        }

        public static FileDetail GetFile(string id)
        {
            Guid g;
            var dir = Guid.TryParseExact(id, "N", out g) ? Path.Combine(Carpeta, id) : null;
            var path = dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault() : null;
            return path == null ? null : new FileDetail { HASH = id, Filepath = path };
        }

        public static string GetMimeType(string path)
        {
            var i = Array.IndexOf(Extensiones, Path.GetExtension(path).ToLowerInvariant());
            return i < 0 ? "application/octet-stream" : Mimes[i];
        }
    }
}

namespace Telnotra.Controllers.API
{
    public abstract class BaseReportsController : ApiController
    {
        /// <summary>The price types (Precio ids) the reports read prices by; Nyx.Entities.Precios is the list of price types.</summary>
        public enum Precios { PrecioBase = 1, PrecioOferta = 2 }

        /// <summary>State, FileID when done, Error when failed; null for an unknown id.</summary>
        [HttpGet, ActionName("Estado")]
        public TaskDetail Estado(string id)
        {
            return BackgroundTask.GetTask(id);
        }

        [HttpGet, ActionName("Descargar")]
        public HttpResponseMessage Descargar(string id)
        {
            var f = DownloadManager.GetFile(id);
            if (f == null) return new HttpResponseMessage(HttpStatusCode.NotFound);
            var r = new HttpResponseMessage { Content = new StreamContent(File.OpenRead(f.Filepath)) };
            r.Content.Headers.ContentType = new MediaTypeHeaderValue(DownloadManager.GetMimeType(f.Filepath));
            r.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = Path.GetFileName(f.Filepath) };
            return r;
        }
    }
}

namespace Zeion.Reports
{
    /// <summary>Queued with GET api/{Url}, {0} being the value asked.</summary>
    public class Reporte
    {
        public string Id { get; set; }
        public string Url { get; set; }
    }

    public static class ReportManager
    {
        const string Catalogo = "PolizaSeguro?idPoliza={0} ContratoCredito?idVenta={0} ContratoApartado?idVenta={0} FinalizacionApartado?idVenta={0} "
            + "Contrarecibo?id={0} ArchivoLogra?id={0} ArchivoLograParcialidades?id={0} EntradasAlmacen?ids={0}&aplicados=false "
            + "CRContrarecibo?id={0} CRRecepcion?id={0} CRArchivo?id={0}";

        public static Reporte ObtenerReporte(string id)
        {
            var r = Catalogo.Split(' ').FirstOrDefault(x => x.StartsWith(id + "?", StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new Reporte { Id = r.Split('?')[0], Url = "Reportes/Generar" + r };
        }
    }
}
