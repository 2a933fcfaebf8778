using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Microsoft.Owin.Host.SystemWeb;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Tests
{
    /// <summary>
    /// Plays the web host: the application as GlobalConfig builds it at start, one request at a
    /// time on an App_Data of its own, and the OWIN module run for each request.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// A web root holding the shipped App_Data files.
        /// </summary>
        public static readonly string AppRoot = Path.Combine(Path.GetTempPath(), "web-framework-tests", Guid.NewGuid().ToString("N"));
        public static readonly GlobalConfig Application = Start();
        private static readonly Lazy<string> Migrated = new Lazy<string>(() =>
        {
            var database = NewDatabase();
            Request("/Migration/Migration", "POST");
            Resolve<IMigrationManager>().Run();
            return database;
        });

        private static GlobalConfig Start()
        {
            Directory.CreateDirectory(Path.Combine(AppRoot, "App_Data"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "fontawesome.json"), Path.Combine(AppRoot, "App_Data", "fontawesome.json"));
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            NewDatabase();
            // Mono's System.Web swaps in a web configuration system that finds no Web.config outside a
            // hosted application; the tests keep reading the same settings from App.config.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var appConfig = configSystem.GetValue(null);
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            configSystem.SetValue(null, appConfig);
            // ASP.NET builds the application inside the first request, and runs Application_Start once.
            Request("/");
            var application = new GlobalConfig();
            typeof(GlobalConfig).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, null);
            return application;
        }

        /// <summary>
        /// Points the ModelDb connection at a new, empty database file.
        /// </summary>
        public static string NewDatabase()
        {
            var directory = Path.Combine(AppRoot, "Databases", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            AppDomain.CurrentDomain.SetData("DataDirectory", directory);
            return directory;
        }

        /// <summary>
        /// Switches to the shared database that the migrations and the seed have been run on.
        /// </summary>
        public static void UseMigratedDatabase()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Migrated.Value);
        }

        /// <summary>
        /// Starts a request: HttpContext.Current, the OWIN pipeline, then its route. A browser's
        /// cookies or an API client's token may come with it.
        /// </summary>
        public static HttpContext Request(string path, string method = "GET", string form = null, string cookie = null, string bearer = null)
        {
            var context = new HttpContext(_worker = new WorkerRequest(path, method, form, cookie, bearer == null ? null : "Bearer " + bearer));
            HttpContext.Current = context;
            // The host's order: the OWIN module after authentication, then routing.
            if (OwinHttpModule.Run(context))
                context.Response.Flush();
            else
                new UrlRoutingModule().PostResolveRequestCache(new HttpContextWrapper(context));
            return context;
        }

        private static WorkerRequest _worker;

        /// <summary>
        /// What the last request sent back once flushed.
        /// </summary>
        public static string ResponseBody => _worker.Body.ToString();

        public static T Resolve<T>() => DependencyResolver.Current.GetService<T>();

        /// <summary>
        /// Rows of a query on the current database, columns joined by '|'.
        /// </summary>
        public static List<string> Query(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection(ConfigurationManager.ConnectionStrings["ModelDb"].ConnectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                var rows = new List<string>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                return rows;
            }
        }

        private class WorkerRequest : HttpWorkerRequest
        {
            private readonly string _path, _query, _method, _cookie, _authorization;
            private readonly byte[] _body;

            public WorkerRequest(string url, string method, string form, string cookie, string authorization)
            {
                _cookie = cookie;
                _authorization = authorization;
                var parts = url.Split(new[] { '?' }, 2);
                _path = parts[0];
                _query = parts.Length > 1 ? parts[1] : "";
                _method = method;
                _body = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public StringBuilder Body { get; } = new StringBuilder();
            public override string GetUriPath() => _path;
            public override string GetQueryString() => _query;
            public override string GetRawUrl() => _query == "" ? _path : _path + "?" + _query;
            public override string GetHttpVerbName() => _method;
            public override string GetHttpVersion() => "HTTP/1.0";
            public override string GetRemoteAddress() => "127.0.0.1";
            public override int GetRemotePort() => 50000;
            public override string GetLocalAddress() => "127.0.0.1";
            public override int GetLocalPort() => 80;
            public override string GetServerName() => "localhost";
            public override string GetFilePath() => _path;
            public override string GetAppPath() => "/";
            public override string GetAppPathTranslated() => AppRoot;
            public override string MapPath(string virtualPath) => Path.Combine(AppRoot, virtualPath.TrimStart('~', '/'));
            public override byte[] GetPreloadedEntityBody() => _body;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override int GetTotalEntityBodyLength() => _body?.Length ?? 0;

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie)
                    return _cookie;
                if (index == HeaderAuthorization)
                    return _authorization;
                if (_body == null)
                    return null;
                return index == HeaderContentType ? "application/x-www-form-urlencoded"
                    : index == HeaderContentLength ? _body.Length.ToString() : null;
            }

            public override void SendStatus(int statusCode, string statusDescription) { }
            public override void SendKnownResponseHeader(int index, string value) { }
            public override void SendUnknownResponseHeader(string name, string value) { }
            public override void SendResponseFromMemory(byte[] data, int length) => Body.Append(Encoding.UTF8.GetString(data, 0, length));
            public override void SendResponseFromFile(string filename, long offset, long length) { }
            public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
            public override void FlushResponse(bool finalFlush) { }
            public override void EndOfRequest() { }
        }
    }
}
