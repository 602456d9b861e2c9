// Stand-in for the Android platform (Java.IO, Java.Net): files over System.IO; URL connections over HttpClient.
using System;
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) { path = pathname; }
        public File(string parent, string child) { path = System.IO.Path.Combine(parent ?? "", child); }
        public File(File parent, string child) : this(parent?.path, child) { }
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Path => path;
        public string Name => System.IO.Path.GetFileName(path);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        bool IsDirectory => Directory.Exists(path);
        bool IsFile => System.IO.File.Exists(path);
        public bool Exists() => IsFile || IsDirectory;
        public long Length() => IsFile ? new FileInfo(path).Length : 0;
        public bool CreateNewFile() { if (Exists()) return false; Directory.CreateDirectory(Parent); System.IO.File.WriteAllBytes(path, new byte[0]); return true; }
        /// <summary>
        /// A folder that still holds entries makes Directory.Delete throw here, where Java's delete
        /// returns false.
        /// </summary>
        public bool Delete() { if (IsFile) System.IO.File.Delete(path); else if (IsDirectory) Directory.Delete(path); else return false; return true; }
        /// <summary>
        /// Does nothing here, whereas Java deletes the file when the virtual machine exits.
        /// </summary>
        public void DeleteOnExit() { }
        public static File CreateTempFile(string prefix, string suffix) => CreateTempFile(prefix, suffix, null);
        /// <summary>
        /// There is no prefix check here, while Java throws IllegalArgumentException for a prefix
        /// shorter than three characters.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var dir = directory?.AbsolutePath ?? StandIn.Platform.Dir("cache");
            Directory.CreateDirectory(dir);
            var f = new File(System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + (suffix ?? ".tmp")));
            f.CreateNewFile();
            return f;
        }
        public override string ToString() => path;
    }

    public class IOException : Java.Lang.Exception { public IOException() { } public IOException(string message) : base(message) { } }
    public class FileNotFoundException : IOException { public FileNotFoundException(string message) : base(message) { } }

    public class OutputStream : Java.Lang.Object
    {
        internal Stream stream;
        public virtual void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public virtual void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public virtual void Flush() => stream.Flush();
        public virtual void Close() => stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) : this(file.AbsolutePath, false) { }
        public FileOutputStream(string name) : this(name, false) { }
        /// <summary>
        /// Missing parent folders are created here, whereas Java throws FileNotFoundException.
        /// </summary>
        public FileOutputStream(string name, bool append) { Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(name))); stream = new FileStream(name, append ? FileMode.Append : FileMode.Create); }
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly string spec;
        public URL(string spec) { this.spec = spec; }
        public URLConnection OpenConnection() => new HttpURLConnection(spec);
        public override string ToString() => spec;
    }

    public abstract class URLConnection : Java.Lang.Object
    {
        protected readonly string url;
        protected URLConnection(string url) { this.url = url; }
        public virtual string ContentType { get; protected set; }
        public abstract void Connect();
    }

    /// <summary>Connect asks the server for the headers only; the content type falls back to the URL's extension.</summary>
    public class HttpURLConnection : URLConnection
    {
        public HttpURLConnection(string url) : base(url) { }
        public string RequestMethod { get; set; } = "GET";
        public int ResponseCode { get; private set; }
        public override void Connect()
        {
            try
            {
                using var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var req = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(RequestMethod ?? "GET"), url);
                using var resp = client.Send(req, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                ResponseCode = (int)resp.StatusCode;
                ContentType = resp.Content.Headers.ContentType?.ToString();
            }
            catch (Exception) { }
            ContentType ??= Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(url));
        }
    }
}
