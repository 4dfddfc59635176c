// Stand-in for Team Foundation Server's version control item download, which can't be had here:
// serves GET {prefix}_apis/tfvc/items?path=$/A/B/C.ps1 from <folder>/A/B/C.ps1, 404 when absent.
// Usage: TfsStub.exe <folder> [prefix]
using System.IO;
using System.Net;

namespace TfsStub
{
    class Program
    {
        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://localhost:8080/tfs/DefaultCollection/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                var file = Path.Combine(args[0], (context.Request.QueryString["path"] ?? "").TrimStart('$', '/'));
                if (context.Request.Url.AbsolutePath.EndsWith("/_apis/tfvc/items") && File.Exists(file))
                {
                    var content = File.ReadAllBytes(file);
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
