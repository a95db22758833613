// Stand-in server (not the real services): the in-memory store behind the Graph and Picasa
// stand-ins. It starts from seed data and changes with every write.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandInServer
{
    public class FbUser
    {
        public string Id, Name;
        public List<string> FriendIds = new List<string>();
    }

    public class FbAlbum
    {
        public string Id, OwnerId, Name;
    }

    public class FbPhoto
    {
        public string Id, AlbumId, Message, Extension;
        public DateTime Created;
        public int Width, Height;
        public byte[] Bytes;
    }

    public class PwaAlbum
    {
        public string Id, User, Title, Summary, Access;
        public DateTime Updated;

        /// <summary>
        /// The album's name in its page URL: the title in lower case without blanks.
        /// </summary>
        public string Name { get { return Title.Replace(" ", String.Empty).ToLowerInvariant(); } }
    }

    public class PwaPhoto
    {
        public string Id, AlbumId, Title, Summary, Keywords, Author, Place;
        public string Make, Model;
        public DateTime Taken, Updated;
        public double Exposure, FocalLength, FStop;
        public bool Flash;
        public int Iso, Width, Height, Rotation;
        public double? Latitude, Longitude;
        public byte[] Bytes;
    }

    public class Store
    {
        public readonly object Sync = new object();
        public readonly Dictionary<string, FbUser> FbUsers = new Dictionary<string, FbUser>();
        public readonly List<FbAlbum> FbAlbums = new List<FbAlbum>();
        public readonly List<FbPhoto> FbPhotos = new List<FbPhoto>();
        public readonly Dictionary<string, string> PwaUsers = new Dictionary<string, string>();
        public readonly List<PwaAlbum> PwaAlbums = new List<PwaAlbum>();
        public readonly List<PwaPhoto> PwaPhotos = new List<PwaPhoto>();
        /// <summary>
        /// "me" always resolves to this id, whatever token the request carries, while the Graph API
        /// resolves it from the access token.
        /// </summary>
        public string FbSignedInUserId = "100001";
        private int nextId = 7000;

        public string NextId()
        {
            return (nextId++).ToString();
        }

        public static Store Seeded(string seedFolder)
        {
            Func<string, byte[]> seed = name => File.ReadAllBytes(Path.Combine(seedFolder, name));
            Store store = new Store();
            DateTime day = new DateTime(2010, 9, 14, 18, 38, 41, DateTimeKind.Utc);

            store.FbUsers["100001"] = new FbUser { Id = "100001", Name = "Alice Example", FriendIds = { "100002" } };
            store.FbUsers["100002"] = new FbUser { Id = "100002", Name = "Bob Friend", FriendIds = { "100001" } };
            store.FbAlbums.Add(new FbAlbum { Id = "200001", OwnerId = "100001", Name = "Holidays" });
            store.FbAlbums.Add(new FbAlbum { Id = "200002", OwnerId = "100002", Name = "Party" });
            store.FbPhotos.Add(new FbPhoto { Id = "300001", AlbumId = "200001", Message = "beach.png", Extension = ".png", Created = day, Width = 64, Height = 48, Bytes = seed("beach.png") });
            store.FbPhotos.Add(new FbPhoto { Id = "300002", AlbumId = "200001", Message = "mountains.png", Extension = ".png", Created = day.AddDays(1), Width = 48, Height = 64, Bytes = seed("mountains.png") });
            store.FbPhotos.Add(new FbPhoto { Id = "300003", AlbumId = "200002", Message = "city.png", Extension = ".png", Created = day.AddDays(2), Width = 64, Height = 48, Bytes = seed("city.png") });
            store.FbPhotos.Add(new FbPhoto { Id = "300004", AlbumId = "200002", Message = "forest.png", Extension = ".png", Created = day.AddDays(3), Width = 64, Height = 64, Bytes = seed("forest.png") });

            store.PwaUsers["alice"] = "Alice Example";
            store.PwaAlbums.Add(new PwaAlbum { Id = "5001", User = "alice", Title = "Summer Trip", Summary = "By the sea", Access = "public", Updated = day });
            store.PwaAlbums.Add(new PwaAlbum { Id = "5002", User = "alice", Title = "Winter", Summary = "Snow", Access = "public", Updated = day });
            store.PwaPhotos.Add(new PwaPhoto { Id = "6001", AlbumId = "5001", Title = "beach.png", Summary = "Sunset", Keywords = "sea, sun", Author = "Alice Example", Place = "Krakow", Latitude = 50.06, Longitude = 19.94, Make = "Canon", Model = "PowerShot", Taken = day, Exposure = 0.008, Flash = false, FocalLength = 6.2, Iso = 100, FStop = 2.8, Width = 64, Height = 48, Bytes = seed("beach.png"), Updated = day });
            store.PwaPhotos.Add(new PwaPhoto { Id = "6002", AlbumId = "5001", Title = "mountains.png", Summary = "Peaks", Keywords = "hills", Author = "Alice Example", Place = "Zakopane", Latitude = 49.30, Longitude = 19.95, Make = "Nikon", Model = "D90", Taken = day, Exposure = 0.004, Flash = true, FocalLength = 18, Iso = 200, FStop = 5.6, Width = 48, Height = 64, Bytes = seed("mountains.png"), Updated = day });
            store.PwaPhotos.Add(new PwaPhoto { Id = "6003", AlbumId = "5002", Title = "city.png", Summary = "Old town", Keywords = "street", Author = "Alice Example", Place = "London", Latitude = 51.50, Longitude = -0.12, Make = "Canon", Model = "EOS", Taken = day, Exposure = 0.02, Flash = false, FocalLength = 35, Iso = 400, FStop = 4, Width = 64, Height = 48, Bytes = seed("city.png"), Updated = day });
            store.PwaPhotos.Add(new PwaPhoto { Id = "6004", AlbumId = "5002", Title = "forest.png", Summary = "Trees", Keywords = "green, trees", Author = "Alice Example", Place = "London", Latitude = 51.45, Longitude = -0.30, Make = "Sony", Model = "A7", Taken = day, Exposure = 0.01, Flash = false, FocalLength = 50, Iso = 100, FStop = 8, Width = 64, Height = 64, Bytes = seed("forest.png"), Updated = day });
            return store;
        }

        public PwaAlbum PwaAlbum(string user, string albumId)
        {
            if (albumId == "default")
                return PwaAlbums.FirstOrDefault(a => a.User == user) ?? PwaAlbums.FirstOrDefault();
            return PwaAlbums.FirstOrDefault(a => a.Id == albumId);
        }
    }
}
