// Stand-in server (not the real services). On 127.0.0.1 it answers what FacebookDS asks of the
// Graph API (under /graph/), what PicasaDataSource asks of the Picasa Web Albums API (under
// /data/), and serves the photos' bytes (under /fb/img/ and /picasa/img/). Every answer is
// computed from the Store, and every write changes it. Credentials and tokens are not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StandInServer
{
    public sealed class Server : IDisposable
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        static readonly XNamespace GPhoto = "http://schemas.google.com/photos/2007";
        static readonly XNamespace Exif = "http://schemas.google.com/photos/exif/2007";
        static readonly XNamespace GeoRss = "http://www.georss.org/georss";
        static readonly XNamespace Gml = "http://www.opengis.net/gml";

        /// <summary>
        /// The real service's host for album and photo pages; they are never fetched.
        /// </summary>
        const string PicasaWeb = "http://picasaweb.google.com/";

        private readonly WebApplication app;

        public Store Store { get; private set; }

        /// <summary>
        /// Such as http://127.0.0.1:5080/, the value for BACKEND_STANDIN_URL.
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// "METHOD /path" of every request, in order.
        /// </summary>
        public List<string> RequestLog { get; private set; }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (Server server = Start(port))
            {
                Console.WriteLine("Stand-in server listening on " + server.BaseUrl);
                server.app.WaitForShutdown();
            }
        }

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public static Server Start(int port)
        {
            return new Server(port);
        }

        private Server(int port)
        {
            Store = Store.Seeded(Path.Combine(AppContext.BaseDirectory, "Seed"));
            RequestLog = new List<string>();
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.Run(Handle);
            app.StartAsync().Wait();
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseUrl = address.TrimEnd('/') + "/";
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
        }

        private async Task Handle(HttpContext context)
        {
            string path = context.Request.Path.Value.Trim('/');
            lock (RequestLog)
            {
                RequestLog.Add(context.Request.Method + " /" + path);
            }

            string[] segments = path.Split('/');
            try
            {
                if (segments[0] == "graph")
                    await Graph(context, segments.Skip(1).ToArray());
                else if (segments[0] == "data")
                    await Picasa(context, segments);
                else if (segments.Length >= 3 && segments[0] == "fb" && segments[1] == "img")
                    await FbImage(context, segments[2]);
                else if (segments.Length >= 4 && segments[0] == "picasa" && segments[1] == "img")
                    await PicasaImage(context, segments[2]);
                else
                    context.Response.StatusCode = 404;
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException ends as a bare 404 with an empty body. The Graph API
                // instead answers an error with a JSON object under "error".
                context.Response.StatusCode = 404;
            }
        }

        #region Graph API

        private async Task Graph(HttpContext context, string[] s)
        {
            JsonNode answer;
            if (context.Request.Method == "POST")
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                lock (Store.Sync)
                {
                    answer = GraphPost(s, form);
                }
            }
            else
            {
                lock (Store.Sync)
                {
                    answer = GraphGet(s);
                }
            }

            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(answer.ToJsonString());
        }

        private string FbUserId(string idOrMe)
        {
            // "me" always resolves to Store.FbSignedInUserId, whatever token the request carries.
            // The Graph API resolves "me" to the user the access token belongs to.
            string id = idOrMe == "me" ? Store.FbSignedInUserId : idOrMe;
            if (!Store.FbUsers.ContainsKey(id))
                throw new KeyNotFoundException(id);
            return id;
        }

        private JsonNode GraphGet(string[] s)
        {
            if (s.Length == 1)
            {
                if (s[0] == "me" || Store.FbUsers.ContainsKey(s[0]))
                    return FbUserJson(Store.FbUsers[FbUserId(s[0])]);
                FbAlbum album = Store.FbAlbums.FirstOrDefault(a => a.Id == s[0]);
                if (album != null)
                    return FbAlbumJson(album);
                return FbPhotoJson(Store.FbPhotos.First(p => p.Id == s[0]));
            }

            if (s.Length == 2 && s[1] == "albums")
            {
                string userId = FbUserId(s[0]);
                return Data(Store.FbAlbums.Where(a => a.OwnerId == userId).Select(FbAlbumJson));
            }

            if (s.Length == 2 && s[1] == "friends")
            {
                return Data(Store.FbUsers[FbUserId(s[0])].FriendIds.Select(id => (JsonNode)new JsonObject { ["id"] = id, ["name"] = Store.FbUsers[id].Name }));
            }

            if (s.Length == 2 && s[1] == "photos")
            {
                if (!Store.FbAlbums.Any(a => a.Id == s[0]))
                    throw new KeyNotFoundException(s[0]);
                return Data(Store.FbPhotos.Where(p => p.AlbumId == s[0]).Select(FbPhotoJson));
            }

            throw new KeyNotFoundException(String.Join("/", s));
        }

        private JsonNode GraphPost(string[] s, IFormCollection form)
        {
            if (s.Length == 2 && s[1] == "albums")
            {
                FbAlbum album = new FbAlbum { Id = Store.NextId(), OwnerId = FbUserId(s[0]), Name = form["name"] };
                Store.FbAlbums.Add(album);
                return new JsonObject { ["id"] = album.Id };
            }

            if (s.Length == 2 && s[1] == "photos")
            {
                string albumId = s[0];
                if (s[0] == "me")
                    albumId = WallPhotosAlbum(FbUserId("me")).Id;
                else if (!Store.FbAlbums.Any(a => a.Id == albumId))
                    throw new KeyNotFoundException(albumId);

                IFormFile file = form.Files["image"];
                MemoryStream bytes = new MemoryStream();
                file.CopyTo(bytes);
                int width, height;
                ImageSize.Read(bytes.ToArray(), out width, out height);
                FbPhoto photo = new FbPhoto
                {
                    Id = Store.NextId(), AlbumId = albumId, Message = form["message"], Created = DateTime.UtcNow,
                    Extension = Path.GetExtension(file.FileName).ToLowerInvariant(), Bytes = bytes.ToArray(), Width = width, Height = height
                };
                Store.FbPhotos.Add(photo);
                return new JsonObject { ["id"] = photo.Id };
            }

            throw new KeyNotFoundException(String.Join("/", s));
        }

        /// <summary>
        /// Photos posted to the user rather than to an album land in the user's wall album.
        /// </summary>
        private FbAlbum WallPhotosAlbum(string userId)
        {
            FbAlbum album = Store.FbAlbums.FirstOrDefault(a => a.OwnerId == userId && a.Name == "Wall Photos");
            if (album == null)
            {
                album = new FbAlbum { Id = Store.NextId(), OwnerId = userId, Name = "Wall Photos" };
                Store.FbAlbums.Add(album);
            }
            return album;
        }

        private static JsonObject Data(IEnumerable<JsonNode> items)
        {
            return new JsonObject { ["data"] = new JsonArray(items.ToArray()) };
        }

        private JsonNode FbUserJson(FbUser user)
        {
            return new JsonObject { ["id"] = user.Id, ["name"] = user.Name, ["link"] = BaseUrl + "fb/profile/" + user.Id };
        }

        private JsonNode FbAlbumJson(FbAlbum album)
        {
            return new JsonObject
            {
                ["id"] = album.Id, ["name"] = album.Name, ["link"] = BaseUrl + "fb/album/" + album.Id,
                ["from"] = new JsonObject { ["id"] = album.OwnerId, ["name"] = Store.FbUsers[album.OwnerId].Name },
                ["count"] = Store.FbPhotos.Count(p => p.AlbumId == album.Id)
            };
        }

        /// <summary>
        /// "images" holds three sizes, largest first: the original, a half and a quarter of it.
        /// </summary>
        private JsonNode FbPhotoJson(FbPhoto photo)
        {
            JsonArray images = new JsonArray();
            string[] sizes = { "o", "l", "n" };
            for (int i = 0; i < sizes.Length; i++)
            {
                images.Add(new JsonObject
                {
                    ["source"] = BaseUrl + "fb/img/" + photo.Id + "_" + sizes[i] + photo.Extension,
                    ["width"] = Math.Max(1, photo.Width >> i), ["height"] = Math.Max(1, photo.Height >> i)
                });
            }

            return new JsonObject
            {
                ["id"] = photo.Id, ["name"] = photo.Message, ["source"] = images[0]["source"].GetValue<string>(),
                ["link"] = BaseUrl + "fb/photo/" + photo.Id, ["created_time"] = photo.Created.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "+0000",
                ["width"] = photo.Width, ["height"] = photo.Height, ["images"] = images
            };
        }

        private async Task FbImage(HttpContext context, string fileName)
        {
            string id = fileName.Split('_', '.')[0];
            FbPhoto photo;
            lock (Store.Sync)
            {
                photo = Store.FbPhotos.First(p => p.Id == id);
            }
            await WriteImage(context, photo.Bytes, photo.Extension);
        }

        #endregion

        #region Picasa Web Albums API

        private async Task Picasa(HttpContext context, string[] s)
        {
            HttpRequest request = context.Request;
            Dictionary<string, string> ids = new Dictionary<string, string>();
            for (int i = 3; i + 1 < s.Length; i += 2)
                ids[s[i]] = s[i + 1];
            XElement answer;

            MemoryStream body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            Func<XElement> entry = () => XElement.Parse(System.Text.Encoding.UTF8.GetString(body.ToArray()));
            lock (Store.Sync)
            {
                if (request.Method == "GET" && s.Length == 4 && s[3] == "all")
                    answer = Feed(Search(request.Query).Select(p => PhotoEntry(p, request.Query["imgmax"])));
                else if (request.Method == "GET" && ids.ContainsKey("albumid"))
                    answer = Feed(Store.PwaPhotos.Where(p => p.AlbumId == Store.PwaAlbum(ids["user"], ids["albumid"]).Id).Select(p => PhotoEntry(p, request.Query["imgmax"])));
                else if (request.Method == "GET" && ids.ContainsKey("user"))
                    answer = Feed(Store.PwaAlbums.Where(a => a.User == ids["user"]).Select(AlbumEntry));
                else if (request.Method == "POST" && ids.ContainsKey("albumid"))
                    answer = PhotoEntry(UploadPhoto(ids, request.Headers["Slug"], body.ToArray()), null);
                else if (request.Method == "POST" && ids.ContainsKey("user"))
                    answer = AlbumEntry(CreateAlbum(ids["user"], entry()));
                else if (request.Method == "PUT" && ids.ContainsKey("photoid"))
                    answer = PhotoEntry(UpdatePhoto(ids["photoid"], entry()), null);
                else if (request.Method == "PUT" && ids.ContainsKey("albumid"))
                    answer = AlbumEntry(UpdateAlbum(ids["albumid"], entry()));
                else if (request.Method == "DELETE" && ids.ContainsKey("photoid"))
                    answer = Delete(Store.PwaPhotos.First(p => p.Id == ids["photoid"]));
                else if (request.Method == "DELETE" && ids.ContainsKey("albumid"))
                    answer = Delete(Store.PwaAlbums.First(a => a.Id == ids["albumid"]));
                else
                    throw new KeyNotFoundException(String.Join("/", s));
            }

            if (answer == null)
                return;
            context.Response.StatusCode = request.Method == "POST" ? 201 : 200;
            context.Response.ContentType = "application/atom+xml";
            await context.Response.WriteAsync(answer.ToString());
        }

        /// <summary>
        /// Community search over every photo: q in the title, summary or keywords, l in the place
        /// name, bbox (west,south,east,north) around the position; max-results cuts the list.
        /// </summary>
        private IEnumerable<PwaPhoto> Search(IQueryCollection query)
        {
            IEnumerable<PwaPhoto> found = Store.PwaPhotos;
            string q = query["q"], place = query["l"], bbox = query["bbox"], max = query["max-results"];
            if (!String.IsNullOrEmpty(q))
                found = found.Where(p => Contains(p.Title, q) || Contains(p.Summary, q) || Contains(p.Keywords, q));
            if (!String.IsNullOrEmpty(place))
                found = found.Where(p => Contains(p.Place, place));
            if (!String.IsNullOrEmpty(bbox))
            {
                double[] b = bbox.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                found = found.Where(p => p.Latitude >= b[1] && p.Latitude <= b[3] && p.Longitude >= b[0] && p.Longitude <= b[2]);
            }
            if (!String.IsNullOrEmpty(max))
                found = found.Take(int.Parse(max));
            return found.ToList();
        }

        private static bool Contains(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private PwaAlbum CreateAlbum(string user, XElement entry)
        {
            PwaAlbum album = new PwaAlbum
            {
                Id = Store.NextId(), User = user, Title = (string)entry.Element(Atom + "title"), Summary = (string)entry.Element(Atom + "summary"),
                Access = (string)entry.Element(GPhoto + "access") ?? "public", Updated = DateTime.UtcNow
            };
            Store.PwaAlbums.Add(album);
            return album;
        }

        private PwaPhoto UploadPhoto(Dictionary<string, string> ids, string slug, byte[] bytes)
        {
            PwaAlbum album = Store.PwaAlbum(ids["user"], ids["albumid"]);
            int width, height;
            ImageSize.Read(bytes, out width, out height);
            PwaPhoto photo = new PwaPhoto
            {
                Id = Store.NextId(), AlbumId = album.Id, Title = Uri.UnescapeDataString(slug ?? "upload"), Summary = String.Empty, Keywords = String.Empty,
                Author = Store.PwaUsers[album.User], Width = width, Height = height, Bytes = bytes, Updated = DateTime.UtcNow, Taken = DateTime.UtcNow
            };
            Store.PwaPhotos.Add(photo);
            return photo;
        }

        private PwaPhoto UpdatePhoto(string photoId, XElement entry)
        {
            PwaPhoto photo = Store.PwaPhotos.First(p => p.Id == photoId);
            photo.Title = (string)entry.Element(Atom + "title") ?? photo.Title;
            photo.Summary = (string)entry.Element(Atom + "summary") ?? photo.Summary;
            XElement group = entry.Element(Media + "group");
            if (group != null && group.Element(Media + "keywords") != null)
                photo.Keywords = (string)group.Element(Media + "keywords");
            if (entry.Element(GPhoto + "rotation") != null)
                photo.Rotation = (int)entry.Element(GPhoto + "rotation");
            XElement pos = entry.Descendants(Gml + "pos").FirstOrDefault();
            if (pos != null)
            {
                string[] latLon = pos.Value.Split(' ');
                photo.Latitude = double.Parse(latLon[0], CultureInfo.InvariantCulture);
                photo.Longitude = double.Parse(latLon[1], CultureInfo.InvariantCulture);
            }
            photo.Updated = Later(photo.Updated);
            return photo;
        }

        private PwaAlbum UpdateAlbum(string albumId, XElement entry)
        {
            PwaAlbum album = Store.PwaAlbums.First(a => a.Id == albumId);
            album.Title = (string)entry.Element(Atom + "title") ?? album.Title;
            album.Summary = (string)entry.Element(Atom + "summary") ?? album.Summary;
            album.Updated = Later(album.Updated);
            return album;
        }

        private XElement Delete(object item)
        {
            PwaAlbum album = item as PwaAlbum;
            if (album != null)
            {
                Store.PwaAlbums.Remove(album);
                Store.PwaPhotos.RemoveAll(p => p.AlbumId == album.Id);
            }
            else
            {
                Store.PwaPhotos.Remove((PwaPhoto)item);
            }
            return null;
        }

        /// <summary>
        /// Now, but always after the previous time, so every change gives a new timestamp.
        /// </summary>
        private static DateTime Later(DateTime previous)
        {
            DateTime now = DateTime.UtcNow;
            return now > previous.AddMilliseconds(1) ? now : previous.AddMilliseconds(1);
        }

        private static XElement Feed(IEnumerable<XElement> entries)
        {
            return new XElement(Atom + "feed",
                new XAttribute(XNamespace.Xmlns + "media", Media), new XAttribute(XNamespace.Xmlns + "gphoto", GPhoto),
                new XAttribute(XNamespace.Xmlns + "exif", Exif), new XAttribute(XNamespace.Xmlns + "georss", GeoRss),
                new XAttribute(XNamespace.Xmlns + "gml", Gml), entries);
        }

        private static IEnumerable<XElement> Links(string alternate, string self)
        {
            yield return new XElement(Atom + "link", new XAttribute("rel", "alternate"), new XAttribute("type", "text/html"), new XAttribute("href", alternate));
            yield return new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("href", self));
            yield return new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("href", self));
        }

        private static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        private XElement AlbumEntry(PwaAlbum album)
        {
            string self = BaseUrl + "data/entry/api/user/" + album.User + "/albumid/" + album.Id;
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", self), new XElement(Atom + "updated", Time(album.Updated)),
                new XElement(Atom + "title", album.Title), new XElement(Atom + "summary", album.Summary),
                Links(PicasaWeb + album.User + "/" + album.Name, self),
                new XElement(Atom + "author", new XElement(Atom + "name", Store.PwaUsers[album.User])),
                new XElement(GPhoto + "id", album.Id), new XElement(GPhoto + "name", album.Name), new XElement(GPhoto + "access", album.Access),
                new XElement(GPhoto + "numphotos", Store.PwaPhotos.Count(p => p.AlbumId == album.Id)));
        }

        /// <summary>
        /// imgmax "d" gives the original in media:content; a number (or none: 1440) gives the
        /// longer side at most that many pixels. The three thumbnails are at 72, 144 and 288.
        /// </summary>
        private XElement PhotoEntry(PwaPhoto photo, string imgmax)
        {
            PwaAlbum album = Store.PwaAlbums.First(a => a.Id == photo.AlbumId);
            string self = BaseUrl + "data/entry/api/user/" + album.User + "/albumid/" + album.Id + "/photoid/" + photo.Id;
            string imageBase = BaseUrl + "picasa/img/" + photo.Id + "/";
            string name = Uri.EscapeDataString(photo.Title);
            int longer = Math.Max(1, Math.Max(photo.Width, photo.Height));
            Func<int, double> scale = max => Math.Min(1.0, (double)max / longer);
            Func<string, int, XElement> sized = (element, max) => new XElement(Media + element,
                new XAttribute("url", imageBase + "s" + max + "/" + name),
                new XAttribute("width", (int)(photo.Width * scale(max))), new XAttribute("height", (int)(photo.Height * scale(max))));

            XElement content;
            if (imgmax == "d")
                content = new XElement(Media + "content", new XAttribute("url", imageBase + "d/" + name), new XAttribute("width", photo.Width), new XAttribute("height", photo.Height));
            else
                content = sized("content", String.IsNullOrEmpty(imgmax) ? 1440 : int.Parse(imgmax));
            content.Add(new XAttribute("fileSize", photo.Bytes.Length), new XAttribute("medium", "image"));

            XElement entry = new XElement(Atom + "entry",
                new XElement(Atom + "id", self), new XElement(Atom + "updated", Time(photo.Updated)),
                new XElement(Atom + "title", photo.Title), new XElement(Atom + "summary", photo.Summary),
                Links(PicasaWeb + album.User + "/" + album.Name + "#" + photo.Id, self),
                new XElement(Atom + "author", new XElement(Atom + "name", photo.Author)),
                new XElement(GPhoto + "id", photo.Id), new XElement(GPhoto + "albumid", album.Id),
                new XElement(GPhoto + "width", photo.Width), new XElement(GPhoto + "height", photo.Height),
                new XElement(GPhoto + "size", photo.Bytes.Length), new XElement(GPhoto + "rotation", photo.Rotation),
                new XElement(GPhoto + "location", photo.Place),
                new XElement(Exif + "tags",
                    new XElement(Exif + "make", photo.Make), new XElement(Exif + "model", photo.Model),
                    new XElement(Exif + "time", (long)(photo.Taken - new DateTime(1970, 1, 1)).TotalMilliseconds),
                    new XElement(Exif + "exposure", photo.Exposure), new XElement(Exif + "flash", photo.Flash ? "true" : "false"),
                    new XElement(Exif + "focallength", photo.FocalLength), new XElement(Exif + "iso", photo.Iso), new XElement(Exif + "fstop", photo.FStop)),
                new XElement(Media + "group", content, sized("thumbnail", 72), sized("thumbnail", 144), sized("thumbnail", 288),
                    new XElement(Media + "keywords", photo.Keywords), new XElement(Media + "title", photo.Title)));
            if (photo.Latitude.HasValue)
                entry.Add(new XElement(GeoRss + "where", new XElement(Gml + "Point", new XElement(Gml + "pos",
                    String.Format(CultureInfo.InvariantCulture, "{0} {1}", photo.Latitude, photo.Longitude)))));
            return entry;
        }

        private async Task PicasaImage(HttpContext context, string photoId)
        {
            PwaPhoto photo;
            lock (Store.Sync)
            {
                photo = Store.PwaPhotos.First(p => p.Id == photoId);
            }
            await WriteImage(context, photo.Bytes, Path.GetExtension(photo.Title));
        }

        #endregion

        private static async Task WriteImage(HttpContext context, byte[] bytes, string extension)
        {
            string type = (extension ?? String.Empty).ToLowerInvariant().TrimStart('.');
            context.Response.ContentType = "image/" + (type == "jpg" ? "jpeg" : type);
            context.Response.ContentLength = bytes.Length;
            await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
