using System;
using Google.GData.Photos;
using PicasaDataSourceLib;
using StandInServer;
using Xunit;

namespace BackEnd.Tests
{
    public sealed class StandInServerFixture : IDisposable
    {
        public StandInServerFixture()
        {
            // The server is started with port 0, and the tests read the address back from BaseUrl
            // instead of assuming a port.
            Server = StandInServer.Server.Start(0);
            // xUnit builds the class fixture before the class's first test, so the variable is set
            // before any lookup runs.
            Environment.SetEnvironmentVariable("BACKEND_STANDIN_URL", Server.BaseUrl);
        }

        public Server Server { get; private set; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// The original-size lookup that SwitchToFullsize, GetFullSizeImgDescrString and DeleteFile
    /// rest on, against the stand-in server.
    /// </summary>
    public class PicasaContainerTests : IClassFixture<StandInServerFixture>
    {
        private readonly Server server;

        public PicasaContainerTests(StandInServerFixture fixture)
        {
            server = fixture.Server;
        }

        [Fact]
        public void OriginalSizes_AreLoadedOnceForTheWholeAlbumAndThenServedFromTheCache()
        {
            // The owner and id match the seeded album "Summer Trip", which holds photos 6001 and
            // 6002.
            PicasaContainer album = new PicasaContainer("Summer Trip", String.Empty) { albumOwnerUserId = "alice", AlbumID = "5001" };
            PicasaService service = new PicasaService("tests");

            // Asked with true on a fresh container, the lookup gives null; the call with false
            // then loads the entry.
            Assert.Null(album.GetFullOriginalImagesURL(service, "6001", true));
            CacheEntry beach = album.GetFullOriginalImagesURL(service, "6001", false);

            Assert.Equal(server.BaseUrl + "picasa/img/6001/d/beach.png", beach.OriginalImageURL);
            Assert.Equal(64u, beach.OriginalImageWidth);
            Assert.Equal(48u, beach.OriginalImageHeight);
            Assert.Equal(6318u, beach.OriginalImageBinLenght);
            // The request count is taken after the first load and serves as the baseline for the
            // checks below.
            int requests = server.RequestLog.Count;
            Assert.Same(beach, album.GetFullOriginalImagesURL(service, "6001", true));
            // Photo 6002 is answered with no new request, so the first load covered the whole
            // album.
            Assert.Equal(48u, album.GetFullOriginalImagesURL(service, "6002", false).OriginalImageWidth);
            Assert.Equal(requests, server.RequestLog.Count);

            // An unknown id gives null and costs exactly one more request, because a miss goes
            // back to the server.
            Assert.Null(album.GetFullOriginalImagesURL(service, "9999", false));
            Assert.Equal(requests + 1, server.RequestLog.Count);
        }

        [Fact]
        public void CommunitySearchContainer_RepeatsTheSearchOnThePicasaHost()
        {
            PicasaContainer results = new PicasaContainer("Community search results", String.Empty)
            {
                IsCommunitySearchModeContainer = true,
                QueryUsedToGetImages = "TREES",
                QueryItems2Retrieve = 1
            };
            PicasaService service = new PicasaService("tests");

            // The query keeps the search term's case and carries the item limit as max-results.
            Assert.StartsWith(PicasaDataSourceLib.PicasaDataSource.COMMUNITY_SEARCH_BASE_URI + "?q=TREES&max-results=1", results.PhotoQuery.Uri.ToString());
            CacheEntry forest = results.GetFullOriginalImagesURL(service, "6004", false);

            Assert.Equal(server.BaseUrl + "picasa/img/6004/d/forest.png", forest.OriginalImageURL);
            // The original was looked up through the all-users feed, not through a single user's
            // album.
            Assert.Contains("GET /data/feed/api/all", server.RequestLog);
        }

        [Fact]
        public void PlaceSearchContainer_KeepsThePlaceWhenAskingForOriginals()
        {
            PhotoQuery query = new PhotoQuery(PicasaDataSourceLib.PicasaDataSource.COMMUNITY_SEARCH_BASE_URI) { ExtraParameters = "l=London", NumberToRetrieve = 1 };
            // The caller asks for a 1440-pixel size on top of the place filter.
            query.ExtraParameters += "&imgmax=1440";
            PicasaContainer results = new PicasaContainer("Community search results", String.Empty) { IsCommunitySearchModeContainer = true, QueryItems2Retrieve = 1, PhotoQuery = query };

            CacheEntry city = results.GetFullOriginalImagesURL(new PicasaService("tests"), "6003", false);

            Assert.Equal(server.BaseUrl + "picasa/img/6003/d/city.png", city.OriginalImageURL);
            // After the lookup, the caller's own query ends with imgmax=d: the size was rewritten
            // in place while l=London and max-results were kept.
            Assert.EndsWith("?max-results=1&l=London&imgmax=d", query.Uri.ToString());
        }
    }
}
