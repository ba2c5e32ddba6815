// Stand-in for Xamarin.Essentials, whose served package only throws off a device. Only the
// members PelbeTia names: Launcher.OpenAsync (file or uri), OpenFileRequest, ReadOnlyFile, and
// the Permissions class that "using static Xamarin.Essentials.Permissions;" needs. Opening is
// shown on the text screen as one line "[open] PATH" (or "[open] URI") on Console.Out.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>Prints "[open] URI" and completes.</summary>
        public static Task OpenAsync(string uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.Out.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }

        /// <summary>Prints "[open] PATH" of the request's file and completes.</summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentNullException(nameof(request));
            Console.Out.WriteLine("[open] " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }
    }

    /// <summary>Named by a using-static directive only; no member is called.</summary>
    public static class Permissions
    {
    }
}
