/*
 * Exposes Picasa Web Albums, through the Google Data API, as a remote data source. The root lists
 * an owner's albums, a single album taken from a URL, or one community-search result container,
 * and albums list their photos as PicasaImage objects. Edits go back to the service as entry
 * inserts, updates and deletes, and each response is copied onto the existing objects.
 * Reinitialize resets the service token and parses owner and album from the URL; the clone methods
 * call it after changing mode and address. Passwords from successful sign-ins and album entries
 * sit in static caches shared by all instances, and each listed album keeps its own file cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Extensions.Location;
using Google.GData.Photos;
using Melralor.Public;
using Melralor.Public.Common;
using Melralor.Public.ContainerDomain;
using Container = Melralor.Public.ContainerDomain.Container;
using Melralor.Public.DataSource;
using Melralor.Public.FileDomain;
using Melralor.Public.FileDomain.FileFormat;
using Melralor.Public.FileDomain.Metadata;
using Melralor.Diagnostics;
using RDSBase;

namespace PicasaDataSourceLib
{
  /// <summary>
  /// Albums map to non-root PicasaContainer objects whose AlbumID and PicasaEntry feed the
  /// album-level queries and uploads. The root container is synthetic. Methods that talk to the
  /// service obtain PicasaServiceToken and treat a null token as a cancelled sign-in.
  /// </summary>
  public class PicasaDataSource : RemoteDataSourceBase, IDataErrorInfo
    {
        private const string GUID_ID_STRING = "{A0F6016A-429D-11DF-A00D-9F4C56D89593}";
        /// <summary>
        /// This is the size requested through the imgmax parameter when originals are not
        /// downloaded. It is also the size written into full-image URLs inferred after a rotation,
        /// e.g. /s288/ becomes /s1440/.
        /// </summary>
        private const int DEFAULT_HORIZONTAL_RES = 1440;
      
        private const string PICASA_ROOT_WEB_URL = "http://picasaweb.google.com";
        private const string PICASA_ROOT_WEB_URL_SSL = "https://picasaweb.google.com";
        public const string COMMUNITY_SEARCH_BASE_URI = @"http://picasaweb.google.com/data/feed/api/all";

        public const string SPECIFIC_FOLDER_NAME = "Picasa";
        /// <summary>
        /// This is the inclusive upper bound for QueryItems2Retrieve in community-search mode.
        /// IsValid_QueryItemsCount rejects 0 and anything above 500, and formats this value into
        /// its message.
        /// </summary>
        private const int maxNumberOfResults = 500;

        private string sourceURI = null;
        /// <summary>
        /// Only the upload paths use these settings. They build a fresh PicasaRequest from them and
        /// copy the signed-in service's credentials onto its service.
        /// </summary>
        Google.GData.Client.RequestSettings requestSettings = null;

        private string communitySearchQueryString = null;
        /// <summary>
        /// This is the owner whose album feed the root container queries. In URL mode
        /// GetUserAndAlbumFromURL fills it from the address; in user-name mode it is set directly.
        /// </summary>
        private string albumOwnerUserId = null;
        private int queryItems2Retrieve;
        private bool isAnnonymousAccess;

        private string credential_UserID = null;
        private string Credential_Password = null;
        /// <summary>
        /// Holds the lowercased album name from the URL's second segment. When it is set in URL
        /// mode, GetSubContainersInternal keeps only the album whose last address segment equals
        /// it.
        /// </summary>
        string soleAlbumName = null;

        /// <summary>
        /// Filled lazily by RootContainer. GetRootContainerShallow itself returns a new instance on
        /// every call.
        /// </summary>
        private PicasaContainer rootContainer = null;
        /// <summary>
        /// Stays null until the PicasaServiceToken getter builds it. Reinitialize and the error
        /// handlers in GetSubContainers reset it, so the next access signs in again.
        /// </summary>
        PicasaService picasaServiceToken = null;
        private PicasaAccessMode picasaAccessMode;
        private CommunitySearchMode communitySearchMode;

        /// <summary>
        /// The clone methods set these three flags together with PicasaAccessMode. The class's own
        /// query logic branches on PicasaAccessMode instead.
        /// </summary>
        bool isCommunityserachMode;

        public bool IsCommunityserachMode
        {
            get { return isCommunityserachMode; }
            set { isCommunityserachMode = value; }
        }

        bool isAlbumURLMode;

        public bool IsAlbumURLMode
        {
            get { return isAlbumURLMode; }
            set { isAlbumURLMode = value; }
        }

        bool isUserNameMode;

        public bool IsUserNameMode
        {
            get { return isUserNameMode; }
            set { isUserNameMode = value; }
        }

        /// <summary>
        /// Becomes true only after an album feed query succeeds without anonymous access. PasteFile
        /// refuses to upload while it is false.
        /// </summary>
        private bool SuccessfullyAuthenticated = false;

        /// <summary>
        /// These are the default search box corners. ConstructRootContainerURL shows them as
        /// degrees, minutes and seconds, and GetContainerFiles sends them as the bbox parameter in
        /// west, south, east, north order.
        /// </summary>
        private double boundingBoxUpperLeftNorth = 50.0699033238052;
        private double boundingBoxUpperLeftWest = 19.9028813838959;
        private double boundingBoxLowerRightEast = 20.9242532303195;
        private double boundingBoxLowerRightSouth = 49.0639118420418;

        private bool isSubFolderLazy = false;
        
       
        /// <summary>
        /// Forces a sign-in before an upload. Listing the root's albums is what sets
        /// SuccessfullyAuthenticated, so that listing is done here when the source is neither
        /// authenticated nor anonymous. With anonymous access the flag stays false, and PasteFile
        /// then throws.
        /// </summary>
        private void ForceSuccessfullLogonBeforeLengthtyPost()
        {
            if (this.SuccessfullyAuthenticated || IsAnnonymousAccess)
                return;
            PicasaContainer cnt = this.GetRootContainerShallow() as PicasaContainer;
            if (cnt != null)
            {
                this.GetSubContainers(cnt, false);
            }
        }

        

        
        public override string SourceURI
        {
            get
            {
                return sourceURI;
            }
            set
            {
                sourceURI = value;
                if (sourceURI != null)
                {
                    // The check lowercases and trims the value, then removes the plain http root.
                    // If fewer than two characters remain, it throws; the bare root followed by
                    // one slash leaves one character and fails. A null value skips the check.
                    // Labels built by ConstructRootContainerURL pass because they do not contain
                    // the root.
                    string specificPart = sourceURI.ToLower().Trim().Replace(PICASA_ROOT_WEB_URL, String.Empty);
                    if (specificPart.Length < 2)
                        throw new ApplicationException("sourceURI is cut");
                }

                NotifyPropertiesChanged();
            }
        }

        /// <summary>
        /// Finds a child by display name using the base class's AreSimilar test. It lists children
        /// through GetSubContainers, so on the root it queries the album feed each time. It returns
        /// null for a non-Picasa container or when nothing matches.
        /// </summary>
        public override Container GetSubContainerShallow(Container cnt, string subContainerName)
        {
            PicasaContainer cnt2 = cnt as PicasaContainer;
            if (cnt2 == null)
                return null;
            
            IList<Container> cnts =this.GetSubContainers(cnt,false);
            foreach (Container subContainer in cnts)
            {
                if (AreSimilar(subContainer.DisplayName, subContainerName))
                    return subContainer;
            }
            return null;
            
        }

        public override int BinaryRetrievalOptThreadCount
        {
            get { return 5; }
        }

        public string CommunitySearchQueryString
        {
            get
            {
                return communitySearchQueryString;
            }
            set
            {
                communitySearchQueryString = value;
                NotifyPropertiesChanged();
            }
        }

        public string AlbumOwnerUserId
        {
            get
            {
                return albumOwnerUserId;
            }
            set
            {
                albumOwnerUserId = value;
                NotifyPropertiesChanged();
            }
        }

        /// <summary>
        /// Change notifications fire only when the value actually changes. The constructor sets
        /// 100. In community-search mode this count becomes NumberToRetrieve and must lie in 1..500
        /// to validate.
        /// </summary>
        public int QueryItems2Retrieve
        {
            get
            {
                return queryItems2Retrieve;
            }
            set
            {
                if (queryItems2Retrieve!=value)
                {
                    queryItems2Retrieve=value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public bool IsAnnonymousAccess
        {
            get
            {
                return isAnnonymousAccess;
            }
            set
            {
                isAnnonymousAccess = value;
            }
        }

        public string Credential_UserID
        {
            get
            {
                return credential_UserID;
            }
            set
            {
                if (value != credential_UserID)
                {
                    credential_UserID = value;
                    OnPropertyChanged("Credential_UserID");
                }
            }
        }

        /// <summary>
        /// Raises change notifications for five bound properties at once. Validation and display
        /// bound to any of them are then re-evaluated after a change to mode, search text, owner or
        /// count.
        /// </summary>
        private void NotifyPropertiesChanged()
        {
            OnPropertyChanged("SourceURI");
            OnPropertyChanged("CommunitySearchQueryString");
            OnPropertyChanged("AlbumOwnerUserId");
            OnPropertyChanged("QueryItems2Retrieve");
            OnPropertyChanged("IsAnnonymousAccess");
        }

        /// <summary>
        /// Lists the property names saved with this data source's settings, after the base class's
        /// own names. Credential_UserID is saved, but no password property is listed here; the
        /// password is kept in the static logon cache.
        /// </summary>
        protected override void GetPropertyNames2Store(List<string> namesCollection)
        {
            base.GetPropertyNames2Store(namesCollection);
            namesCollection.Add("CommunitySearchQueryString");
            namesCollection.Add("AlbumOwnerUserId");
            namesCollection.Add("QueryItems2Retrieve");
            namesCollection.Add("IsAnnonymousAccess");
            namesCollection.Add("Credential_UserID");

            namesCollection.Add("PicasaAccessMode");
            namesCollection.Add("CommunitySearchMode");

            namesCollection.Add("BoundingBoxUpperLeftNorth");
            namesCollection.Add("BoundingBoxUpperLeftWest");
            namesCollection.Add("BoundingBoxLowerRightSouth");
            namesCollection.Add("BoundingBoxLowerRightEast");


        }

        /// <summary>
        /// Built on first access and kept afterwards. PasteContainer uses it as the parent of every
        /// album it creates, whatever destination was picked.
        /// </summary>
        PicasaContainer RootContainer
        {
            get
            {
                if (rootContainer == null)
                    rootContainer = this.GetRootContainerShallow() as PicasaContainer;
                return rootContainer;
            }
        }

        /// <summary>
        /// Builds the service once, under a lock on this instance, so concurrent callers wait for a
        /// single sign-in. Reinitialize runs first, which refreshes owner, album and SourceURI and
        /// therefore the credential cache key. A cached password skips the dialog. Otherwise the
        /// dialog runs on the parent window's dispatcher or, without a window, on a new STA thread
        /// that is joined. True signs in over SSL, false switches to anonymous access, and null
        /// leaves the token null, which callers report as a cancelled sign-in; the next access asks
        /// again.
        /// </summary>
        PicasaService PicasaServiceToken
        {
            get
            {
                lock (this)
                {
                    if (picasaServiceToken == null)
                    {
                        Reinitialize();
                        PicasaService service = new PicasaService("Lanvivex-Melralor-0.99");

                        if (!IsAnnonymousAccess)
                        {
                            bool? dialogresult = false;
                            string password = null;
                            ThreadStart mt = null;
                            ThreadStart ftd = null;
                            if (!GetCredentialsFromCache(out password))
                            {
                                if (this.CommunicatesWndParentWnd != null) //access from UI thread
                                {
                                    Dispatcher disp = CommunicatesWndParentWnd.Dispatcher;
                                    if(mt==null)
                                        mt=new ThreadStart(() =>
                                            {
                                                dialogresult = AskUserForCredentials(out this.Credential_Password,CommunicatesWndParentWnd);
                                            });
                                    // Wait blocks this thread until the dialog has closed on the
                                    // dispatcher thread. That way dialogresult and the password
                                    // are set before they are read below.
                                    disp.BeginInvoke(mt).Wait();


                                }
                                else
                                {
                                    //new thread manually
                                    if(ftd==null)
                                      ftd = new ThreadStart(() =>
                                    {
                                        dialogresult = AskUserForCredentials(out this.Credential_Password,CommunicatesWndParentWnd);
                                    });
                                    Thread separateThread = new Thread(ftd);
                                    // WPF windows need an STA thread. Join waits for the dialog to
                                    // close before the result is read.
                                    separateThread.SetApartmentState(ApartmentState.STA);
                                    separateThread.Start();
                                    separateThread.Join();
                                }
                            }
                            else
                            {
                                dialogresult = true;
                                this.Credential_Password = password;
                            }

                            if (dialogresult == true)
                            {
                                service.setUserCredentials(Credential_UserID, Credential_Password);
                                GDataRequestFactory requestFactory = service.RequestFactory as GDataRequestFactory;
                                if (requestFactory != null)
                                    requestFactory.UseSSL = true;
                                picasaServiceToken = service;
                            }
                            else if (dialogresult == false)
                            {
                                // An explicit anonymous choice is stored, so IsDSReadOnly reports
                                // read-only and later accesses no longer ask.
                                IsAnnonymousAccess = true;
                                picasaServiceToken = service;
                            }
                        }
                        else
                        {
                            IsAnnonymousAccess = true;
                            picasaServiceToken = service;
                        }

                        // Raised after every sign-in attempt, because the outcome can change
                        // IsAnnonymousAccess, on which IsDSReadOnly depends.
                        OnPropertyChanged("IsDSReadOnly");

                        return picasaServiceToken;
                    }
                }
                return picasaServiceToken;
            }
        }

        /// <summary>
        /// Shows the credentials dialog with this data source as its data context and maps its
        /// outcome to three states. True comes with the password read from the dialog, false means
        /// the user explicitly chose anonymous access, and null covers any other close. The
        /// password stays null except in the true case.
        /// </summary>
        private bool? AskUserForCredentials(out string password,Window ownerWindow)
        {
            password = null;
            CredentialsWnd wnd = new CredentialsWnd();
            wnd.DataContext = this;
            if (ownerWindow != null)
            {
                wnd.Owner = ownerWindow;
            }
            bool? res = wnd.ShowDialog();

            if (res == true)
            {
                password = wnd.GetPassword();
                return true;
            }
            else if (wnd.ExplicitAnnonymous)
                return false;
            else
                return null;
        }

        /// <summary>
        /// Defaults for download size, JPEG quality and upload size are set before Reinitialize. In
        /// URL mode Reinitialize returns early here, because SourceURI is still null.
        /// </summary>
        public PicasaDataSource()
        {
            QueryItems2Retrieve = 100; //some sane default value
            
            DownloadOriginalsByDefault = false;
            JpegCompressionLevel = 70;
            UploadLongerDimResPx = 2048;

            requestSettings = new RequestSettings("MelriViatest-TestMelralor-0.9");
            requestSettings.Timeout = 500000;
            requestSettings.AutoPaging = false; //auto paging for feeds >1000 items
            requestSettings.UseSSL = true;
           

            Reinitialize();
            
        }

        
        /// <summary>
        /// Makes a URL-mode copy pointed at another album address, with a new instance GUID and
        /// marked neither as startup default nor as current item. The https scheme is rewritten to
        /// http before the SourceURI setter runs. Reinitialize then parses owner and album from the
        /// new address.
        /// </summary>
        public override IDataSource Clone(string newURI)
        {
            PicasaDataSource ds = Clone() as PicasaDataSource;
            ds.isCommunityserachMode = false;
            ds.isUserNameMode = false;
            ds.isAlbumURLMode = true;
            ds.CommunitySearchQueryString = null;
            ds.PicasaAccessMode = PicasaAccessMode.URL;
            ds.IsStartupDefault = false;
            ds.IsSelectedAsCurrentItem = false;
            ds.InstanceGuid = Guid.NewGuid();
            ds.SourceURI = newURI.Replace("https://", "http://"); //cloning can only hope from https to http
            ds.Reinitialize();

            return ds;
        }

        #region  support changing picked item to owner root
        public override bool SupportsGalleryOwnerRootFolder
        {
            get
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Makes a user-name-mode copy that shows the whole gallery of the owner parsed from
        /// objOwnedByUser. SourceURI is cleared first; Reinitialize then sets it to the
        /// gallery-owner label built from the owner id.
        /// </summary>
        public override IDataSource CloneForGalleryOwnerRootFolder(string objOwnedByUser)
        {
            PicasaDataSource ds = Clone() as PicasaDataSource;
            ds.isCommunityserachMode = false;
            ds.isUserNameMode = true;
            ds.isAlbumURLMode = false;
            ds.CommunitySearchQueryString = null;
            ds.PicasaAccessMode = PicasaAccessMode.USER_NAME;
            ds.IsStartupDefault = false;
            ds.IsSelectedAsCurrentItem = false;
            ds.InstanceGuid = Guid.NewGuid();
            ds.SourceURI = null;
            ds.GetUserAndAlbumFromURL(objOwnedByUser);
            ds.Reinitialize();

            return ds;
        }

        /// <summary>
        /// Drops the service token so the next PicasaServiceToken access signs in anew. In URL mode
        /// it lowercases SourceURI, trims slashes, whitespace and '#' from both ends, and parses
        /// owner and album. A null SourceURI returns before the label step. Finally SourceURI is
        /// replaced by ConstructRootContainerURL: the normalized URL itself in URL mode, otherwise
        /// a display label.
        /// </summary>
        public void Reinitialize()
        {
            picasaServiceToken = null;
            if(PicasaAccessMode==PicasaAccessMode.COMMUNITY_SEARCH)
            {

            }
            else if (PicasaAccessMode == PicasaAccessMode.URL)
            {
                if (SourceURI == null)
                    return;
                SourceURI = SourceURI.ToLower().Trim(trimChars2);
                GetUserAndAlbumFromURL(SourceURI);

            }
            else if (PicasaAccessMode == PicasaAccessMode.USER_NAME)
            {

            }

            SourceURI = ConstructRootContainerURL(PicasaAccessMode); //set root container uri
        }


        /// <summary>
        /// Splits a Picasa web address into owner and album. After lowercasing and removing the
        /// http or https root, the first segment is the owner, and the rest up to an optional '?'
        /// is the album. An address with only an owner leaves soleAlbumName as it was. An empty or
        /// one-character owner throws ApplicationException.
        /// </summary>
        private void GetUserAndAlbumFromURL(string picasaURL)
        {
            string specificPart = null;
            Melralor.Diagnostics.Debug.WriteLine("picasaURL==" + picasaURL);
            picasaURL = picasaURL.ToLower().Trim(trimChars2);
            if (picasaURL.StartsWith(PICASA_ROOT_WEB_URL_SSL))
            {
                specificPart = picasaURL.Replace(PICASA_ROOT_WEB_URL_SSL, String.Empty).Trim(trimChars2);
            }
            else
            {
                specificPart = picasaURL.Replace(PICASA_ROOT_WEB_URL, String.Empty).Trim(trimChars2);
            }

            int userIDDelimiter = specificPart.IndexOf('/');
            if (userIDDelimiter != -1)
            {
                AlbumOwnerUserId = specificPart.Substring(0, userIDDelimiter);

                int specialCharDelimeter = specificPart.IndexOf('?'); //format with query string after the album name
                if (specialCharDelimeter != -1 && specialCharDelimeter > userIDDelimiter) //might be that we have some strange format user id
                {
                    // The length counts the characters between the slash and the question mark.
                    // For owner/album?k=v the slash is at 5 and '?' at 11, giving 5 characters:
                    // album.
                    int length = specialCharDelimeter - userIDDelimiter - 1;
                    soleAlbumName = specificPart.Substring(userIDDelimiter + 1, length);
                }
                else
                {
                    soleAlbumName = specificPart.Substring(userIDDelimiter + 1);
                }


            }
            else
            {
                AlbumOwnerUserId = specificPart;
            }

            if (String.IsNullOrEmpty(AlbumOwnerUserId) || AlbumOwnerUserId.Trim().Length == 1)
            {
                throw new ApplicationException("AlbumOwnerUserId IS NULL or length=1");
            }
        }

        /// <summary>
        /// Setting the mode notifies IsDSReadOnly and the other bound settings, since read-only
        /// state and validation both depend on the mode. It does not call Reinitialize.
        /// </summary>
        public PicasaAccessMode PicasaAccessMode
        {
            get
            {
                return picasaAccessMode;
            }
            set
            {
                picasaAccessMode = value;
                OnPropertyChanged("PicasaAccessMode");
                OnPropertyChanged("IsDSReadOnly");
                NotifyPropertiesChanged();
            }
        }

        public CommunitySearchMode CommunitySearchMode
        {
            get
            {
                return communitySearchMode;
            }
            set
            {
                communitySearchMode = value;
                OnPropertyChanged("CommunitySearchMode");
                NotifyPropertiesChanged();
            }
        }

        public double BoundingBoxUpperLeftNorth
        {
            get
            {
                return boundingBoxUpperLeftNorth;
            }
            set
            {
                boundingBoxUpperLeftNorth = value;
                OnPropertyChanged("BoundingBoxUpperLeftNorth");
            }
        }

        public double BoundingBoxUpperLeftWest
        {
            get
            {
                return boundingBoxUpperLeftWest;
            }
            set
            {
                boundingBoxUpperLeftWest = value;
                OnPropertyChanged("BoundingBoxUpperLeftWest");
            }
        }

        public double BoundingBoxLowerRightEast
        {
            get
            {
                return boundingBoxLowerRightEast;
            }
            set
            {
                boundingBoxLowerRightEast = value;
                OnPropertyChanged("BoundingBoxLowerRightEast");
            }
        }

        public double BoundingBoxLowerRightSouth
        {
            get
            {
                return boundingBoxLowerRightSouth;
            }
            set
            {
                boundingBoxLowerRightSouth = value;
                OnPropertyChanged("BoundingBoxLowerRightSouth");
            }
        }

        /// <summary>
        /// Community search is always read-only. URL mode is writable only with a user id and
        /// non-anonymous access, and user-name mode only when not anonymous. Any other mode value
        /// counts as writable.
        /// </summary>
        public override bool IsDSReadOnly
        {
            get
            {
                if (PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH)
                    return true;
                else if (PicasaAccessMode == PicasaAccessMode.URL)
                {
                    if (String.IsNullOrEmpty(Credential_UserID) || IsAnnonymousAccess)
                        return true;
                    else
                        return false;
                }
                else if (PicasaAccessMode == PicasaAccessMode.USER_NAME)
                {
                    if (IsAnnonymousAccess)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Creates a fresh root container on each call, located at the current root URL or label.
        /// </summary>
        public override Container GetRootContainerShallow()
        {
            PicasaContainer cnt = new PicasaContainer("Picasa Foto", String.Empty)
            {
                AbsoluteLocation = ConstructRootContainerURL(PicasaAccessMode),
                iDataSource = this,
                IsRootContianer = true
            };
            return cnt;
        }

        /// <summary>
        /// Returns the root's location: the URL itself in URL mode, or a display label in the other
        /// modes. The label joins the localized mode name with the search text, the bounding box or
        /// the owner id. For a box, the corners go through ConvertGeoDim in north, west, south,
        /// east order. An unknown mode, or a search mode the switch does not handle, falls through
        /// to the exception.
        /// </summary>
        private string ConstructRootContainerURL(PicasaAccessMode accessMode)
        {
            if (accessMode == PicasaAccessMode.URL)
            {
                return SourceURI;
            }
            else if (accessMode == PicasaAccessMode.COMMUNITY_SEARCH)
            {
                switch (CommunitySearchMode)
                {
                    case CommunitySearchMode.STRING_SEARCH:
                        return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_CommunitySearch + ": " + CommunitySearchQueryString;

                    case CommunitySearchMode.GEO_STRING_SEARCH:
                        return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_CommunitySearch + " (GEO): " + CommunitySearchQueryString;

                    case CommunitySearchMode.GEO_BOUNDINGBOX_SEARCH:
                        return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_CommunitySearch + " (GEO): " + String.Format("[{0} {1} {2} {3}]", ConvertGeoDim(BoundingBoxUpperLeftNorth,true), ConvertGeoDim(BoundingBoxUpperLeftWest,false), ConvertGeoDim(BoundingBoxLowerRightSouth,true), ConvertGeoDim(BoundingBoxLowerRightEast,false));

                    default:
                        break; ;
                }
                

            }
            else if (accessMode == PicasaAccessMode.USER_NAME)
            {
                return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_GalleryOwner + ": " + this.AlbumOwnerUserId;
            }
            throw new ApplicationException("Unknown accesMode: " + accessMode.ToString());
        }

        /// <summary>
        /// Cuts an image page address back to its album address. Everything from the last '#' is
        /// dropped, or, when there is no '#', everything from the last '/'; then anything from the
        /// first '?' goes too. For example a/b/c#5 gives a/b/c and a/b/c?x gives a/b. A string with
        /// neither '#' nor '/' yields an empty string.
        /// </summary>
        private string GetContainerLocationFromImageURI(string imageURI)
        {
            int imageFragmentIndex = imageURI.LastIndexOf('#');
            int imageLastSegmentIndex = imageURI.LastIndexOf('/');
            string newImgURI = String.Empty;
            if (imageFragmentIndex != -1)
                newImgURI = imageURI.Substring(0, imageFragmentIndex);
            else if (imageLastSegmentIndex != -1)
                newImgURI = imageURI.Substring(0, imageLastSegmentIndex);

            //do we have a ?
            int suffixIndex = newImgURI.IndexOf('?');
            if (suffixIndex != -1)
                newImgURI = newImgURI.Substring(0, suffixIndex);

            return newImgURI;
        }

        /// <summary>
        /// Turns a feed entry into a PicasaImage. It returns null when non-images are excluded and
        /// the title's extension is not a supported image type. The full URL comes from the media
        /// content and the preview from the third thumbnail, so the entry must carry at least three
        /// thumbnails. Metadata is read from the entry once, here, and kept on the image.
        /// </summary>
        private Image GetSingleImageFromPicasa(PicasaEntry picasaEntry,bool includeNonImages,PicasaContainer picasaContainer)
        {
            string containerLocation = picasaContainer.AbsoluteLocation;
            string containerAlbumId = picasaContainer.AlbumID;
            bool canInsert = false;
            PhotoAccessor photoAccessor = new PhotoAccessor(picasaEntry);
            string fileName = photoAccessor.PhotoTitle;
            bool isSupportedImage = FileFormatManager.IsFileASupportedImage(fileName);
            if (includeNonImages) //we will include non-images - either both preview and full binary supported
                canInsert = true;
            else
                canInsert = isSupportedImage;

            if (canInsert)
            {
                string fullImageURL = picasaEntry.Media.Content.Attributes["url"] as string;
                string thumbnailURL = picasaEntry.Media.Thumbnails[0].Attributes["url"] as string;
                string customSizextraSmallThumbnail = picasaEntry.Media.Thumbnails[1].Attributes["url"] as string;
                string thumbnailFix = picasaEntry.Media.Thumbnails[2].Attributes["url"] as string;
                string imageURI = picasaEntry.AlternateUri.ToString();
                string halfUriString = GetContainerLocationFromImageURI(imageURI);

                return new PicasaImage(picasaEntry, fileName, picasaEntry.AlternateUri.ToString(), halfUriString, containerLocation, fullImageURL, thumbnailFix, photoAccessor.Id, containerAlbumId, picasaContainer)
                {
                    FileModifiedDate = picasaEntry.Updated,
                    Metadata = ReadMetadataNoStreamRaw(picasaEntry),
                    IsFullSizeOriginal = DownloadOriginalsByDefault,
                    NoStreamRead_ImageSize = (int)photoAccessor.Size,
                    ContainerNameSortingHelper="ZZZZZZZZZZZZZZZ", //set this to make picasa images sort last

                    
                };
            }
            else
                return null;
        }
        #region also used when editing metadata, etc...
        private void ReflectChangedImageFromPicasa(PicasaImage picasaImage, PicasaEntry updatedPicasaEntry)
        {
            ReflectChangedImageFromPicasa(picasaImage, updatedPicasaEntry, false);
        }
        /// <summary>
        /// Copies an updated entry's title, id, thumbnail, self link, timestamp and metadata onto
        /// an existing image object, so callers keep the same instance after an update. With
        /// inferBigSizeURLFromThumnUrl, the full URL is derived from the thumbnail by replacing a
        /// size segment of 2 to 4 digits, e.g. /s288/ becomes /s1440/. Without a match, the media
        /// content URL is kept.
        /// </summary>
        private void ReflectChangedImageFromPicasa(PicasaImage picasaImage, PicasaEntry updatedPicasaEntry,bool inferBigSizeURLFromThumnUrl)
        {
            PhotoAccessor photoAccessor = new PhotoAccessor(updatedPicasaEntry);
            string fileName = photoAccessor.PhotoTitle;
            string fullImageURL = updatedPicasaEntry.Media.Content.Attributes["url"] as string;
            string thumbnailURL = updatedPicasaEntry.Media.Thumbnails[2].Attributes["url"] as string;
            picasaImage.PicasaEntry = updatedPicasaEntry;
            picasaImage.FileName = fileName;
            picasaImage.ImageID = photoAccessor.Id;
            picasaImage.ThumbnailURL = thumbnailURL;
            if (inferBigSizeURLFromThumnUrl)
            {
                Regex spattern = new Regex(@"/s" + "[0-9]{2,4}" + "/");
                Match smatch = spattern.Match(thumbnailURL);
                if (smatch.Success)
                {
                    string sub = smatch.Value;
                    fullImageURL = thumbnailURL.Replace(sub, String.Format("/s{0}/", DEFAULT_HORIZONTAL_RES));
                }

            }

            picasaImage.AbsoluteLocation = updatedPicasaEntry.SelfUri.ToString();
            picasaImage.FullImageURL = fullImageURL;
            
            picasaImage.FileModifiedDate = updatedPicasaEntry.Updated;
            picasaImage.Metadata = ReadMetadataNoStreamRaw(updatedPicasaEntry);
            picasaImage.IsFullSizeOriginal = DownloadOriginalsByDefault;
        }

        /// <summary>
        /// Refreshes a container from an updated album entry: display name, alternate link and
        /// album id follow the service's response.
        /// </summary>
        private void ReflectChangedContainerFromPicasa(PicasaContainer picasaCnt, PicasaEntry updatedPicasaEntry)
        {
            AlbumAccessor albumAccessor = new AlbumAccessor(updatedPicasaEntry);
            picasaCnt.PicasaEntry = updatedPicasaEntry;
            picasaCnt.UpdateDisplayName(updatedPicasaEntry.Title.Text);
            picasaCnt.AbsoluteLocation = updatedPicasaEntry.AlternateUri.Content;
            picasaCnt.AlbumID = albumAccessor.Id;

        }
#endregion
        /// <summary>
        /// Keeps this plugin's database files in a Picasa subfolder of the base repository path.
        /// AssureRequiredDirs creates Picasa subfolders under the common store locations.
        /// </summary>
        protected override string GetDBGlobalRepositoryPath()
        {
            return base.GetDBGlobalRepositoryPath()+@"\Picasa";
        }

        protected override string GetSettingsGlobalRepositoryPath()
        {
            return base.GetSettingsGlobalRepositoryPath()+@"\Picasa";
        }

        /// <summary>
        /// trimChars strips trailing commas when authors and metadata values are joined. trimChars2
        /// strips slashes, whitespace and '#' when URLs are normalized.
        /// </summary>
        static char[] trimChars = new char[] { ',' };
        static char[] trimChars2 = new char[] { '/', ' ', '\t', '\n', '\r', '#' };

        /// <summary>
        /// Static, so it outlives instances. It maps a SourceURI_UserID key to the password of a
        /// sign-in that succeeded, which lets later instances and reinitializations skip the
        /// dialog. Entries are added only from GetSubContainersInternal.
        /// </summary>
        private static Hashtable SuccesfullLogonCredsCache = new Hashtable();
        /// <summary>
        /// Static synchronized map from album id to album entry, filled when albums are listed or
        /// created. DeleteContainer falls back on it when a container has no entry of its own, and
        /// DeinitializeDataSourceHint clears it.
        /// </summary>
        private static Hashtable ContainerEntryCache = Hashtable.Synchronized(new Hashtable());


        #region IDataSource members


        public override IList<Container> GetPhysicalSubContainersRecursive(Container container)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the placeholder image that stands for an album in the root listing. Its name,
        /// location and URLs all come from the container's display name and location. The
        /// container's settings are loaded first if they are absent.
        /// </summary>
        public override ContainerImage GetContainerImage(Container container)
        {
            ContainerImage cntImage = new ContainerImage(container.DisplayName, container.AbsoluteLocation, container.AbsoluteLocation, container.AbsoluteLocation);
            cntImage.IsHiddenFile = false;
            cntImage.IsContainerSymbol = true;
            if (container.Settings == null)
            {
                this.LoadContainerSettings(container);
            }

            cntImage.ContainerNameSortingHelper = cntImage.FileName; //reset contaner sorting helper
            
            return cntImage;
        }

        /// <summary>
        /// Deletes an album on the service and refuses the root. When the container has no entry,
        /// the cached album entry is used instead. Either way the album id is removed from the
        /// cache, so later listings rebuild it.
        /// </summary>
        public override void DeleteContainer(Container cnt2Delete)
        {
            PicasaContainer picasaCnt = cnt2Delete as PicasaContainer;
            if (picasaCnt == null)
                return;
            if(picasaCnt.IsRootContianer)
            {
                throw new ApplicationException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_CannotBeDeleted);
                
            }
            
            if (picasaCnt.PicasaEntry != null)
            {
                picasaCnt.PicasaEntry.Delete();
            }
            else
            {
                if(ContainerEntryCache.Contains(picasaCnt.AlbumID))
                {
                    PicasaEntry noCachedEntry=(PicasaEntry)ContainerEntryCache[picasaCnt.AlbumID];
                    if(noCachedEntry!=null)
                        noCachedEntry.Delete();
                }

            }
            if(ContainerEntryCache.Contains(picasaCnt.AlbumID))
            {
                ContainerEntryCache.Remove(picasaCnt.AlbumID);
            }



        }

        /// <summary>
        /// Removes the image from its album's file cache before deleting it on the service. Without
        /// an entry, the owning container's full-original lookup finds one by image id; if that
        /// lookup finds none, nothing is deleted remotely.
        /// </summary>
        public override void DeleteFile(Image image)
        {
            PicasaImage picasaImg = image as PicasaImage;
            if (picasaImg == null)
                return;
            

            if(picasaImg.PicasaOwningContainer.FileCache!=null && picasaImg.PicasaOwningContainer.FileCache.Contains(image))
                picasaImg.PicasaOwningContainer.FileCache.Remove(image);

            if (picasaImg.PicasaEntry != null)
            {
                picasaImg.PicasaEntry.Delete();
            }
            else
            {
                CacheEntry ce=picasaImg.PicasaOwningContainer.GetFullOriginalImagesURL(this.PicasaServiceToken,picasaImg.ImageID,false); //naive, but we have to assume edits can come from out of picasa datasource.

                if(ce!=null)
                    ce.PicasaEntry.Delete();

            }


        }

        //not too effective , but works at least
        public override void MoveFile(Image image, string newAbsoluteFilePath, string newFileName)
        {
            // Only a rename happens here. The new title is written to the entry, the entry is
            // updated on the service, and the response is copied back onto the same image object.
            // The photo stays in its album.
            PicasaImage picasaImg = image as PicasaImage;
            if (picasaImg == null)
                return;
            PicasaEntry entry = picasaImg.PicasaEntry;
            PhotoAccessor photoAccessor=new PhotoAccessor(entry);
            photoAccessor.PhotoTitle=newFileName;
            
            PicasaEntry refreshedEntry = (PicasaEntry)entry.Update();
            this.ReflectChangedImageFromPicasa(picasaImg, refreshedEntry);

            
            

        }

        /// <summary>
        /// Builds a size summary from the owning album's full-original lookup. For example, 4000 by
        /// 3000 pixels with 2,500,000 bytes gives 4000x3000 [12.00 Mpx], 2441 KB. It returns an
        /// empty string when either argument is not a Picasa type or the lookup finds nothing.
        /// </summary>
        public override string GetFullSizeImgDescrString(Image image,Container container)
        {
            PicasaImage picasaImg = image as PicasaImage;
            if (picasaImg == null)
                return String.Empty;
            PicasaContainer cnt = container as PicasaContainer;
            if (cnt == null)
                return String.Empty;
            CacheEntry ce = cnt.GetFullOriginalImagesURL(this.PicasaServiceToken, picasaImg.ImageID, true); //promlem when touching UI - causes deadlock 
            if (ce != null)
            {
                Decimal width = ce.OriginalImageWidth;
                Decimal height = ce.OriginalImageHeight;
                Decimal length = ce.OriginalImageBinLenght;
                Decimal megaPixels = ((width * height) / 1000000);
                string mPixString = String.Format("{0:0.00} Mpx", megaPixels);

                // The format rounds to whole kilobytes: 2500000 / 1024 = 2441.4, shown as 2441.
                string kBytes = String.Format("{0:0.} KB", length / 1024);
                return String.Format("{0}x{1} [{2}], {3}",width, height, mPixString,kBytes);
            }
            else
                return String.Empty;
        }



        /// <summary>
        /// Renames an album by changing its entry title and updating it; the returned entry
        /// replaces the container's entry, name, link and id. Only the name changes, since albums
        /// are not nested.
        /// </summary>
        public override void MoveContainer(Container container, string newAbsoluteContainerPath, string newContainerName)
        {
            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return;
            PicasaEntry entry = picasaContainer.PicasaEntry;
            entry.Title.Text = newContainerName;
            PicasaEntry refreshedEntry = (PicasaEntry)entry.Update();
            ReflectChangedContainerFromPicasa(picasaContainer, refreshedEntry);

            
        }

        /// <summary>
        /// Buffer and count start as null and 0, so a non-Picasa image returns no data. The
        /// download goes through the base class, keyed by URL and modified date.
        /// </summary>
        public override void GetFileBinary(Image image, ref byte[] buffer,out int readBytesCount)
        {
            buffer = null;
            readBytesCount = 0;
            PicasaImage picasaImg = image as PicasaImage;
            if (picasaImg == null)
                return;
            string urlString = null;
            CacheEntry ce;
            // An image that is not yet full-size has its original URL looked up on demand; one
            // missing from the album feed keeps its listed URL.
            if(DownloadOriginalsByDefault)
            {
                if (!image.IsFullSizeOriginal)
                {
                    ce=picasaImg.PicasaOwningContainer.GetFullOriginalImagesURL(this.PicasaServiceToken, picasaImg.ImageID, false);
                    urlString = ce != null ? ce.OriginalImageURL : picasaImg.FullImageURL;
                }
                else
                {
                    urlString = picasaImg.FullImageURL;
                }
            }
            else
            {
                urlString=picasaImg.FullImageURL;
            }

            MemoryStream ms = base.GetNetworkBinaryStream(urlString, image.FileModifiedDate,null);
            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // data written, so readBytesCount is the stream length, not the buffer length.
            buffer = ms.GetBuffer();
            readBytesCount = (int)ms.Length;
        }

        /// <summary>
        /// Uploads a pasted binary into an album. It first forces a sign-in and throws if that
        /// failed, then makes sure the destination's file cache exists so names can be checked. A
        /// clash with neither overwrite nor rename asks the GUI to decide. Rename uploads under a
        /// name with a two-digit suffix. Overwrite uploads first, then deletes the old entry and
        /// returns it in overWrittenImageNonAutoReflect, since this source reports no changes
        /// itself. For cut operations the source file is deleted last, through its own data source.
        /// </summary>
        public override DSWriteResultEnum PasteFile(Container destinationContainer, byte[] binary2Paste,int binarySize, string fileName, bool canOverwrite, bool canRenameNew, Image sourceImage, bool isCutMoveOperation, IDataSource srcFileIDataSource,out Image pastedImage,out Image overWrittenImageNonAutoReflect, out string message, out Guid? messageGuid)
        {
            overWrittenImageNonAutoReflect = null;
            message = null;
            messageGuid = null;
            this.ForceSuccessfullLogonBeforeLengthtyPost();
            if(!this.SuccessfullyAuthenticated)
            {
                throw new UnauthorizedAccessException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_NotAuthenticated);
            }
            bool fileExists = false;
            Image overWrittenImg = null;
            PicasaContainer picasaCnt = destinationContainer as PicasaContainer; //Haring picasa, we know destination container is the same one whose filec ache we use.

            if (picasaCnt.FileCache == null)
            {
                IList<Image> fileCache = this.GetContainerFiles(destinationContainer);
                picasaCnt.FileCache = fileCache;
            }
            // File names are compared exactly, and the first match is the photo that may be
            // overwritten.
            overWrittenImg = picasaCnt.FileCache.Where<Image>((img) => img.FileName == fileName).FirstOrDefault();
            // Whether a file with this name already exists decides whether the GUI must be asked.
            fileExists = overWrittenImg != null;

            pastedImage = null;
            string fileNameToUse = fileName;
            if (fileExists && !canOverwrite && !canRenameNew) //pasting will overwrite stuff, inform GUI to ask user for composite decision - warning, warning
            {
                return DSWriteResultEnum.GUINOTICE_DECISION_NEEDED;
            }
            else
            {
                if(fileExists)
                {
                    bool checkForExistence = false;
                    
                    if (canRenameNew)
                        fileNameToUse = GetNextRandName(fileName);
                    else if (canOverwrite)
                    {
                        checkForExistence = true;
                    }
                    else
                    {
                        //should never see
                        throw new ApplicationException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_CantRenameOverwrite);
                    }

                    //canOverWrite=false, so we can only write compatible file names
                    //fileNameToUse is either overwritten from outside argument for each pasted image (GUI decision), or we just use the non-existing filename from source,both ways ASSURE no overwrite

                   pastedImage = InsertNewImage(destinationContainer, new MemoryStream(binary2Paste, 0, binarySize), fileNameToUse);

                        // The new photo is uploaded before the old one is deleted, so a failed
                        // upload throws before the existing photo is touched.
                        if(checkForExistence)
                        {
                            if (overWrittenImg != null) //existing one must be deleted, because simple picasa update isn't implemented due to it would cause ID fuss
                            {
                                if (picasaCnt.FileCache.Contains(overWrittenImg))
                                    picasaCnt.FileCache.Remove(overWrittenImg);
                                (overWrittenImg as PicasaImage).PicasaEntry.Delete();
                                overWrittenImageNonAutoReflect=overWrittenImg;
                            }
                        }
                    
                }
                else
                {
                    pastedImage = InsertNewImage(destinationContainer, new MemoryStream(binary2Paste, 0, binarySize), fileNameToUse);
                        
                }

                //update cache - things could have changed there
                if (picasaCnt.IsRootContianer)
                {
                     // Photos pasted onto the root land in the owner's default album, as
                     // InsertNewImage shows. No image is returned for the root listing; a notice
                     // with its own message id is passed back instead.
                     message = global::PicasaDataSource.Properties.Resources.PicasaDataSource_PastedToRoot;
                     messageGuid = new Guid("7df497a1-9313-4179-a857-ddaa80fa498a");
                     pastedImage = null;
                }
                else
                {
                    // Keeps the cache used for name checks in step with the upload, so a second
                    // paste of the same name is detected.
                    picasaCnt.FileCache.Add(pastedImage);
                    
                }

                //the indexer will take care of eventual container change ayhway, eventhough the virtl container removal decision is only GUI/UX- influenced
                if(isCutMoveOperation)
                    srcFileIDataSource.DeleteFile(sourceImage);
                return DSWriteResultEnum.SUCCESS;
            }
        }

        /// <summary>
        /// Inserts a random two-digit number before the extension: photo.jpg becomes, for example,
        /// photo57.jpg, and a name without a dot gets the number at the end. Next(10, 99) yields 10
        /// to 98, seeded from the clock.
        /// </summary>
        string GetNextRandName(string baseFileName)
        {
            string rand = new Random((int)DateTime.Now.Ticks).Next(10, 99).ToString();
            int dotInd = baseFileName.LastIndexOf('.');
            if (dotInd == -1)
                return baseFileName + rand;
            else
            {
                string baseFN = baseFileName.Substring(0, dotInd);
                return baseFN + rand + baseFileName.Substring(dotInd);
            }
        }


        /// <summary>
        /// The root yields only albums and an album yields only photos; the other output stays
        /// null.
        /// </summary>
        public override void GetSubCntsAndFiles(Container inputContainer,out Container[] containers, out Image[] files)
        {
            files = null;
            containers = null;
            PicasaContainer picasaCnt = inputContainer as PicasaContainer;
            if (picasaCnt == null)
                return;
            if (picasaCnt.IsRootContianer)
            {
                containers=this.GetSubContainers(inputContainer, false).ToArray(); //we are Picasa
            }
            else
            {
                files=this.GetContainerFiles(inputContainer).ToArray();
            }
            

        }

        /// <summary>
        /// Creates a public album in the owner's feed, with newContainerName as title and summary.
        /// The container is built from the service's response, so name, link and id are as the
        /// service stored them. The new entry also goes into the album entry cache.
        /// </summary>
        public override Container CreateContainer(Container parentContainer, string newContainerName)
        {
            AlbumEntry ae = new AlbumEntry();
            ae.Title.Text = newContainerName;
            ae.Summary.Text = newContainerName;

            AlbumAccessor picasaAlbum = new AlbumAccessor(ae);
            picasaAlbum.Access = "public";

            Uri createdAlbumURI = new Uri(PicasaQuery.CreatePicasaUri(this.AlbumOwnerUserId));

            PicasaService service = this.PicasaServiceToken;
            if (service == null) //sign-in cancelled
                throw new UnauthorizedAccessException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_NotAuthenticated);
            PicasaEntry returnedEntry = service.Insert(createdAlbumURI, ae);
            AlbumAccessor albumAccessor = new AlbumAccessor(returnedEntry);


            PicasaContainer picasaContainer = new PicasaContainer(returnedEntry.Title.Text, parentContainer.HierarchyFullPathHashed)
            {
                AbsoluteLocation = returnedEntry.AlternateUri.Content,
                iDataSource = this,
                IsRootContianer = false,
                AlbumID = albumAccessor.Id,
                PicasaEntry = returnedEntry
            };
            ContainerEntryCache[albumAccessor.Id] = returnedEntry;
            

            return picasaContainer;
        }

        /// <summary>
        /// Albums cannot nest, so a non-root destination is replaced by the root and a notice is
        /// returned. If an album with the same name exists, the GUI is asked unless a flag decides.
        /// Overwrite reuses the existing album as the target; rename creates a new one with a
        /// two-digit suffix. No photos are copied here; an album is only created or chosen.
        /// </summary>
        public override DSWriteResultEnum PasteContainer(Container destinationContainer, Container container2Paste, string subcontainerDispName,out Container pastedContainer, bool CanOverWrite, bool canRenameNew, out string message, out Guid? messageGuid)
        {
            pastedContainer = null;
            message = null;
            messageGuid = null;
            PicasaContainer picasaDestinationCnt = destinationContainer as PicasaContainer;
            if (picasaDestinationCnt == null) //should never see
                return DSWriteResultEnum.INTERNAL_ERROR;
            if (!picasaDestinationCnt.IsRootContianer) //moving on picasa,transform to picases root cnt (right hand)
            {
                destinationContainer = RootContainer;
                messageGuid = new Guid("eb7ee296-36ba-43c8-bea3-7170caedc526");
                message = String.Format(global::PicasaDataSource.Properties.Resources.PicasaDataSource_ContainerNestingNotSupp, container2Paste.DisplayName);
            }
            
                //check for an album of the same name
                IList<Container> subcnts = this.GetSubContainers(RootContainer,false);
                // Names are compared exactly against the albums just read from the service.
                Container existingContainer = subcnts.Where<Container>((cnt) => cnt.DisplayName == subcontainerDispName).FirstOrDefault();
                if (existingContainer==null)
                {
                    pastedContainer = this.CreateContainer(RootContainer, subcontainerDispName);
                    //no message, default = success
                   return DSWriteResultEnum.SUCCESS;
                }
                else
                {
                    if (!CanOverWrite && !canRenameNew)
                        return DSWriteResultEnum.GUINOTICE_DECISION_NEEDED;
                    else if (CanOverWrite)
                    {
                        pastedContainer = existingContainer;
                        //no message, default = success
                        return DSWriteResultEnum.SUCCESS;
                    }
                    else//canRenameNew
                    {
                       
                        subcontainerDispName= this.GetNextRandName(subcontainerDispName);
                        pastedContainer = this.CreateContainer(RootContainer, subcontainerDispName);
                        return DSWriteResultEnum.SUCCESS;
                    }
                }
            




            
        }


#region if the old cricket doesn't flie, then it lies !!
        /// <summary>
        /// Lists a container's children. In community-search mode the root gets one synthetic
        /// result container with no album id or entry, which has virtual children only when they
        /// are requested. Otherwise the root queries the owner's album feed and returns an empty
        /// list if sign-in was cancelled. A successful query with credentials marks the source as
        /// authenticated and caches the password.
        /// </summary>
        private IList<Container> GetSubContainersInternal(Container container, bool includeVirtualContainers)
        {

            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return null;




            List<Container> subContainers = new List<Container>();
            if (this.PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH)
            {
                if (picasaContainer.IsRootContianer)
                {

                    PicasaContainer cnt = new PicasaContainer(global::PicasaDataSource.Properties.Resources.PicasaDataSource_CommSearchResult, container.HierarchyFullPathHashed)
                    {
                        AbsoluteLocation = "http://picasaweb.google.com, query:" + CommunitySearchQueryString,
                        iDataSource = this,
                        IsRootContianer = false,
                        AlbumID = null,
                        PicasaEntry = null,
                        IsCommunitySearchModeContainer = true

                    };

                    subContainers.Add(cnt);
                }
                else
                {
                    if (includeVirtualContainers)
                    {
                        AppendVirtualContainersToList(container, subContainers);
                    }
                }

                return subContainers;
            }
                //not search, normal
            else
            {
                if (picasaContainer.IsRootContianer)
                {
                    // Every album of the owner is fetched, even in single-album URL mode; the
                    // filter below keeps the one that was opened.
                    AlbumQuery albumQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(this.AlbumOwnerUserId));
                    PicasaService service = this.PicasaServiceToken;
                    if (service == null)
                        return subContainers;

                    // A GData exception thrown here propagates to GetSubContainers, which shows it
                    // and returns an empty list.
                    PicasaFeed albumFeed = service.Query(albumQuery);

                    foreach (PicasaEntry entry in albumFeed.Entries)
                    {
                        AlbumAccessor albumAccessor = new AlbumAccessor(entry);
                        PicasaContainer cnt = new PicasaContainer(entry.Title.Text, container.HierarchyFullPathHashed)
                        {
                            AbsoluteLocation = entry.AlternateUri.Content,
                            iDataSource = this,
                            IsRootContianer = false,
                            AlbumID = albumAccessor.Id,
                            PicasaEntry = entry


                        };

                        //if single album mode, limit data source mount points to one album (the opened one)

                        if (PicasaAccessMode == PicasaAccessMode.URL && soleAlbumName != null)
                        {
                            // Compares the last path segment of the album's address with the album
                            // name parsed from the URL. The address is lowercased and trailing
                            // spaces and slashes are removed, so an address ending in /Holiday/
                            // gives holiday.
                            string normalizedAlbumAbsUrl = entry.AlternateUri.Content.TrimEnd(new char[] { ' ', '/' }).ToLower();
                            int lastSegmentIndex = normalizedAlbumAbsUrl.LastIndexOf('/');
                            string normalizedAlbumURLSeg = normalizedAlbumAbsUrl.Substring(lastSegmentIndex + 1);
                            if (normalizedAlbumURLSeg != soleAlbumName)
                                continue;
                        }
                        // The static cache holds one entry per album ID, so a stale entry is
                        // replaced by the fresh one in a single write of the synchronized table.
                        ContainerEntryCache[albumAccessor.Id] = entry;

                        subContainers.Add(cnt);
                    }

                    // This point is reached only when the feed query did not throw, so the cached
                    // password is one the service accepted.
                    if (!IsAnnonymousAccess)
                    {
                        SuccessfullyAuthenticated = true;
                        AddCredsToSuccessfullLogonCache();
                    }

                }
                else
                { 
                    //virt containers disabled in Picasa

                }

                if (includeVirtualContainers)
                {
                    AppendVirtualContainersToList(container, subContainers);
                }

                return subContainers;
            }




        }



        /// <summary>
        /// Locks the container so listings of it run one at a time, and turns service failures into
        /// dialogs. The loop runs once. Each handler clears the service token so the next call
        /// signs in again and shows its message on the application dispatcher; continue then ends
        /// the loop. The caller gets an empty list instead of an exception.
        /// </summary>
        public override IList<Container> GetSubContainers(Container container, bool includeVirtualContainers)
        {
            lock (container)
            {
                for (int iterCount = 0, iterationMaxSize = 1; iterCount < iterationMaxSize; iterCount++)
                {
                    try
                    {

                        return GetSubContainersInternal(container,includeVirtualContainers);

                    }
                    catch (CaptchaRequiredException cex)
                    {
                        //guru meditation
                        picasaServiceToken = null;
                        // The message box is built and shown through the application dispatcher
                        // because this method can run on a worker thread and WPF windows need the
                        // UI thread.
                        Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                            {
                                SimpleMessageBox msg = new SimpleMessageBox();
                                // The text joins the localized account-locked notice, the unlock
                                // page address and the exception message.
                                msg.DataContext = global::PicasaDataSource.Properties.Resources.PicasaDataSource_AccountLocked + "\n" + global::PicasaDataSource.Properties.Resources.PicasaDataSource_UnlockAccount + ": " + "\n" + "https://www.google.com/accounts/DisplayUnlockCaptcha" + " \n\n" + global::PicasaDataSource.Properties.Resources.PicasaDataSource_ErrorDetails + cex.Message;
                                msg.ShowDialog();
                            }));
                        continue;
                    }
                    catch (InvalidCredentialsException icex)
                    {
                        picasaServiceToken = null;
                        Application.Current.Dispatcher.Invoke(new ThreadStart(() => 
                            {
                                SimpleMessageBox msg = new SimpleMessageBox();
                                msg.DataContext = icex.Message;
                                msg.ShowDialog();
                            
                            }));
                        continue;
                    }
                    catch (GDataRequestException gDataEx)
                    {
                        picasaServiceToken = null;
                        Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                            {
                                SimpleMessageBox msg = new SimpleMessageBox();
                                msg.DataContext = Melralor.Diagnostics.ExceptionMessageHelper.GetExceptionMessage(gDataEx);
                                msg.ShowDialog();
                            
                            }));
                        continue;
                    }
                }
                return new List<Container>();
            }

        }
#endregion

        /// <summary>
        /// Virtual subcontainers may sit under albums and under containers of other sources, but
        /// never directly under the Picasa root.
        /// </summary>
        public override bool CanAppendVirtualSubcontainer(Container container)
        {
            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return true;
            if (picasaContainer.IsRootContianer)
                return false;
            else
                return true;
        }

        /// <summary>
        /// The key joins the current SourceURI and the user id with an underscore, so x and u give
        /// x_u. Because Reinitialize rewrites SourceURI, the key follows the normalized URL or the
        /// mode label.
        /// </summary>
        private string GetCredentialCacheKey()
        {
            return String.Format("{0}_{1}", SourceURI, Credential_UserID);
          
        }
        /// <summary>
        /// A password is added only when its key is absent, so one already cached for the same key
        /// is kept.
        /// </summary>
        private void AddCredsToSuccessfullLogonCache()
        {
            string key = GetCredentialCacheKey();
            if(!SuccesfullLogonCredsCache.Contains(key))
            {
               
                
                    SuccesfullLogonCredsCache.Add(key, Credential_Password);
                
            }
        }

        /// <summary>
        /// Returns true with the cached password when a sign-in with the same key succeeded earlier
        /// in this process; otherwise false with a null password.
        /// </summary>
        private bool GetCredentialsFromCache(out string password)
        {
            password = null;
            string key = GetCredentialCacheKey();
                if(SuccesfullLogonCredsCache.Contains(key))
                {
                    password = (string)SuccesfullLogonCredsCache[key];
                    return true;
                }
                else
                {
                  
                    return false;
                }
        }


        #region convert not supported , virtual and convert

        /// <summary>
        /// Wraps a generic virtual container as a PicasaContainer that borrows the parent album's
        /// id and entry. Uploads into it then go to the parent album, since InsertNewImage reads
        /// the entry's self link. Non-virtual input throws, and input that is already a
        /// PicasaContainer is returned unchanged.
        /// </summary>
        public override Container ConvertGenericVirtualCntToDSSpecific(Container inputVirtualCnt,Container parentPhysicalCnt)
        {
            if (!inputVirtualCnt.IsVirtualContainer)
                throw new ApplicationException("this operation can only be performed on vitual container");
            if (inputVirtualCnt is PicasaContainer)
                return inputVirtualCnt;

            PicasaContainer parentPhysicalPicasaCnt = parentPhysicalCnt as PicasaContainer;
            PicasaContainer picasaContainer = new PicasaContainer(inputVirtualCnt.DisplayName, inputVirtualCnt.ParentHierarchyPath)
            {
                AbsoluteLocation = inputVirtualCnt.AbsoluteLocation,
                iDataSource = this,
                IsRootContianer = false,
                AlbumID = parentPhysicalPicasaCnt.AlbumID,
                PicasaEntry = parentPhysicalPicasaCnt.PicasaEntry,
                IsVirtualContainer=true,
                Settings=inputVirtualCnt.Settings
            };

            return picasaContainer;
        }

        #endregion

        #region support image editing
        /// <summary>
        /// Rotation is stored as an angle on the photo entry: 90, 180 or 270. Rotate0 returns early
        /// and read-only sources throw. Cached full and thumbnail binaries, keyed by URL and
        /// modified date, are removed before the update. The response is then copied back, with the
        /// full URL inferred from the new thumbnail.
        /// </summary>
        public override void RotateImage(Image image,Rotation rotation, bool flipH,bool flipV,int? currentEXIFRotationFlag)
        {
            if (this.IsDSReadOnly)
                throw new ApplicationException("Cannot update readonly entity. Code 1221");
            if (rotation == System.Windows.Media.Imaging.Rotation.Rotate0)
                return;
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return;
            PicasaEntry picasaEntry = picasaImage.PicasaEntry;
            PhotoAccessor photoAccessor = new PhotoAccessor(picasaEntry);
            int newRot = 0;
            switch (rotation)
            {
                case System.Windows.Media.Imaging.Rotation.Rotate90:
                    newRot = 90;

                    break;
                case System.Windows.Media.Imaging.Rotation.Rotate180:
                    newRot = 180;
                    break;
                case System.Windows.Media.Imaging.Rotation.Rotate270:
                    newRot = 270;
                    break;
            }
            photoAccessor.Rotation = newRot;
            string hostCacheKey=this.CreateCacheKey(picasaImage.FullImageURL,picasaImage.FileModifiedDate);
            string thumbCacheKey=this.CreateCacheKey(picasaImage.ThumbnailURL,picasaImage.FileModifiedDate);
            webBinaryCache.RemoveFromCache(hostCacheKey);
            webBinaryCache.RemoveFromCache(thumbCacheKey);


            PicasaEntry updatedEntry = (PicasaEntry)picasaEntry.Update();
            ReflectChangedImageFromPicasa(picasaImage, updatedEntry,true);



        }
        #endregion


        /// <summary>
        /// Lists an album's photos or, for the root, one placeholder image per album. In community
        /// search the query runs on the public feed; in the other modes it asks for the owner's
        /// album by id. The query and settings used are stored on the container before the request.
        /// The result becomes the container's FileCache, which PasteFile and DeleteFile later
        /// update.
        /// </summary>
        public override IList<Image> GetContainerFiles(Container container)
        {
            List<Image> returnedImages = new List<Image>();



            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return returnedImages;
            if (!picasaContainer.IsRootContianer)
            {
                PhotoQuery photoQuery = null;
                if (this.PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH)
                {
                    //fix for Greek locale error
                    CultureInfo oldLocale = Thread.CurrentThread.CurrentCulture;

                    //search
                    photoQuery = new PhotoQuery(PicasaDataSource.COMMUNITY_SEARCH_BASE_URI);
                    
                    try
                    {
                        // Text search sets the query text. Place search sends the text as the l
                        // parameter after dropping non-ASCII characters. Box search sends bbox.
                        switch (CommunitySearchMode)
                        {
                            case CommunitySearchMode.STRING_SEARCH:
                                photoQuery.Query = CommunitySearchQueryString;
                                break;
                            case CommunitySearchMode.GEO_STRING_SEARCH:
                                photoQuery.ExtraParameters = "l=" + ConvertToASCI(CommunitySearchQueryString);
                                break;
                            case CommunitySearchMode.GEO_BOUNDINGBOX_SEARCH:

                    //the culture info thing must be made for each runtime instance. 
                                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                                // Under the invariant culture each coordinate prints with a '.'
                                // decimal point, so commas only separate the four values. The
                                // finally block restores the thread's culture.
                                photoQuery.ExtraParameters = "bbox=" + string.Format("{0},{1},{2},{3}",
                                                            BoundingBoxUpperLeftWest,
                                                            BoundingBoxLowerRightSouth,
                                                            BoundingBoxLowerRightEast,
                                                           BoundingBoxUpperLeftNorth);
                                break;
                        }
                    }
                    finally
                    {
                        Thread.CurrentThread.CurrentCulture = oldLocale;
                    }
                    photoQuery.NumberToRetrieve = QueryItems2Retrieve;

                }
                else
                {
                    photoQuery = new PhotoQuery(PicasaQuery.CreatePicasaUri(this.AlbumOwnerUserId, picasaContainer.AlbumID));

                }

                picasaContainer.IsCommunitySearchModeContainer = this.PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH;
                picasaContainer.QueryItems2Retrieve = this.QueryItems2Retrieve;
                picasaContainer.QueryUsedToGetImages = this.CommunitySearchQueryString;
                picasaContainer.PhotoQuery = photoQuery;


                //forcestamp the owner user id to speed up editing 
                picasaContainer.albumOwnerUserId = this.AlbumOwnerUserId;
                picasaContainer.AlbumID = picasaContainer.AlbumID;

                // The parameter is appended with '&' because place and box searches have already
                // set ExtraParameters. The value d asks for originals; otherwise 1440 pixels are
                // requested.
                if (DownloadOriginalsByDefault)
                    photoQuery.ExtraParameters += "&imgmax=d";
                else
                    photoQuery.ExtraParameters += "&imgmax=" + DEFAULT_HORIZONTAL_RES.ToString();
                
                PicasaService service = this.PicasaServiceToken;
                if (service == null) //sign-in cancelled: nothing to list
                    return returnedImages;
                PicasaFeed feed = service.Query(photoQuery);

                foreach (PicasaEntry entry in feed.Entries)
                {
                    // Non-images are skipped here, because includeNonImages is false.
                    Image img = GetSingleImageFromPicasa(entry, false, picasaContainer);
                    if (img != null)
                        returnedImages.Add(img);
                }
            }
            else
            {

                // The root's images are the album placeholders from GetContainerImage, so the
                // root's FileCache lists albums.
                IList<Container> subCnts = this.GetSubContainers(container, false);
                foreach (Container subCnt in subCnts)
                {
                    ContainerImage cntImage = this.GetContainerImage(subCnt);
                    returnedImages.Add(cntImage);
                }

            }

            picasaContainer.FileCache = returnedImages;




            return returnedImages;
        }

        /// <summary>
        /// Keeps only characters that have an ASCII code. The encoder's empty replacement fallback
        /// drops the rest, so Zürich becomes Zrich. The byte buffer has two slots per character,
        /// more than ASCII's one byte each needs.
        /// </summary>
        private string ConvertToASCI(string inputString)
        {
            string intermediateStr= Uri.EscapeUriString(inputString);
            Encoder asciiEncoder = System.Text.Encoding.ASCII.GetEncoder();
            asciiEncoder.Fallback = new EncoderReplacementFallback(string.Empty);
            byte[] bb = new byte[inputString.Length * 2];
            char[] cc = inputString.ToCharArray();
            int len = asciiEncoder.GetBytes(cc, 0, cc.Length, bb, 0, true);

            return Encoding.ASCII.GetString(bb, 0, len);
        }

        /// <summary>
        /// The static album entry cache, shared by every instance, survives while cut operations
        /// are pending and is emptied otherwise.
        /// </summary>
        public override void DeinitializeDataSourceHint(bool clpCutOperationsPending)
        {
            if(!clpCutOperationsPending)
            {
                ContainerEntryCache.Clear();
            }
        }

        /// <summary>
        /// Releases what a listed album holds. Each cached image loses its metadata, entry and
        /// owner link, then the album's cache, query and entry are dropped. Nothing happens when
        /// the album was never listed.
        /// </summary>
        public override void DeinitializeContainerHint(Container container)
        {
            PicasaContainer pc=container as PicasaContainer;
            if(pc!=null)
            {
                if(pc.FileCache!=null)
                {
                    foreach(Image i in pc.FileCache)
                    {
                        PicasaImage picImg=i as PicasaImage;
                        if(picImg!=null)
                        {
                            picImg.Metadata = null;
                            picImg.PicasaEntry = null;
                            picImg.PicasaOwningContainer = null;
                        }
                    }
                    pc.FileCache.Clear();
                    pc.PhotoQuery = null;
                    pc.PicasaEntry = null;
                    pc.FileCache = null;
                }
            }
        }

        


        /// <summary>
        /// Finds one photo entry by scanning the album's feed for a matching photo id. It returns
        /// null when the album holds no such photo.
        /// </summary>
        private PicasaEntry GetSinglePicasaEntryByID(string albumId,string photoId)
        {
           

            PhotoQuery photoQuery = null;
            
            photoQuery = new PhotoQuery(PicasaQuery.CreatePicasaUri(this.AlbumOwnerUserId, albumId));
            
            if (DownloadOriginalsByDefault)
                photoQuery.ExtraParameters += "&imgmax=d";
            else
                photoQuery.ExtraParameters += "&imgmax=" + DEFAULT_HORIZONTAL_RES.ToString();

            PicasaFeed feed = this.PicasaServiceToken.Query(photoQuery);

            foreach (PicasaEntry entry in feed.Entries)
            {
                string pID = new PhotoAccessor(entry).Id;
               if(pID==photoId)
               {
                   
                   return entry;
               }
            }

            return null;
        }

        public override bool IsSubFolderLazy
        {
            get
            {
                return isSubFolderLazy;
            }
            set
            {
                isSubFolderLazy = value;
            }
        }

        /// <summary>
        /// These capability flags tell the framework which operations to offer. Renames, deletes,
        /// new albums, and metadata and content edits are offered. Direct file-system operations,
        /// flipping, and title, subject and author editing are not.
        /// </summary>
        public override bool SupportsMetadataEdit
        {
            get { return true; }
        }

        public override bool SupportsObjectDelete
        {
            get { return true; }
        }

        public override bool SupportsObjectRename
        {
            get { return true; }
        }

        public override bool IsFullImageLazy
        {
            get { return true; }//download of images is inevitable
        }

        public override bool SupportsNonuniqueFileNamesInCnt
        {
            get { return true; }
        }

        public override bool SupportsDirectFSOperations
        {
            get { return false; }
        }

        public override bool SupportsNewFolderCreation
        {
            get { return true; }
        }

        public override bool SupportsFileContentsEdit
        {
            get { return true; }
        }

        /// <summary>
        /// False, so changes are not reported back automatically; this is why PasteFile hands the
        /// overwritten image to the caller.
        /// </summary>
        public override bool SupportsAutoChangeReflector
        {
            get { return false; }
        }

        public override bool SupportsImageFlipping { get { return false; } }

        public override bool SupportsEditTitle { get { return false; } }
        public override bool SupportsEditSubject { get { return false; } }

        public override bool SupportsEditAuthors { get { return false; } }

        /// <summary>
        /// Listings fetch downsized copies unless originals are the default, and SwitchToFullsize
        /// upgrades one image on demand.
        /// </summary>
        public override bool SupportsDownsizedFullImages
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Looks up the original's URL, dimensions and byte length through the image's owning
        /// album, which may differ from the container shown, and applies them to the image.
        /// IsFullSizeOriginal is set only when the lookup found the photo. After a failed lookup
        /// the image stays downsized, and a later call tries again.
        /// </summary>
        public override void SwitchToFullsize(Container container, Image image)
        {
            if (image.IsFullSizeOriginal)
                return;
            PicasaContainer picasaContainer=container as PicasaContainer;
            if (picasaContainer == null)
                return;
            PicasaImage picImg = image as PicasaImage;
            if (picImg == null)
                return;

            PicasaContainer refcontainerTouse = null;


            if (picImg.PicasaOwningContainer == picasaContainer)
            {
                refcontainerTouse=picasaContainer;
            }
            else //picasa inference case, might be anything really
            {
                refcontainerTouse=picImg.PicasaOwningContainer;
            }
        
            if(refcontainerTouse!=null)
            {
                        CacheEntry ce = refcontainerTouse.GetFullOriginalImagesURL(PicasaServiceToken, picImg.ImageID, false);
                        if (ce != null)
                        {
                            picImg.FullImageURL = ce.OriginalImageURL;
                            picImg.Metadata.Width = ce.OriginalImageWidth;
                            picImg.Metadata.Height = ce.OriginalImageHeight;
                            picImg.Metadata.imageBinaryLenght = (int)ce.OriginalImageBinLenght;
                            image.IsFullSizeOriginal = true;
                           
                        }
                
            }
        }

       



        #region writing support
        /// <summary>
        /// Replaces a photo's binary after an edit. The new stream is uploaded as a new photo into
        /// the same album; the album id comes from the entry's self link and the user from
        /// Credential_UserID. A temporary service carrying the signed-in credentials does the
        /// upload. The new entry takes over the image object and gets the metadata edits through an
        /// update. The old entry is then deleted on a thread-pool thread, and a failure there is
        /// only logged.
        /// </summary>
        public override void SaveChanges2RemoteFileWRecompress(Container container, Image image, System.IO.Stream fileStream, string contentType, string fileName, MetadataEditViewModel metadataEditVM)
        {
            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return;
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return;

            string userId = GetIdFromAbsoluteURI(picasaImage.PicasaEntry.SelfUri.Content, "user");
            if (userId == null)
                return;
            string albumId = GetIdFromAbsoluteURI(picasaImage.PicasaEntry.SelfUri.Content, "albumid");
            Uri postUri = new Uri(PicasaQuery.CreatePicasaUri(this.Credential_UserID, albumId));
            
            Google.Picasa.PicasaRequest picreq = new Google.Picasa.PicasaRequest(requestSettings);

           //brute force used to guarantee multipart upload doesn't fail
            PicasaService tempService = picreq.Service;
            PicasaService service = this.PicasaServiceToken;
            if (service == null) //sign-in cancelled
                throw new UnauthorizedAccessException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_NotAuthenticated);
            // The temporary service comes from requestSettings, with SSL on and a long timeout,
            // and gets the main service's credentials, so the upload is signed as the current
            // user.
            tempService.Credentials = service.Credentials;

            //the feed-bound post request is the recommended one
            PicasaEntry entry = (PicasaEntry)tempService.Insert(postUri, fileStream, contentType, fileName);

            PicasaEntry originalEntry = picasaImage.PicasaEntry;

            picasaImage.PicasaEntry = entry; //don't make update, just incorporate binary content into the original entry object - because reflecting the entry structure has caused 404 issue and since original entry already contains the image, a whole new picasaentry holder is useless
            //making use of  picasa maintained update timestamp
            this.SaveChangedMetadataNoStream(picasaImage, metadataEditVM);


            //delete the original entry, else an extraneous entry is displayed in all picasa listings till next manual refresh
            ThreadStart ts = new ThreadStart(
                 () =>
                 {
                     try {

                         originalEntry.Delete();
                     }
                     catch(Exception ex)
                     {
                         Melralor.Diagnostics.Debug.WriteLine("-----------async delete failed-----------\r\nError details: \r\n" + ex.Message);
                     }
                 });

            // BeginInvoke runs the delete asynchronously without waiting, so this method returns
            // before the old entry is gone.
            ts.BeginInvoke(null,null);

           
        }
         
#endregion
        #region PicasaEntry manipulation helper financial support
        /// <summary>
        /// Uploads a stream as a new photo and returns its image object. The root has no album of
        /// its own, so its uploads go to the album named default. Other containers post to the
        /// album id read from their entry's self link. The MIME type comes from the file name, and
        /// the post goes to the signed-in user's feed through a temporary service holding the main
        /// service's credentials.
        /// </summary>
        private Image InsertNewImage(Container container, Stream fileStream, string fileName)
        {
            PicasaContainer picasaContainer = container as PicasaContainer;
            if (picasaContainer == null)
                return null;
            string userId = null;
            string albumId = null;
            if (picasaContainer.IsRootContianer)
            {
                albumId = "default";
                userId = AlbumOwnerUserId;
            }
            else
            {
                userId = GetIdFromAbsoluteURI(picasaContainer.PicasaEntry.SelfUri.Content, "user");
                albumId = GetIdFromAbsoluteURI(picasaContainer.PicasaEntry.SelfUri.Content, "albumid");
            }
            Uri postUri = new Uri(PicasaQuery.CreatePicasaUri(this.Credential_UserID, albumId));
            Google.Picasa.PicasaRequest picreq = new Google.Picasa.PicasaRequest(requestSettings);
            string postContentType = Melralor.Public.FileDomain.FileFormat.FileFormatManager.GetMIME(fileName);



            //the feed-bound post request is the recommended one
            //brute force it, so that to guarantee multipart upload doesn't fail
            PicasaService tempService = picreq.Service;
            PicasaService service = this.PicasaServiceToken;
            if (service == null) //sign-in cancelled
                throw new UnauthorizedAccessException(global::PicasaDataSource.Properties.Resources.PicasaDataSource_NotAuthenticated);
            tempService.Credentials = service.Credentials;
            
            PicasaEntry entry = (PicasaEntry)tempService.Insert(postUri, fileStream, postContentType, fileName);

            return this.GetSingleImageFromPicasa(entry, false, picasaContainer);


        }

        /// <summary>
        /// Reads the numeric id after a path element. With albumid, a self link containing
        /// /albumid/456/ matches that segment; trimming slashes leaves albumid/456, and the text
        /// after its slash, 456, is returned. Only digits are matched, and the segment must end in
        /// a slash or at the end of the string.
        /// </summary>
        private string GetIdFromAbsoluteURI(string uriString, string elementLiteral)
        {
            string pattern = @"/{0}/[0-9]+(/|$)";
            pattern = String.Format(pattern, elementLiteral);
            Regex userIDRegex = new Regex(pattern); 
            Match userIDMatch = userIDRegex.Match(uriString);
            if (userIDMatch != null)
            {
                string iDSeg = userIDMatch.Value.Trim(new char[] { '/' });
                int sepIndex = iDSeg.IndexOf('/');
                return iDSeg.Substring(sepIndex+1);
            }
            return null;
        }
#endregion




     
        public override Image GetSingleImageFromFS(FileInfo fi,Container container2HoldImg,bool includeHidden, bool includeNonImages)
        {
            throw new NotSupportedException();
        }

        public override string GetGUIDString()
        {
            return GUID_ID_STRING;
        }

        

        public override Stream GetImageBinaryStream4W(Image image)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// Downloads the full image through the base class's network cache, keyed by URL and
        /// modified date. A failure is recorded on the image as a moderate error, and null is
        /// returned instead of an exception.
        /// </summary>
        public override Stream GetImageBinaryStream(Image image, IProgressable iProgress)
        {
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return null;
            try
            {
                return base.GetNetworkBinaryStream(picasaImage.FullImageURL, image.FileModifiedDate, iProgress);
            }
            catch (Exception ex)
            {
                image.AddErrorInfo(new Error() { Exception = ex, ErrorSeverity = ErrorSeverity.SEV_MODERATE});
                
                return null;

            }
        }


        /// <summary>
        /// Fills the metadata bridge from the entry's authors, EXIF elements, media attributes and
        /// location. Each field has its own try block. A missing element, which shows up as a null
        /// in the chain, leaves only that field at its default and the rest are still read.
        /// </summary>
        private ExifMetadataBridge ReadMetadataNoStreamRaw(PicasaEntry imageEntry)
        {
            PhotoAccessor photoAccessor = new PhotoAccessor(imageEntry);
            ExifMetadataBridge bridge = new ExifMetadataBridge();
            //dump descriptive elements...

            try
            {
               //image entry atom authors
                string authors = String.Empty;
                foreach(object author in imageEntry.Authors)
                {
                    authors += author.ToString() + ", ";
                }
                // Authors are joined with ', ' and then the tail is trimmed: a, b, loses its
                // trailing space and then its comma, giving a, b.
                authors = authors.TrimEnd().TrimEnd(trimChars);
                bridge.Authors = authors;
            }
            catch (Exception) { }
            try
            {
                bridge.CameraModel = imageEntry.Exif.Model.Value;  //Exif ->Model

            }
            catch (Exception) { }
            try
            {
                bridge.Comment = imageEntry.Summary.Text;   //Imageentry ->  Text,
            }
            catch (Exception) { }
            try
            {
                //hour/min/sec correct, but date is NOT correct
                DateTime dtBase = new DateTime(1970,1,1);
                // The EXIF time value is added as milliseconds to the base DateTime above.
                DateTime value = dtBase.AddMilliseconds(imageEntry.Exif.Time.FloatValue);
                bridge.DateImageTaken = value;
            }
            catch (Exception) { }
            try
            {

                bridge.EquipmentManufacturer = imageEntry.Exif.Make.Value;//Exif ->Make
            }
            catch (Exception) { }
            try
            {

                bridge.ExposureTime = Convert.ToDecimal(imageEntry.Exif.Exposure.FloatValue); //Exif ->exposure
            }
            catch (Exception) { }
            try
            {

                bridge.FlashMode = imageEntry.Exif.Flash.BooleanValue? FlashMode.FLASH:FlashMode.NO_FLASH;
                //Exif->Flash

            }
            catch (Exception) { }
            try
            {

                bridge.FocalLength = Convert.ToDecimal(imageEntry.Exif.FocalLength.FloatValue);// Focal

            }
            catch (Exception) { }
            try
            {
                // With originals, the dimensions come from the photo's own size fields. Otherwise
                // they come from the media content attributes, which describe the downsized copy
                // requested through imgmax.
                if (DownloadOriginalsByDefault) //must be modified to yield for the original dims
                    bridge.Height = (uint)photoAccessor.Height;


                else
                    bridge.Height = (uint)Convert.ToInt32(imageEntry.Media.Content.Attributes["height"]);
            }
            catch (Exception) { }


            try
            {
                if (DownloadOriginalsByDefault) //must be modified to yield for the original size
                    bridge.imageBinaryLenght = (int)photoAccessor.Size;


                else
                    bridge.imageBinaryLenght = Convert.ToInt32(imageEntry.Media.Content.Attributes["fileSize"]);
            }
            catch (Exception) { }


            try
            {
                bridge.IsoSpeed = (ushort)imageEntry.Exif.ISO.IntegerValue;   //Exif->ISO
            }
            catch (Exception) { }
            try
            {
                bridge.Keywords = imageEntry.Media.Keywords.Value;
            }
            catch (Exception) { }
            try
            {
                bridge.LensAperture = Convert.ToDecimal(imageEntry.Exif.FStop.FloatValue);//exif fstop

            }
            catch (Exception) { }
            try
            {
                bridge.Orientation = (short)photoAccessor.Rotation;

            }
            catch (Exception) { }
            try //can't determine editing software
            {

            }
            catch (Exception) { }
            try
            {
                if (DownloadOriginalsByDefault) //must be modified to yield for the original width
                    bridge.Width = (uint)photoAccessor.Width;


                else
                    bridge.Width = (uint)Convert.ToInt32(imageEntry.Media.Content.Attributes["width"]);
            }
            catch (Exception) { }
            try
            {
                if (imageEntry.Location != null)
                    bridge.GeoLatitude = imageEntry.Location.Latitude;
                
            }
            catch (Exception) { }
            try
            {
                if (imageEntry.Location != null)
                    bridge.GeoLongitude = imageEntry.Location.Longitude;
                
            }
            catch (Exception) { }
            return bridge;
        }

        /// <summary>
        /// Returns the metadata read when the image was listed or last updated; no request is made.
        /// </summary>
        public override ExifMetadataBridge ReadMetadataNoStream(Image image)
        {
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return null;
            return picasaImage.Metadata;
        }

        /// <summary>
        /// Applies the edit model to the entry. Comment and keywords are merged according to their
        /// edit modes, with keywords treated as a list. The location changes only when at least one
        /// coordinate is given. The entry is then updated and the response copied back onto the
        /// image.
        /// </summary>
        public override void SaveChangedMetadataNoStream(Image image, MetadataEditViewModel metadataEditVM)
        {
            
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return;
            PicasaEntry entry = picasaImage.PicasaEntry;
            entry.Summary.Text = GetChangedValue(entry.Summary.Text, metadataEditVM.Comment, metadataEditVM.CommentEditMode,false);
            entry.Media.Keywords.Value=GetChangedValue(entry.Media.Keywords.Value,metadataEditVM.Keywords,metadataEditVM.KeywordsEditMode,true);

            // If only one coordinate is given, the missing one is written as 0 for a photo with no
            // place yet, and an existing place keeps it.
            if(!metadataEditVM.GeoLatitude.HasValue && !metadataEditVM.GeoLongitude.HasValue)
            { }
            else
            {
                if(entry.Location==null)
                    entry.Location=new GeoRssWhere(metadataEditVM.GeoLatitude??0d,metadataEditVM.GeoLongitude??0d);
                else
                {
                    entry.Location.Latitude=metadataEditVM.GeoLatitude ?? entry.Location.Latitude;
                    entry.Location.Longitude=metadataEditVM.GeoLongitude ?? entry.Location.Longitude;
                }
            }

            PicasaEntry updatedEntry=(PicasaEntry)entry.Update();
            this.ReflectChangedImageFromPicasa(picasaImage, updatedEntry);
        }

#region support metadata edit
        /// <summary>
        /// Merges one text value by mode, treating null as empty. ADD on a list appends only new
        /// tokens: current a, b with new b; c gives a, b, c. ADD on plain text joins the values:
        /// current x, with new y gives x, y. OVERWRITE returns the new value, APPEND fills only an
        /// empty value, IGNORE keeps the current one, and any other mode throws.
        /// </summary>
        private string GetChangedValue(string currentValue, string newValue, MetadataEditMode editMode,bool isEnumerationBeingEdited)
        {
            if (currentValue == null)
                currentValue = String.Empty;
            if (newValue == null)
                newValue = String.Empty;

            if (editMode == MetadataEditMode.ADD)
            {
                if (String.IsNullOrEmpty(currentValue))
                { 
                    return newValue;
                }
                else
                {
                    if (isEnumerationBeingEdited)
                    {
                        ReadOnlyCollection<string> newTokens = TokenizeString(newValue, new char[] { ',', ';' }, true);
                        ReadOnlyCollection<string> existingTokens = TokenizeString(currentValue, new char[] { ',', ';' }, true);
                        string appendValue=String.Empty;
                        foreach(string newToken in newTokens)
                        {
                            if (!existingTokens.Contains(newToken,new IgnoreCaseComparer()))
                                appendValue += ", " + newToken;
                        }

                        return currentValue.TrimEnd(trimChars)+ appendValue;
                    }
                    else
                    return currentValue.TrimEnd(trimChars)+  ", "+ newValue.TrimEnd(trimChars);
                }
            }
            else if (editMode == MetadataEditMode.OVERWRITE)
            {
                return newValue;
            }
            else if (editMode == MetadataEditMode.APPEND)
            {
                if (String.IsNullOrEmpty(currentValue))
                    return newValue;
                else 
                    return currentValue;
            }
            else if (editMode == MetadataEditMode.IGNORE)
            {
                return currentValue;
            }
            else
            {
                throw new ApplicationException("Edit mode unsupported [" + editMode +"]");
            
            }
        }

        /// <summary>
        /// Splits on the given delimiters, dropping empty pieces, and trims each piece if asked.
        /// For example a; b,,c split on ',' and ';' gives a, b and c. A null input gives an empty
        /// collection.
        /// </summary>
        private ReadOnlyCollection<string> TokenizeString(string inputString, char[] delimiterChars, bool trim)
        {
            if (inputString == null)
            return new ReadOnlyCollection<string>(new string[0].ToList());

            string[] tokens = inputString.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            if (trim)
            {
                List<string> trimmedTokens = new List<string>(tokens.Length);
                foreach (string token in tokens)
                {
                    trimmedTokens.Add(token.Trim());
                }
                return new ReadOnlyCollection<string>(trimmedTokens);

            }
            else
            {
                return new ReadOnlyCollection<string>(tokens.ToList<string>());
            }

        }
#endregion





    


        /// <summary>
        /// Works like GetImageBinaryStream but for the thumbnail URL: errors become a moderate
        /// error on the image and a null stream.
        /// </summary>
        public override Stream GetThumbnailBinaryStream(Image image)
        {
            PicasaImage picasaImage = image as PicasaImage;
            if (picasaImage == null)
                return null;

            try
            {
                return base.GetNetworkBinaryStream(picasaImage.ThumbnailURL, picasaImage.FileModifiedDate, null);
            }
            catch (Exception ex)
            {
                image.AddErrorInfo(new Error() { Exception = ex, ErrorSeverity = ErrorSeverity.SEV_MODERATE });
                return null;

            }
        }

        #endregion

        protected override Assembly GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

          #region plugin definition support
        public override string HumanReadableName
        {
            get { return "Picasa plugin"; }
        }

        public override string HumanReadableShortDescr
        {
            get { return global::PicasaDataSource.Properties.Resources.PicasaDataSource_PicasaDSShortDescr; }
        }

        public override Melralor.Public.Common.IPluginDefinitionGUI GetPluginSetupGUI()
        {
            return new PicasaDataSourceGUI();
        }

       
        protected override string GetEmbeddedResourcePictogramPath()
        {
            return "PicasaDataSource.Pictogram.picasa_logo.png";
        }

        public override IList<string> GetAcceptedPasteExtensions()
        {
            return FileFormatManager.AllBuiltInSupportedExtWLD();
        }



        #endregion



        #region assure directories on load
        /// <summary>
        /// Creates the Picasa subfolders under the common database and settings stores if they are
        /// missing. Repeated calls leave existing folders alone.
        /// </summary>
        public static void AssureRequiredDirs()
        {
            string basePath = Path.Combine(CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION, "Picasa");
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }

            basePath = Path.Combine(CommonDefs.COMMON_CONTAINER_SETTINGS_STORE_LOCATION, "Picasa");
            if (!Directory.Exists(basePath))
            {

                Directory.CreateDirectory(basePath);
            }
        }
        #endregion







        #region IDataErrorInfo members

        /// <summary>
        /// Runs the checks in order and stops at the first failure, whose message stays in
        /// errorMessage. The last two checks come from the base class and take the message by ref.
        /// </summary>
        public override bool IsInputValid(out string errorMessage)
        {
            //base is trivial
            errorMessage = null;
            if (IsValid_URL(out errorMessage) && IsValid_QueryItemsCount(out errorMessage) && IsValid_CommunitySearchString(out errorMessage) && IsValid_AlbumOwnerUserId(out  errorMessage) && IsValid_UploadLongerDimResPx(ref errorMessage) && IsValid_JpegCompressionLevel(ref errorMessage))
            {
                return true;
            }
            else
            {

                return false;
            }
        }

        /// <summary>
        /// Only URL mode needs a URL, and after lowercasing and trimming it must start with the
        /// http or https Picasa root.
        /// </summary>
        private bool IsValid_URL(out string errorMessage)
        {
            errorMessage = null;
            if (PicasaAccessMode == PicasaAccessMode.URL)
            {
                if (String.IsNullOrEmpty(this.SourceURI))
                {
                    errorMessage = global::PicasaDataSource.Properties.Resources.PicasaDataSource_URLMustBeSpecified;
                    return false;
                }

                string input = this.SourceURI.ToLower().Trim();
                if (!input.StartsWith(PicasaDataSource.PICASA_ROOT_WEB_URL) && !input.StartsWith(PicasaDataSource.PICASA_ROOT_WEB_URL_SSL))
                {
                    errorMessage = global::PicasaDataSource.Properties.Resources.PicasaDataSource_URLMustStartWith  + ": " + "http://picasaweb.google.com";
                    return false;
                }
            }


            return true;

        }

        /// <summary>
        /// Text and place searches need a search string; the bounding-box search uses the four
        /// coordinates instead.
        /// </summary>
        private bool IsValid_CommunitySearchString(out string errorMessage)
        {
            
            errorMessage = null;
            if (PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH)
            {
                if(CommunitySearchMode!=CommunitySearchMode.GEO_BOUNDINGBOX_SEARCH)
                {
                    if (String.IsNullOrEmpty(CommunitySearchQueryString))
                    {
                        errorMessage = global::PicasaDataSource.Properties.Resources.PicasaDataSource_SearchStrMustBeSpec;
                        return false;
                    }
                }
                else
                {
                }

            }
            return true;


        }

        private bool IsValid_AlbumOwnerUserId(out string errorMessage)
        {
            errorMessage = null;
            if (PicasaAccessMode == PicasaAccessMode.USER_NAME)
            {
                if (String.IsNullOrEmpty(AlbumOwnerUserId))
                {
                    errorMessage = global::PicasaDataSource.Properties.Resources.PicasaDataSource_UserNameMustBeSpec;
                    return false;
                }

            }
            return true;
                

        }
        private bool IsValid_QueryItemsCount(out string errorMessage)
        {
            errorMessage = null;
            if (PicasaAccessMode == PicasaAccessMode.COMMUNITY_SEARCH)
            {
                if (QueryItems2Retrieve < 1 || QueryItems2Retrieve > maxNumberOfResults)
                {
                    errorMessage = String.Format(global::PicasaDataSource.Properties.Resources.PicasaDataSource_ItemCountMustFallWithin, maxNumberOfResults);
                    return false;
                }

            }

            return true;
        }

        public string Error
        {
            get
            {
                //this is ignored by WPF binding mech
                return null;
            }
        }

        /// <summary>
        /// This is the IDataErrorInfo lookup used by WPF validation. It returns the message for a
        /// bound property, or null when the value is valid. Any name outside this list throws, so
        /// every validated binding must use one of these names.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string retError = null;
                switch (property)
                {
                    case "SourceURI":
                        IsValid_URL(out retError);
                        break;
                    case "CommunitySearchQueryString":
                        IsValid_CommunitySearchString(out retError);
                        break;
                    case "AlbumOwnerUserId":
                        IsValid_AlbumOwnerUserId(out retError);
                        break;
                    case "QueryItems2Retrieve":
                        IsValid_QueryItemsCount(out retError);
                        break;

                    case "JpegCompressionLevel":
                        IsValid_JpegCompressionLevel(ref retError);
                        break;
                    case "UploadLongerDimResPx":
                        IsValid_UploadLongerDimResPx(ref retError);
                        break;

                    default:
                        throw new ArgumentException("Unrecognized property: " + property);

                }
                return retError;


            }

        }

        #endregion

        /// <summary>
        /// Formats a decimal coordinate as degrees, minutes and whole seconds plus a hemisphere
        /// letter; negative values flip to S or W. For example, 50.5 as latitude gives 50°30'0"N,
        /// and -19.75 as longitude gives 19°45'0"W.
        /// </summary>
        private string ConvertGeoDim(double convertInput,bool isLat)
        {

            string dimDirectionDesignator = String.Empty;
        
            //determine
            if (isLat)
            {
                dimDirectionDesignator = "N";
                if (convertInput < 0.0)
                {
                    dimDirectionDesignator = "S";
                    convertInput = Math.Abs(convertInput);
                }
            }
            else
            {
                dimDirectionDesignator = "E";
                if (convertInput < 0.0)
                {
                    dimDirectionDesignator = "W";
                    convertInput = Math.Abs(convertInput);
                }

            }

            //normalize
            int dimFullDegrees = (int)Math.Floor(convertInput);
            double remainder = (convertInput - dimFullDegrees);
            double remainderMinutes = remainder * 60.0;
            int remainderMinutesFull = (int)Math.Floor(remainderMinutes);
            double secsRemainder = (remainderMinutes - remainderMinutesFull) * 60;
            // Seconds are truncated rather than rounded, so 12.9 seconds shows as 12.
            int remainderSecondsFull = (int)secsRemainder;

            return String.Format("{0}°{1}'{2}\"{3}", dimFullDegrees, remainderMinutesFull, remainderSecondsFull, dimDirectionDesignator);

        }

    }
}
