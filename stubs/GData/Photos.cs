// Stand-in for the GData .NET client (not the real client): the members of Google.GData.Photos,
// Google.GData.Extensions(.Location) and Google.Picasa that PicasaDataSource, PicasaContainer and
// PicasaImage call, reading and writing the Atom of the stand-in server (see Client.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Extensions.Location;

namespace Google.GData.Photos
{
    public class PicasaService : Service
    {
        public PicasaService(string applicationName)
            : base(applicationName)
        {
        }

        public PicasaFeed Query(FeedQuery query)
        {
            XElement feed = Send(HttpMethod.Get, query.Uri.ToString(), null);
            PicasaFeed result = new PicasaFeed();
            foreach (XElement element in feed.Elements(AtomEntry.AtomNs + "entry"))
            {
                PicasaEntry entry = new PicasaEntry();
                entry.Load(element, this);
                result.Entries.Add(entry);
            }
            return result;
        }

        /// <summary>
        /// Uploads a photo's bytes to an album feed; the slug is its title.
        /// </summary>
        public AtomEntry Insert(Uri feedUri, Stream stream, string contentType, string slug)
        {
            MemoryStream bytes = new MemoryStream();
            stream.CopyTo(bytes);
            ByteArrayContent content = new ByteArrayContent(bytes.ToArray());
            content.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/octet-stream");
            content.Headers.Add("Slug", Uri.EscapeDataString(slug));

            PicasaEntry entry = new PicasaEntry();
            entry.Load(Send(HttpMethod.Post, feedUri.ToString(), content), this);
            return entry;
        }
    }

    public class PicasaQuery : FeedQuery
    {
        public PicasaQuery(string baseUri)
            : base(baseUri)
        {
        }

        /// <summary>
        /// Builds the feed URL under Service.StandInUrl and escapes the user id, whereas the real
        /// client builds it on the picasaweb.google.com host.
        /// </summary>
        public static string CreatePicasaUri(string userId)
        {
            return Service.StandInUrl + "data/feed/api/user/" + Uri.EscapeDataString(userId ?? String.Empty);
        }

        public static string CreatePicasaUri(string userId, string albumId)
        {
            return CreatePicasaUri(userId) + "/albumid/" + Uri.EscapeDataString(albumId ?? String.Empty);
        }
    }

    public class AlbumQuery : PicasaQuery
    {
        public AlbumQuery(string baseUri)
            : base(baseUri)
        {
        }
    }

    public class PhotoQuery : PicasaQuery
    {
        public PhotoQuery(string baseUri)
            : base(baseUri)
        {
        }
    }

    public class PicasaFeed
    {
        public PicasaFeed()
        {
            Entries = new List<PicasaEntry>();
        }

        public List<PicasaEntry> Entries { get; private set; }
    }

    /// <summary>
    /// An album or photo entry with its gphoto values, media group, EXIF tags and position.
    /// </summary>
    public class PicasaEntry : AtomEntry
    {
        internal static readonly XNamespace GPhotoNs = "http://schemas.google.com/photos/2007";

        public PicasaEntry()
        {
            Media = new MediaGroup();
            GPhoto = new Dictionary<string, string>();
        }

        internal Dictionary<string, string> GPhoto { get; private set; }

        public MediaGroup Media { get; private set; }

        public ExifTags Exif { get; private set; }

        public GeoRssWhere Location { get; set; }

        protected internal override void Load(XElement entry, Service service)
        {
            base.Load(entry, service);
            foreach (XElement value in entry.Elements().Where(e => e.Name.Namespace == GPhotoNs))
                GPhoto[value.Name.LocalName] = value.Value;
            Media = MediaGroup.Parse(entry.Element(MediaGroup.MediaNs + "group"));
            XElement tags = entry.Element(ExifTags.ExifNs + "tags");
            if (tags != null)
                Exif = new ExifTags(tags);
            Location = GeoRssWhere.Parse(entry.Element(GeoRssWhere.GeoRssNs + "where"));
        }

        /// <summary>
        /// Of the gphoto values, only rotation and access are written back; with them go the
        /// keywords and position. The real client writes back every extension element the entry was
        /// loaded with.
        /// </summary>
        protected internal override XElement ToXml()
        {
            XElement entry = base.ToXml();
            foreach (string name in new[] { "rotation", "access" })
            {
                if (GPhoto.ContainsKey(name))
                    entry.Add(new XElement(GPhotoNs + name, GPhoto[name]));
            }
            entry.Add(new XElement(MediaGroup.MediaNs + "group", new XElement(MediaGroup.MediaNs + "keywords", Media.Keywords.Value)));
            if (Location != null)
                entry.Add(Location.ToXml());
            return entry;
        }

        internal string Value(string name)
        {
            string value;
            return GPhoto.TryGetValue(name, out value) ? value : null;
        }
    }

    public class AlbumEntry : PicasaEntry
    {
    }

    public class AlbumAccessor
    {
        private readonly PicasaEntry entry;

        public AlbumAccessor(PicasaEntry entry)
        {
            this.entry = entry;
        }

