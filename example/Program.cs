using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using FacebookDataSource;
using Melralor.Public.ContainerDomain;
using Melralor.Public.DataSource;
using Melralor.Public.FileDomain;
using PicasaDataSourceLib;

namespace Example
{
    /// <summary>
    /// Does what the browser does with the two data sources: the root, its sub-containers, the first
    /// album's photos, the first photo and its thumbnail, and one photo pasted into that album. The
    /// stand-in server must run, and BACKEND_STANDIN_URL point at it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The data sources show their sign-in dialogs through the application's dispatcher, so
            // the work runs on a worker thread while the application runs.
            Application application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            application.Startup += (sender, e) => new Thread(() =>
            {
                try
                {
                    Browse("Facebook", new FacebookDS());
                    Browse("Picasa", new PicasaDataSourceLib.PicasaDataSource { PicasaAccessMode = PicasaAccessMode.USER_NAME, AlbumOwnerUserId = "alice", Credential_UserID = "alice" });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                finally
                {
                    application.Dispatcher.Invoke(new Action(application.Shutdown));
                }
            }).Start();
            application.Run();
        }

        private static void Browse(string name, DataSourceBase dataSource)
        {
            Console.WriteLine("== " + name + ": " + dataSource.HumanReadableName);
            Container root = dataSource.GetRootContainerShallow();
            Console.WriteLine("root: " + root.DisplayName + " (" + root.AbsoluteLocation + ")");

            IList<Container> subContainers = dataSource.GetSubContainers(root, false);
            foreach (Container container in subContainers)
                Console.WriteLine("  sub-container: " + container.DisplayName);

            // The first container that holds photos is the first album.
            Container album = null;
            IList<Image> photos = null;
            foreach (Container container in subContainers)
            {
                photos = dataSource.GetContainerFiles(container).Where(image => !image.IsContainerSymbol).ToList();
                if (photos.Count > 0)
                {
                    album = container;
                    break;
                }
            }
            if (album == null)
            {
                Console.WriteLine("no album with photos");
                return;
            }

            Console.WriteLine("album " + album.DisplayName + ": " + String.Join(", ", photos.Select(image => image.FileName)));
            Image photo = photos[0];
            Stream full = dataSource.GetImageBinaryStream(photo, null);
            Stream thumbnail = dataSource.GetThumbnailBinaryStream(photo);
            Console.WriteLine("downloaded " + photo.FileName + ": " + full.Length + " bytes, thumbnail " + thumbnail.Length + " bytes");

            byte[] binary = new byte[full.Length];
            full.Position = 0;
            full.Read(binary, 0, binary.Length);
            Image pasted, overwritten;
            string message;
            Guid? messageGuid;
            DSWriteResultEnum result = dataSource.PasteFile(album, binary, binary.Length, "pasted-" + photo.FileName, false, true,
                photo, false, dataSource, out pasted, out overwritten, out message, out messageGuid);
            Console.WriteLine("paste: " + result + (pasted == null ? String.Empty : " as " + pasted.FileName) + (message == null ? String.Empty : " (" + message + ")"));
        }
    }
}