        public string Id
        {
            get { return entry.Value("id"); }
        }

        public string Access
        {
            get { return entry.Value("access"); }
            set { entry.GPhoto["access"] = value; }
        }
    }

    public class PhotoAccessor
    {
        private readonly PicasaEntry entry;

        public PhotoAccessor(PicasaEntry entry)
        {
            this.entry = entry;
        }

        public string Id
        {
            get { return entry.Value("id"); }
        }

        public string PhotoTitle
        {
            get { return entry.Title.Text; }
            set { entry.Title.Text = value; }
        }

        public ulong Size
        {
            get { return Convert.ToUInt64(entry.Value("size") ?? "0"); }
        }

        public uint Width
        {
            get { return Convert.ToUInt32(entry.Value("width") ?? "0"); }
        }

        public uint Height
        {
            get { return Convert.ToUInt32(entry.Value("height") ?? "0"); }
        }

        public int Rotation
        {
            get { return Convert.ToInt32(entry.Value("rotation") ?? "0"); }
            set { entry.GPhoto["rotation"] = value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}

namespace Google.GData.Extensions
{
    public class MediaAttributes
    {
        public MediaAttributes(XElement element)
        {
            Attributes = new Dictionary<string, object>();
            foreach (XAttribute attribute in element.Attributes())
                Attributes[attribute.Name.LocalName] = attribute.Value;
        }

        public Dictionary<string, object> Attributes { get; private set; }
    }

    public class MediaKeywords
    {
        public string Value { get; set; }
    }

    public class MediaGroup
    {
        internal static readonly XNamespace MediaNs = "http://search.yahoo.com/mrss/";

        public MediaGroup()
        {
            Thumbnails = new List<MediaAttributes>();
            Keywords = new MediaKeywords();
        }

        public MediaAttributes Content { get; private set; }

        public List<MediaAttributes> Thumbnails { get; private set; }

        public MediaKeywords Keywords { get; private set; }

        internal static MediaGroup Parse(XElement group)
        {
            MediaGroup media = new MediaGroup();
            if (group != null)
            {
                XElement content = group.Element(MediaNs + "content");
                if (content != null)
                    media.Content = new MediaAttributes(content);
                media.Thumbnails.AddRange(group.Elements(MediaNs + "thumbnail").Select(t => new MediaAttributes(t)));
                media.Keywords.Value = (string)group.Element(MediaNs + "keywords");
            }
            return media;
        }
    }

    public class ExifValue
    {
        public ExifValue(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public double FloatValue
        {
            get { return double.Parse(Value, CultureInfo.InvariantCulture); }
        }

        public int IntegerValue
        {
            get { return int.Parse(Value, CultureInfo.InvariantCulture); }
        }

        public bool BooleanValue
        {
            get { return bool.Parse(Value); }
        }
    }

    /// <summary>
    /// The photo's EXIF tags; a tag the entry lacks is null.
    /// </summary>
    public class ExifTags
    {
        internal static readonly XNamespace ExifNs = "http://schemas.google.com/photos/exif/2007";
        private readonly XElement tags;

        public ExifTags(XElement tags)
        {
            this.tags = tags;
        }

        private ExifValue Tag(string name)
        {
            XElement tag = tags.Element(ExifNs + name);
            return tag == null ? null : new ExifValue(tag.Value);
        }

        public ExifValue Make { get { return Tag("make"); } }
        public ExifValue Model { get { return Tag("model"); } }
        public ExifValue Time { get { return Tag("time"); } }
        public ExifValue Exposure { get { return Tag("exposure"); } }
        public ExifValue Flash { get { return Tag("flash"); } }
        public ExifValue FocalLength { get { return Tag("focallength"); } }
        public ExifValue ISO { get { return Tag("iso"); } }
        public ExifValue FStop { get { return Tag("fstop"); } }
    }
}

namespace Google.GData.Extensions.Location
{
    public class GeoRssWhere
    {
        internal static readonly XNamespace GeoRssNs = "http://www.georss.org/georss";
        private static readonly XNamespace GmlNs = "http://www.opengis.net/gml";

        public GeoRssWhere(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        internal static GeoRssWhere Parse(XElement where)
        {
            XElement pos = where == null ? null : where.Descendants(GmlNs + "pos").FirstOrDefault();
            if (pos == null)
                return null;
            string[] latLon = pos.Value.Split(' ');
            return new GeoRssWhere(double.Parse(latLon[0], CultureInfo.InvariantCulture), double.Parse(latLon[1], CultureInfo.InvariantCulture));
        }

        internal XElement ToXml()
        {
            return new XElement(GeoRssNs + "where", new XElement(GmlNs + "Point",
                new XElement(GmlNs + "pos", String.Format(CultureInfo.InvariantCulture, "{0} {1}", Latitude, Longitude))));
        }
    }
}

namespace Google.Picasa
{
    public class PicasaRequest
    {
        public PicasaRequest(RequestSettings settings)
        {
            Service = new Google.GData.Photos.PicasaService(settings.Application);
        }

        public Google.GData.Photos.PicasaService Service { get; private set; }
    }
}
