/*
 * Exposes a Facebook account as a browsable, partly writable remote data source for the host's
 * RemoteDataSourceBase framework, using the Facebook C# client against the Graph API. Login
 * happens lazily: the first read of the FacebookClient property shows a modal login dialog on the
 * UI dispatcher and caches the resulting client, which every Graph call then reuses. Browsing runs
 * root user folder → friends hub plus that user's albums, friends hub → one user folder per
 * friend, and album → photos mapped into FacebookImage objects by GetSingleImageFromFacebook.
 * Writing is limited to creating albums and uploading photos; rename, move, delete, rotate and
 * metadata edits throw NotSupportedException. Downloads go through the base
 * GetNetworkBinaryStream, picking either the reduced-size or the full-size photo URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using System.Threading;

using Melralor.Public;
using Melralor.Public.Common;
using Melralor.Public.DataSource;
using Melralor.Public.ContainerDomain;
using System.Windows;
using Melralor.Public.FileDomain.FileFormat;
using System.Runtime.CompilerServices;
using Melralor.Public.FileDomain;


using System.Reflection;
using Melralor.Public.FileDomain.Metadata;
using System.Resources;


using System.Runtime.InteropServices;
using System.Windows.Documents;
using Facebook;

using FacebookDataSource.Properties;
using System.Windows.Media.Effects;
using RDSBase;


namespace FacebookDataSource
{
    /// <summary>
    /// The IDataErrorInfo implementation at the end validates the two upload settings given
    /// defaults in the constructor. The cached client, root user fields and root container live on
    /// the instance, so each clone starts its own login state only if those fields are not carried
    /// over by Clone.
    /// </summary>
    public class FacebookDS : RemoteDataSourceBase, System.ComponentModel.IDataErrorInfo
    {
        #region DataSource internal settings

        private const string GUID_ID_STRING = "{C1D6012A-429D-11DF-A00D-9F4C56D34AC7}";

        private const string AppId = "YOUR_FACEBOOK_APP_ID"; 

        private const int MAXIMUM_WAIT_FOR_CACHE_DOWNLOAD_MILIS = 60000;

        private const int MAXIMUM_BINARY_FILE_LENGHT = 20971520; // 20MB

        /// <summary>
        /// Graph permission names passed to every FacebookLoginDialog built in the FacebookClient
        /// getter; the album and photo reads and the uploads further down depend on what the user
        /// grants here.
        /// </summary>
        private string[] extendedPermissions = new[] { "user_about_me", "offline_access", "user_photos", "publish_stream", "friends_photos" };

        /// <summary>
        /// Gate for the login dialog. The FacebookClient getter sets it to false after a failed or
        /// cancelled login and a background thread sets it back to true five seconds later; while
        /// it is false the getter returns null without prompting, so a burst of calls right after a
        /// failure does not reopen the dialog again and again.
        /// </summary>
        private bool IsUserInteractiveModeLogon = true;

        #endregion

        /// <summary>
        /// Sets base defaults for downloads and uploads. DownloadOriginalsByDefault = true makes
        /// GetSingleImageFromFacebook treat the full-size photo as the normal image and makes
        /// GetImageBinaryStream always use the full URL. The compression level and upload dimension
        /// are the two values the indexer at the end of the class validates.
        /// </summary>
        public FacebookDS()
        {
            RememberMe = true;
            base.DownloadOriginalsByDefault = true;
            base.JpegCompressionLevel = 70;
            base.UploadLongerDimResPx = 2048;
        }


        #region Standard properties

        /// <summary>
        /// Reads as true whatever is assigned, so the FacebookClient getter always takes its first
        /// dialog branch.
        /// </summary>
        public bool RememberMe { get { return true; } set { } }

        /// <summary>
        /// The same folder name that AssureRequiredDirs and the two repository path overrides
        /// append to the common stores.
        /// </summary>
        public const string SPECIFIC_FOLDER_NAME = "Facebook";

        private string facebookRootUserId;

        /// <summary>
        /// Lazy: a null field triggers GetRootObjectData, which may show the login dialog. If login
        /// fails the field stays null and every later read tries again, until
        /// GetRootContainerShallow overwrites it with a resource string, after which no further
        /// Graph lookup is made.
        /// </summary>
        public string FacebookRootUserId
        {
            get
            {
                if (facebookRootUserId == null)
                    this.GetRootObjectData();

                return facebookRootUserId;
            }
        }

        public FacebookOAuthResult FacebookOAuthResult { get; private set; }

        private string facebookRootUserlink;

        /// <summary>
        /// Same lazy pattern as FacebookRootUserId; GetRootContainerShallow uses this link as the
        /// root container's AbsoluteLocation.
        /// </summary>
        private string FacebookRootUserlink
        {
            get
            {
                if (facebookRootUserlink == null)
                    this.GetRootObjectData();

                return facebookRootUserlink;
            }
        }

        private string facebookRootUserName;

        private string FacebookRootUserName
        {
            get
            {
                if (facebookRootUserName == null)
                    this.GetRootObjectData();

                return facebookRootUserName;
            }
        }

        #endregion

        #region DataSource standard methods

        /// <summary>
        /// Finds a child by name: lists the non-virtual children through GetSubContainers, which
        /// makes Graph requests, and returns the first whose DisplayName the base AreSimilar
        /// accepts. Returns null for non-Facebook containers or when nothing matches.
        /// </summary>
        public override Container GetSubContainerShallow(Container cnt, string subContainerName)
        {
            FacebookContainer cntFB = cnt as FacebookContainer;
            if (cntFB == null)
                return null;

            IList<Container> subContainers = this.GetSubContainers(cnt, false);

            foreach (Container cntGeneric in subContainers)
            {
                if (this.AreSimilar(cntGeneric.DisplayName, subContainerName))
                    return cntGeneric;
            }

            return null;

        }

        /// <summary>
        /// Adds no Facebook-specific names; the stored property list is exactly the base class's.
        /// </summary>
        protected override void GetPropertyNames2Store(System.Collections.Generic.List<string> namesCollection)
        {
            base.GetPropertyNames2Store(namesCollection);
        }

        #endregion


        #region Private helpers

        /// <summary>
        /// Sets FacebookRootUserId and related
        /// </summary>
        private void GetRootObjectData()
        {
            // Reading the client may open the login dialog. When it yields null, the three fields
            // keep their previous values (usually null).
            var fb = this.FacebookClient;
            if (fb != null)
            {
                // One Graph call fills id, link and name together, so the three lazy getters share
                // a single request.
                var result = (IDictionary<string, object>)fb.Get("/me");
                var id = result["id"] as string;
                var link = result["link"] as string;
                var name = result["name"] as string;

                this.facebookRootUserId = id;
                this.facebookRootUserlink = link;
                this.facebookRootUserName = name;
            }
        }

        private FacebookContainer rootContainer;

        /// <summary>
        /// Caches the first root built by GetRootContainerShallow; PasteContainer redirects pastes
        /// to it and lists its albums. Once set it is not rebuilt, so it keeps whatever fallback
        /// values were in place at creation.
        /// </summary>
        private FacebookContainer RootContainer
        {
            get
            {
                if (rootContainer == null)
                {
                    rootContainer = this.GetRootContainerShallow() as FacebookContainer;
                }

                return rootContainer;
            }
        }


        private FacebookClient facebookClient;

        /// <summary>
        /// Returns the cached client or creates it through an interactive login. Returns null when
        /// a login has already failed and the five-second pause is running, or when the dialog does
        /// not produce a successful result. Every Graph-using method checks for this null.
        /// </summary>
        private FacebookClient FacebookClient
        {
            get
            {
                if (facebookClient == null)
                {
                    if (IsUserInteractiveModeLogon)
                    {
                        // The dialog is a WinForms form and must run on the UI thread.
                        // Dispatcher.Invoke is synchronous, so a worker thread reading this
                        // property blocks until the user closes the dialog and facebookClient is
                        // set.
                        System.Windows.Threading.Dispatcher disp = System.Windows.Application.Current.Dispatcher;
                        disp.Invoke(new ThreadStart(() =>
                        {
                            FacebookOAuthResult fbuserAccessResult;
                            FacebookLoginDialog loginDlg;
                            if (this.RememberMe)
                            {
                                loginDlg = new FacebookLoginDialog(AppId, this.extendedPermissions);
                                loginDlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                                loginDlg.ShowDialog();
                                fbuserAccessResult = loginDlg.FacebookOAuthResult;
                            }
                            else
                            {
                                loginDlg = new FacebookLoginDialog(AppId, this.extendedPermissions, true); //logoff user
                                loginDlg.ShowDialog();
                                fbuserAccessResult = loginDlg.FacebookOAuthResult;
                            }

                            // Only a non-null, successful result provides an access token;
                            // everything else is treated as a failed login.
                            if (fbuserAccessResult != null && fbuserAccessResult.IsSuccess)
                            {
                                // The user has been successfully logged in.
                                facebookClient = new FacebookClient(fbuserAccessResult.AccessToken);
                            }
                            else
                            {
                                string errTxt = FacebookDataSource.Properties.Resources.CannotAuthenticateAgainstFB;
                                // A dialog closed without any result gives a null result, and in
                                // that case no message box is shown; only a returned error
                                // description is displayed.
                                if (fbuserAccessResult != null)
                                {
                                    errTxt = fbuserAccessResult.ErrorDescription;
                                    MessageBox.Show(errTxt);
                                }

                                IsUserInteractiveModeLogon = false;

                                // Re-enables interactive login after 5000 ms. As a background
                                // thread it does not keep the process alive on exit.
                                new Thread(new ThreadStart(() =>
                                {
                                    Thread.Sleep(5000);
                                    IsUserInteractiveModeLogon = true;
                                })) { IsBackground = true }.Start();
                            }

                        }));
                    }
                }
                return facebookClient;
            }
        }

        #endregion


        #region IDataSource methods

        public override bool SupportsGalleryOwnerRootFolder
        {
            get { return false; }
        }

        /// <summary>
        /// Clones this data source as a separate, non-default, unselected entry with a fresh
        /// InstanceGuid. Its SourceURI is cleared so the new entry does not carry this instance's
        /// identity string.
        /// </summary>
        public override IDataSource CloneForGalleryOwnerRootFolder(string objOwnedByUser)
        {
            FacebookDS iFBDS = this.Clone() as FacebookDS;

            iFBDS.IsStartupDefault = false;
            iFBDS.IsSelectedAsCurrentItem = false;
            
            iFBDS.InstanceGuid = Guid.NewGuid();
            iFBDS.SourceURI = null;

            return iFBDS;
        }

        /// <summary>
        /// Same reset as CloneForGalleryOwnerRootFolder, except that SourceURI is kept from the
        /// copy made by Clone().
        /// </summary>
        public override IDataSource Clone(string newURI)
        {
            FacebookDS iFBDS = this.Clone() as FacebookDS;

            iFBDS.IsStartupDefault = false;
            iFBDS.IsSelectedAsCurrentItem = false;

            iFBDS.InstanceGuid = Guid.NewGuid();

            return iFBDS;
        }

        /// <summary>
        /// Builds a new root container on each call. Reading FacebookRootUserlink may trigger
        /// login. If login fails, the name becomes the Galleries resource text and the owner id
        /// becomes the FailedToConnect resource text. That id matches no Graph user, so
        /// PasteContainer's owner check and GetSubContainers' friends-hub check both treat the root
        /// as someone else's.
        /// </summary>
        public override Container GetRootContainerShallow()
        {
            string facebookURLRoot = this.FacebookRootUserlink;
            if (facebookURLRoot == null)
                facebookURLRoot = "http://00000000";

            if (this.facebookRootUserName == null)
                this.facebookRootUserName = FacebookDataSource.Properties.Resources.Galleries;
            if (this.facebookRootUserId == null)
                this.facebookRootUserId = FacebookDataSource.Properties.Resources.FailedToConnect;

            // The root is a UserFolder owned by the logged-in user, so GetSubContainers lists a
            // friends hub plus that user's albums under it.
            FacebookContainer rootContainer = new FacebookContainer(this.facebookRootUserName,
                                                         string.Empty)
                                                         {
                                                                AbsoluteLocation = facebookURLRoot,
                                                                iDataSource = this,
                                                                ContainerOwnerUserId = facebookRootUserId,
                                                                FolderType = FacebookCntTypeEnum.UserFolder,
                                                                IsRootContainer = true
                                                         };

            return rootContainer;
        }

        /// <summary>
        /// Recursive listing would require walking every friend's albums, and it is not offered;
        /// callers must go one level at a time through GetSubContainers.
        /// </summary>
        public override IList<Container> GetPhysicalSubContainersRecursive(Container container)
        {
            throw new NotSupportedException();
        }


        public override void MoveContainer(Container container, string newAbsoluteContainerPath, string newContainerName)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.RenameMoveNotSup + ". " + FacebookDataSource.Properties.Resources.UseWebinterface); //moving to other container and/or renaming not implementend
        }

        public override void MoveFile(Melralor.Public.FileDomain.Image image, string newAbsoluteFilePath, string newFileName)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.RenameMoveNotSup + ". " + FacebookDataSource.Properties.Resources.UseWebinterface); //moving to other container and/or renaming not implementend
        }

        /// <summary>
        /// Children depend on FolderType. A UserFolder yields albums, led by a friends hub when it
        /// belongs to the logged-in user. A FriendsHub yields one UserFolder per friend. Any other
        /// container yields only virtual containers, and only when includeVirtualContainers is
        /// true. The UserFolder and FriendsHub branches return early and never add virtual
        /// containers, which matches CanAppendVirtualSubcontainer returning false for those types.
        /// Returns null for non-Facebook containers and an empty list when there is no client.
        /// </summary>
        public override IList<Container> GetSubContainers(Container container, bool includeVirtualContainers)
        {
            FacebookContainer cntFB = container as FacebookContainer;
            if (cntFB == null)
                return null;

            List<Container> iCntChildren = new List<Container>();           

            #region Add 'User's Gallery' root container
            if (cntFB.FolderType == FacebookCntTypeEnum.UserFolder)//root
            {
                FacebookClient fb = this.FacebookClient;
                if (fb == null)
                {
                    return iCntChildren; //empty
                }

                string iDUser = cntFB.ContainerOwnerUserId;

                // Compares against the lazy property, so this may trigger login. Friends' own user
                // folders fail this test and get no nested friends hub.
                if (cntFB.ContainerOwnerUserId == this.FacebookRootUserId) //if same user
                {
                    string URL = string.Format("http://www.facebook.com/profile.php?id={0}&sk=friends", iDUser);


                    // The hub's AlbumID is the parent's AlbumID plus "_friends". The root is built
                    // without an AlbumID, so for the root this is null + "_friends" = "_friends".
                    FacebookContainer hubFriends = new FacebookContainer(FacebookDataSource.Properties.Resources.FacebookFriends, 
                        container.HierarchyFullPathHashed)
                                             {
                                                 AbsoluteLocation = URL,
                                                 iDataSource = this,
                                                 IsRootContainer = false,
                                                 FolderType = FacebookCntTypeEnum.FriendsHub,
                                                 AlbumID = cntFB.AlbumID + "_friends",
                                                 ContainerOwnerUserId = iDUser
                                             };


                    iCntChildren.Add(hubFriends);
                }

                try
                {
                    // A single Graph request for the owner's albums; only the first page returned
                    // in "data" is listed.
                    var result = (IDictionary<string, object>)fb.Get(string.Format("/{0}/albums", iDUser));

                    foreach (object album in (IList<object>)result["data"])
                    {

                        // A malformed album entry is skipped alone, so one bad album does not hide
                        // the others.
                        try
                        {
                            // Get the album as a dictionary
                            var dicAlbum = album as IDictionary<string, object>;
                            var albumID = dicAlbum["id"] as string;
                            var name = dicAlbum["name"] as string;
                            var URL = dicAlbum["link"] as string;

                            FacebookContainer iContainerUserGallery = new FacebookContainer(name,
                                                                                            container.HierarchyFullPathHashed)
                                                                      {
                                                                          AbsoluteLocation = URL,
                                                                          iDataSource = this,
                                                                          IsRootContainer = false,
                                                                          FolderType = FacebookCntTypeEnum.Gallery,
                                                                          AlbumID = albumID,
                                                                          ContainerOwnerUserId = iDUser
                                                                      };

                            // A non-null, empty SubContainers list means galleries are never asked
                            // for child folders; their content comes from GetContainerFiles
                            // instead.
                            iContainerUserGallery.SubContainers = new List<Container>(); //marks it as alleady done (spped up, avoids opening "/sub" container for galleries)
                            iCntChildren.Add(iContainerUserGallery);
                        }
                        catch (Exception exc)
                        {
                        }

                    }
                    return iCntChildren;
                }
                catch (Exception exc)
                {
                    //do nothing, return iSub empty

                }
                return iCntChildren;

            }

            #endregion

            #region Add Friends folder root container
            // Friend folders are plain UserFolder containers, so opening a friend reuses the album
            // branch above with the friend's id as owner.
            if (cntFB.FolderType == FacebookCntTypeEnum.FriendsHub)//same type as user to preserve descendant list of 'This user's galleries'
            {
                FacebookClient fb = this.FacebookClient;
                if (fb == null)
                {
                    return iCntChildren; //empty
                }
                
                string iDUser = cntFB.ContainerOwnerUserId;

                try
                {
                    var result = (IDictionary<string, object>)fb.Get(string.Format("/{0}/friends", iDUser));

                    foreach (object friend in (IList<object>)result["data"])
                    {

                        try
                        {

                            // Get the friend as a dictionary
                            var dicFriend = friend as IDictionary<string, object>;
                            var friendID = dicFriend["id"] as string;
                            var name = dicFriend["name"] as string;
                            // The friend's id doubles as AlbumID and ContainerOwnerUserId, so the
                            // album branch above queries "/{friendID}/albums".
                            string URL = string.Format("http://www.facebook.com/profile.php?id={0}", friendID);
                            //ID. Gallery contains albumid and userfolder contains user id. Resuming ID is all we need.


                            FacebookContainer containerU = new FacebookContainer(name, 
                                container.HierarchyFullPathHashed)
                                                     {
                                                         AbsoluteLocation = URL,
                                                         iDataSource = this, 
                                                         IsRootContainer = false,
                                                         FolderType = FacebookCntTypeEnum.UserFolder,
                                                         AlbumID = friendID,
                                                         ContainerOwnerUserId = friendID
                                                     };

                            iCntChildren.Add(containerU);
                        }
                        catch (Exception exc)
                        {
                        }

                    }

                    return iCntChildren;
                }
                catch (Exception exc)
                {
                    return iCntChildren;
                }

            }
            #endregion

            #region Add information containers

            // Reached only for Gallery and virtual containers, because the UserFolder and
            // FriendsHub branches have already returned.
            if (includeVirtualContainers)
            {
                base.AppendVirtualContainersToList(container, iCntChildren);
            }

            #endregion

            return iCntChildren;
        }


        /// <summary>
        /// Virtual subcontainers may only hang below albums and other non-structural containers;
        /// the root, friends hubs and user folders are rebuilt from Graph data on every listing and
        /// refuse them. Non-Facebook containers are accepted.
        /// </summary>
        public override bool CanAppendVirtualSubcontainer(Container container)
        {
            FacebookContainer container2Update = container as FacebookContainer;
            if (container2Update == null)
                return true; 

            if (container2Update.IsRootContainer || container2Update.FolderType == FacebookCntTypeEnum.FriendsHub || container2Update.FolderType == FacebookCntTypeEnum.UserFolder)
                return false;
            else if (container2Update.FolderType == FacebookCntTypeEnum.Gallery)
                return true;
            else
                return true; //virtual container container2Update 
        }

        /// <summary>
        /// Wraps a generic virtual container as a FacebookContainer so it behaves like an album. It
        /// takes the parent's AlbumID and Gallery type, so GetContainerFiles on it lists the parent
        /// album's photos. Already-converted containers pass through unchanged. Throws for
        /// non-virtual input. parentPhysicalCnt is dereferenced directly, so it must be a
        /// FacebookContainer.
        /// </summary>
        public override Container ConvertGenericVirtualCntToDSSpecific(Container inputVirtualCnt, Container parentPhysicalCnt)
        {
            if (!inputVirtualCnt.IsVirtualContainer)
                throw new ApplicationException("this operation can only be performed on vitual container");

            if (inputVirtualCnt is FacebookContainer)
                return inputVirtualCnt;


            FacebookContainer parentPhysical = parentPhysicalCnt as FacebookContainer;

            FacebookContainer newVirtualCnt = new FacebookContainer(inputVirtualCnt.DisplayName, inputVirtualCnt.ParentHierarchyPath)
            {
                AbsoluteLocation = inputVirtualCnt.AbsoluteLocation,
                iDataSource = this,
                IsRootContainer = false,
                AlbumID = parentPhysical.AlbumID,
                IsVirtualContainer = true,
                Settings = inputVirtualCnt.Settings,
                FolderType = FacebookCntTypeEnum.Gallery //this is a hack, virtual container won't be used in non full edit




        };

            return newVirtualCnt;

        }

        /// <summary>
        /// Builds a proxy entry that stands for a subcontainer in a file listing; the name is the
        /// container's DisplayName and all three location arguments are its AbsoluteLocation.
        /// </summary>
        public override ContainerImage GetContainerImage(Container container)
        {
            ContainerImage containerImageProxyFile = new ContainerImage(
                                            container.DisplayName,
                                            container.AbsoluteLocation,
                                            container.AbsoluteLocation,
                                            container.AbsoluteLocation
                                            );

            containerImageProxyFile.IsHiddenFile = false;
            containerImageProxyFile.IsContainerSymbol = true;

            //problem à surveiller: itération 2 emberque pas les containers settings resource dependancy. on recharge parce que a null (dans constructeur, voir ci-haut)
            if (container.Settings == null)
            {
                //Utilisation abusive comme ça, mais attention idée sous jacente: si pas encore calculé: le faire car ça prend. Si null, le faire calculer. C'est ce qui est fait dans LoadContainerSettings()
                this.LoadContainerSettings(container);

            }

            //reinit thumbnail handling
            containerImageProxyFile.ContainerNameSortingHelper = containerImageProxyFile.FileName;

            // Settings are loaded lazily here when null, so listing containers as icons is also
            // the moment their settings get computed.
            return containerImageProxyFile;
        }

        /// <summary>
        /// Returns Imags for requested Container. Also populates the ImageFile's container to the specified 'containerType'
        /// !ATTENTION: IF this is a gallery then the facebook-#.gallerybmp will represent the image with the same name in the list below (must return real thumbnails)
        /// This is not the case with subfolders. Getcontainerimage is aside this operation. Just function call separation work.
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public override IList<Melralor.Public.FileDomain.Image> GetContainerFiles(Container container)
        {
            // Results are stored in FileCache before returning, and PasteFile relies on that list
            // to detect name clashes.
            List<Melralor.Public.FileDomain.Image> iImageFilesChildren = new List<Melralor.Public.FileDomain.Image>();

            FacebookContainer facebookContainer = container as FacebookContainer;
            if (facebookContainer == null)
                return iImageFilesChildren;

            
            // Only albums hold photos. Graph or cast errors in this branch are not caught and
            // reach the caller.
            if (facebookContainer.FolderType == FacebookCntTypeEnum.Gallery)
            {
                FacebookClient fb = this.FacebookClient;
                if (fb == null)
                    return iImageFilesChildren;

                string galleryId = facebookContainer.AlbumID;
                // Lists the first page of the album's photos; each is mapped by
                // GetSingleImageFromFacebook, and unsupported formats come back null and are left
                // out.
                var result = (IDictionary<string, object>)fb.Get(string.Format("/{0}/photos", galleryId));

                foreach (object photo in (IList<object>)result["data"])
                {
                    var photoProps = photo as IDictionary<string, object>;
                    var iImage2Add = this.GetSingleImageFromFacebook(photoProps, facebookContainer);

                    if (iImage2Add != null)
                        iImageFilesChildren.Add(iImage2Add);
                }
            }
            else//containers repr. galleries and friends return this type of icon.
            {
                // For user folders and friends hubs, each child container becomes a ContainerImage
                // proxy, so friends and albums show as icons next to each other.
                IList<Container> iCntChildren = this.GetSubContainers(container, false);
                foreach (Container subContainer in iCntChildren)
                {
                    ContainerImage containerImageProxyFile = this.GetContainerImage(subContainer);
                    if (containerImageProxyFile != null) //is null if file not supported
                        iImageFilesChildren.Add(containerImageProxyFile);
                }
            }



            facebookContainer.FileCache = iImageFilesChildren;

            return iImageFilesChildren;
        }

        /// <summary>
        /// Analyzes a facebook Json  photo structure and returns an image built from its id, links, sources and sizes.
        /// </summary>
        /// <param name="photoProps"></param>
        /// <param name="facebookContainer"></param>
        /// <returns></returns>
        private Image GetSingleImageFromFacebook(IDictionary<string, object> photoProps, FacebookContainer facebookContainer)
        {

            // Maps one Graph photo into a FacebookImage, or null when photoProps is null or the
            // extension of the full-size URL is not a supported image type.
            if (photoProps == null)
                return null;

            string cntLocation = facebookContainer.AbsoluteLocation;
            string albumId = facebookContainer.AlbumID;

            string fileId = photoProps["id"] as string;
            string fullImgURL = photoProps["source"] as string;
            // The Graph photo id becomes the file name stem, so names are unique per photo and
            // PasteFile compares against "{id}{ext}" names.
            string imageFileName = fileId; //Can't use name properties this way (instead trying fileId).
            string li = photoProps["link"] as string;
            // Defaults to now; a created_time that is missing or unparsable also gives now.
            DateTime timeModified = DateTime.Now;
            var crTi = photoProps["created_time"] as string;
            if (crTi != null)
            {
                //"created_time": "2010-09-14T18:38:41+0000",
                if (!DateTime.TryParse(crTi, out timeModified))
                {
                    timeModified = DateTime.Now;
                }
            }
            bool isFullOrg = false;

            // Fallback sizes used when the photo has no "images" array; both the full-size and the
            // large image then report 720x480.
            int fullImgResolutionX = 720;
            int fullImgResolutionY = 480; //not provided by facebook XML

            int imagWidthLargeSnip = 720;
            int imagHeightLargeSnip = 480; //not provided by facebook XML

            string normalImage = null;
            string largeSnipURL = null;

            // Expects at least three entries ordered as full size [0], large [1], normal [2];
            // indexing past the end of a shorter array throws.
            var genericImages = photoProps["images"] as JsonArray;
            if (genericImages != null)
            {
                IDictionary<string, object> inormalImage = ((IList<object>)genericImages)[2] as IDictionary<string, object>;
                normalImage = inormalImage["source"] as string;
                int wTest = Convert.ToInt32(inormalImage["width"]);

                IDictionary<string, object> ilargeSnipURL = ((IList<object>)genericImages)[1] as IDictionary<string, object>;
                largeSnipURL = ilargeSnipURL["source"] as string;
                imagWidthLargeSnip = Convert.ToInt32(ilargeSnipURL["width"]);
                imagHeightLargeSnip = Convert.ToInt32(ilargeSnipURL["height"]);

                IDictionary<string, object> ifullImg = ((IList<object>)genericImages)[0] as IDictionary<string, object>;
                fullImgURL = ifullImg["source"] as string;
                fullImgResolutionX = Convert.ToInt32(ifullImg["width"]);
                fullImgResolutionY = Convert.ToInt32(ifullImg["height"]);

                //Test if largesnip is bigger than thumbnail. If so, replace them
                if (wTest < 150)
                {
                    wTest = imagWidthLargeSnip;
                    normalImage = largeSnipURL;
                }

                if ((wTest < 150) && (fullImgResolutionX < 400))
                {
                    wTest = fullImgResolutionX;
                    normalImage = fullImgURL;
                }
                //End test

                if ((imagWidthLargeSnip < 720) || this.DownloadOriginalsByDefault)
                {
                    largeSnipURL = fullImgURL;
                    imagWidthLargeSnip = fullImgResolutionX;
                    imagHeightLargeSnip = fullImgResolutionY;
                    isFullOrg = true; //not really true

                }

            }

            // The extension comes from the full-size URL, so support is decided by that file's
            // format even when a smaller image is shown.
            string fileExtension = FileFormatManager.GetGenericFileNameExtensionWLD(fullImgURL);

            string theFileName = fileId + fileExtension;
            bool isFileSupported = FileFormatManager.IsFileASupportedImage(theFileName);

            if (isFileSupported)
            {
                string absoluteURL = facebookContainer.AbsoluteLocation;
                FacebookImage iImage2Add = new FacebookImage(theFileName, li, absoluteURL, cntLocation, fullImgURL, normalImage, fileId, albumId, facebookContainer);
                iImage2Add.FileModifiedDate = timeModified;

                iImage2Add.Metadata = new ExifMetadataBridge();
                // Width and Height describe the image NormalImageURL points to; SwitchToFullsize
                // replaces them with the original size.
                iImage2Add.Metadata.Width = (uint?)imagWidthLargeSnip;
                iImage2Add.Metadata.Height = (uint?)imagHeightLargeSnip;

                iImage2Add.OriginalImgWidth = fullImgResolutionX;
                iImage2Add.OriginalImgHeight = fullImgResolutionY;
                // Overwritten below: the value kept is isFullOrg, which records whether the large
                // URL was switched to the full-size one.
                iImage2Add.IsFullSizeOriginal = this.DownloadOriginalsByDefault;

                iImage2Add.NoStreamRead_ImageSize = null;

                //"SwitchToFullsize" handles ist.
                iImage2Add.NormalImageURL = largeSnipURL;
                iImage2Add.IsFullSizeOriginal = isFullOrg;


                // Every photo gets the same fixed helper string, whereas container proxies get
                // their file name, so this key alone does not order photos among themselves.
                iImage2Add.ContainerNameSortingHelper = "ZZZZZZZZZZZZZZZ"; //sort bye id (descendingly when ID field is selected)
                return iImage2Add;
            }

            return null;
        }

        public override string GetFullSizeImgDescrString(Melralor.Public.FileDomain.Image image, Container container)
        {
            FacebookImage imagF = image as FacebookImage;
            if (imagF != null)
            {
                // Casting one side to decimal keeps the product from overflowing int. Example:
                // 2048 x 1536 = 3,145,728 gives "2048x1536 [3.15 Mpx]". Non-Facebook images give
                // an empty string.
                decimal mPixelCalc = (decimal)imagF.OriginalImgWidth * imagF.OriginalImgHeight / 1000000.00m;
                string strDescrMPix = string.Format("{0:0.00} Mpx", mPixelCalc);
                return string.Format("{0}x{1} [{2}]", imagF.OriginalImgWidth, imagF.OriginalImgHeight, strDescrMPix);
            }
            return string.Empty;
        }





        string sourceURI = "Facebook DS";

        /// <summary>
        /// PropertyChanged fires only when the value actually changes;
        /// CloneForGalleryOwnerRootFolder sets it to null.
        /// </summary>
        public override string SourceURI
        {
            get
            {
                return this.sourceURI;
            }
            set
            {
                if (this.sourceURI != value)
                {
                    this.sourceURI = value;
                    this.OnPropertyChanged("SourceURI");
                }
            }
        }

        bool isSubFolderLazy = true;

        public override bool IsSubFolderLazy
        {
            get
            {
                return this.isSubFolderLazy;
            }
            set
            {
                this.isSubFolderLazy = value;
            }
        }

        public override bool IsFullImageLazy
        {
            get { return true; }
        }

        public override bool SupportsEXIFData
        {
            get { return true; }
        }

        /// <summary>
        /// Matches GetSingleImageFromFS throwing: there are no local files behind this source.
        /// </summary>
        public override bool SupportsDirectFSOperations
        {
            get { return false; }
        }

        /// <summary>
        /// Downsized images are served first and SwitchToFullsize marks the switch to the original.
        /// </summary>
        public override bool SupportsDownsizedFullImages
        {
            get { return true; }
        }

        /// <summary>
        /// Marks the image as full size and, for FacebookImage, writes the original dimensions into
        /// the metadata object returned by ReadMetadataNoStream, which is the image's own Metadata
        /// instance. Images already full size are left alone.
        /// </summary>
        public override void SwitchToFullsize(Container container, Image image)
        {
            if (image.IsFullSizeOriginal)
                return;

            FacebookImage facebookImage = image as FacebookImage;
            if (facebookImage != null)
            {
                ExifMetadataBridge readMetadata = this.ReadMetadataNoStream(image);
                readMetadata.Width = (uint?)facebookImage.OriginalImgWidth;
                readMetadata.Height = (uint?)facebookImage.OriginalImgHeight;
            }


            image.IsFullSizeOriginal = true;
        }

        public override bool SupportsMetadataEdit
        {
            get { return false; }
        }

        public override bool SupportsObjectDelete
        {
            get { return false; }
        }

        public override bool SupportsObjectRename
        {
            get { return false; }
        }

        /// <summary>
        /// Backed by CreateContainer, which always creates an album under the logged-in user.
        /// </summary>
        public override bool SupportsNewFolderCreation
        {
            get { return true; }
        }


        public override bool SupportsAutoChangeReflector
        {
            get { return false; }
        }

        public override bool SupportsFileContentsEdit
        {
            get { return false; }
        }

        public override bool SupportsImageFlipping
        {
            get { return false; }
        }

        public override bool SupportsNonuniqueFileNamesInCnt
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsEditTitle
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsEditSubject
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsEditAuthors
        {
            get
            {
                return false;
            }
        }

        public override Image GetSingleImageFromFS(FileInfo fi, Container container2HoldImg, bool includeHidden, bool includeNonImages)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the image's own Metadata instance, so changes to it affect the image; images
        /// without metadata get a new, empty object each call.
        /// </summary>
        public override ExifMetadataBridge ReadMetadataNoStream(Image image)
        {
            FacebookImage facebookImage = image as FacebookImage;
            if (facebookImage == null || facebookImage.Metadata == null)
            {
                return new ExifMetadataBridge();
            }
            
            return facebookImage.Metadata;
        }

        public override void SaveChangedMetadataNoStream(Melralor.Public.FileDomain.Image image, MetadataEditViewModel metadataEditVM)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.RenameMoveNotSup + ". " + FacebookDataSource.Properties.Resources.UseWebinterface);
        }

        /// <summary>
        /// Pastes a folder as an album of the logged-in user. The owner check reads the backing
        /// field, so it relies on the root user id having been loaded already. Pasting into an
        /// album or friends hub is redirected to the root with a CannotNestContainers message but
        /// still reports success.
        /// </summary>
        public override DSWriteResultEnum PasteContainer(Container destinationContainer, Container container2Paste, string subcontainerDispName, out Container pastedContainer, bool CanOverWrite, bool canRenameNew, out string message, out Guid? messageGuid)
        {
            pastedContainer = null;
            message = null;
            messageGuid = null;

            FacebookContainer iDestinationFBCnt = destinationContainer as FacebookContainer;
            if (iDestinationFBCnt == null)
                return DSWriteResultEnum.WRITE_RESULT_IMPOSSIBLE_TO_WRITE; //'container2Paste' must point to a cotainer

            if (iDestinationFBCnt.ContainerOwnerUserId != this.facebookRootUserId)
            {
                messageGuid = new Guid("ab7ee111-36ba-43c8-be23-7120caedc5a3");
                message = FacebookDataSource.Properties.Resources.CannotPasteToSomeoneElse;

                return DSWriteResultEnum.WRITE_RESULT_IMPOSSIBLE_TO_WRITE;
            }

            //Can't nest containers in facebook. So we place its as if its the root one
            if (iDestinationFBCnt.FolderType == FacebookCntTypeEnum.Gallery || iDestinationFBCnt.FolderType == FacebookCntTypeEnum.FriendsHub)
            {
                destinationContainer = this.RootContainer;
                messageGuid = new Guid("eb7ee296-36ba-43c8-bea3-7170caedc526");
                message = FacebookDataSource.Properties.Resources.CannotNestContainers;                
            }

            


            //search for existant folder
            IList<Container> subContainers = this.GetSubContainers(this.RootContainer, false); //must not include virtual containers for a paste containter request
            // Matching is exact and case-sensitive, always among the root's albums, since Facebook
            // albums cannot nest.
            Container pastedContainer2Verify = subContainers.Where(cnt => cnt.DisplayName == subcontainerDispName).FirstOrDefault();

            if (pastedContainer2Verify == null)
            {
                pastedContainer = this.CreateContainer(destinationContainer, subcontainerDispName);

                return DSWriteResultEnum.WRITE_RESULT_WRITE_OK;
            }


            #region Enforce CanOverwrite policies

            //rename nesteadof overwrite?
            if (!CanOverWrite && !canRenameNew)
                return DSWriteResultEnum.WRITE_RESULT_NEED_ABORT_ITERATION_OPERATION_CANECELLED;

            if (CanOverWrite)
                pastedContainer = pastedContainer2Verify;
            else
            {
                // For example, an existing "Trip" becomes a new album "Trip57"; there is no dot,
                // so the digits go at the end.
                subcontainerDispName = this.GetNextRandName(subcontainerDispName);
                pastedContainer = this.CreateContainer(destinationContainer, subcontainerDispName);
            }
            #endregion

            return DSWriteResultEnum.WRITE_RESULT_WRITE_OK;
        }

        /// <summary>
        /// Appends a number from 10 to 98 (Next excludes 99) before the last extension. "beach.jpg"
        /// becomes "beach42.jpg"; a name without a dot gets the digits at the end. Two calls can
        /// produce the same number.
        /// </summary>
        private string GetNextRandName(string baseFileName)
        {
            // Seeded from the low 32 bits of the current ticks, so calls within the same tick draw
            // the same number.
            string rand = (new Random((int)DateTime.Now.Ticks)).Next(10, 99).ToString();


            int DotPos = baseFileName.LastIndexOf('.');
            if (DotPos == -1)
                return baseFileName + rand;

            string dest2Check = baseFileName.Substring(0, DotPos);
            return dest2Check + rand + baseFileName.Substring(DotPos);
        }

        /// <summary>
        /// Root cntainer can't accept file paste.
        /// </summary>
        /// <param name="destinationContainer"></param>
        /// <param name="binary2Paste"></param>
        /// <param name="binarySize"></param>
        /// <param name="fileName"></param>
        /// <param name="canOverwrite"></param>
        /// <param name="canRenameNew"></param>
        /// <param name="sourceImage"></param>
        /// <param name="isCutMoveOperation"></param>
        /// <param name="srcFileIDataSource"></param>
        /// <param name="pastedImage"></param>
        /// <param name="overWrittenImageNonAutoReflect"></param>
        /// <param name="message"></param>
        /// <param name="messageGuid"></param>
        /// <returns></returns>
        public override DSWriteResultEnum PasteFile(Container destinationContainer,
                                                    Byte[] binary2Paste,
                                                    int binarySize,
                                                    string fileName,
                                     bool canOverwrite,
                                     bool canRenameNew,
                                     Melralor.Public.FileDomain.Image sourceImage,
                                     bool isCutMoveOperation,
                                     IDataSource srcFileIDataSource,
                                     out Melralor.Public.FileDomain.Image pastedImage,
                                     out Melralor.Public.FileDomain.Image overWrittenImageNonAutoReflect,
                                     out string message,
                                     out Guid? messageGuid
                                     )
        {
            // Forced to true so that a clash never cancels the paste; clashing names always get a
            // random suffix.
            canRenameNew = true; //We are forced to rename files in facebook. Names are allways unique
            overWrittenImageNonAutoReflect = null;

            message = null;
            messageGuid = null;

            #region Check for existance
            FacebookContainer FBContainer = destinationContainer as FacebookContainer;
            // Fills the cache through GetContainerFiles, which makes a Graph request, when the
            // destination has not been listed yet; later pastes reuse and extend the same list.
            if (FBContainer.FileCache == null)
            {
                IList<Melralor.Public.FileDomain.Image> imagesIncl = this.GetContainerFiles(destinationContainer);
                FBContainer.FileCache = imagesIncl;
            }
            // Compares with cached names of the form "{photoId}{ext}". Example: a clash on
            // "beach.jpg" uploads as "beach42.jpg". Facebook stores a new photo either way; the
            // name is used as the upload caption.
            var image2Replace = FBContainer.FileCache.Where(img => img.FileName == fileName).FirstOrDefault();
            
            bool fileExists = (image2Replace != null);
            #endregion

            #region Check for Overwritte and rename
            pastedImage = null;
            string destFname = fileName;

            if (fileExists && !canOverwrite && !canRenameNew)
            {
                return DSWriteResultEnum.WRITE_RESULT_NEED_ABORT_ITERATION_OPERATION_CANECELLED;
            }

            if (fileExists)
            {
                destFname = this.GetNextRandName(fileName);
            }
            #endregion

            // Nothing is uploaded to the root: a message tells the user to paste into an album.
            if (FBContainer.IsRootContainer)
            {
                pastedImage = null; //cannot insert files on root folder. Just ignore
                message = FacebookDataSource.Properties.Resources.PasteImagesToRootContainer;
                messageGuid = new Guid("7df497a1-9313-4179-a857-ddaa80fa498a");
            }
            else
            {
                pastedImage = this.InsertNewImage(destinationContainer, binary2Paste, binarySize, destFname);
                // A failed upload (no connection, no id back) is reported and not cached.
                if (pastedImage == null)
                    return DSWriteResultEnum.WRITE_RESULT_IMPOSSIBLE_TO_WRITE;
                // Adding the new photo lets a later paste with the same name in this session be
                // detected as a clash without another Graph request.
                FBContainer.FileCache.Add(pastedImage); //a: to speedup operation, b:because the same dispName can be used while class is alive thus updating container like this
            }



            return DSWriteResultEnum.WRITE_RESULT_WRITE_OK;
        }

        public override IList<string> GetAcceptedPasteExtensions()
        {
            return FileFormatManager.AllBuiltInSupportedExtWLD();
        }

        /// <summary>
        /// Uploads the first usedLength bytes and re-reads the created photo from Graph so the
        /// returned image has the same fields as listed photos. Returns null for non-Facebook
        /// containers, without a client, or when no post id comes back.
        /// </summary>
        private Image InsertNewImage(Container container, Byte[] data2PasteBuffer, int usedLength, string fileName)
        {
            FacebookContainer fbContainer = container as FacebookContainer;
            if (fbContainer == null)
                return null;

            var fb = this.FacebookClient;
            if (fb == null)
                return null;

            // The incoming buffer may be larger than the payload; copying exactly usedLength bytes
            // keeps trailing bytes out of the upload.
            var bufForQty = new byte[usedLength];//Canno' work with a more global buffer
            System.Array.Copy(data2PasteBuffer, bufForQty, usedLength);


            string postId = this.Upload(fbContainer.IsRootContainer ? null : fbContainer.AlbumID,
                                                    fileName,
                                                    bufForQty);

            if (postId != null)
            {
                var photoProps = fb.Get(postId);
                return GetSingleImageFromFacebook(photoProps as IDictionary<string, object>, fbContainer);
            }
            return null;
        }


        /// <summary>
        /// Posts the bytes as a multipart photo to the album, or to "me/photos" when albumID is
        /// null, with the file name as the caption. Returns the new object's id, or null when the
        /// response is not a dictionary.
        /// </summary>
        private string Upload(string albumID, string fileName, byte[] binary)
        {
            var fb = this.FacebookClient;
            if (fb == null)
                return null;

            // The content type is derived from the file name's extension, so a renamed destination
            // name must keep its extension.
            var mime = FileFormatManager.GetMIME(fileName);

            FacebookMediaObject mediaObject = new FacebookMediaObject
                                                                {
                                                                    FileName = fileName,
                                                                    ContentType = mime
                                                                };

            // Upload stream to photos
            mediaObject.SetValue(binary);

            // Upload photo and caption to Facebook
            var parameters = new Dictionary<string, object>();
            parameters.Add("message", fileName);
            parameters.Add("image", mediaObject);

            var result = fb.Post("/" + (albumID == null ? "me" : albumID) + @"/photos", parameters);



            var dic = result as IDictionary<string, object>;
            if (dic != null)
            {
                return dic["id"] as string;
            }

            return null;


        }

        /// <summary>
        /// Downloads the image into the caller's buffer. The URL is chosen only by the image's own
        /// IsFullSizeOriginal flag, unlike GetImageBinaryStream, which also honours
        /// DownloadOriginalsByDefault. Non-Facebook images give a null buffer and zero bytes.
        /// </summary>
        public override void GetFileBinary(Image image, ref byte[] buffer, out int readBytesCount)
        {
            buffer = null;
            readBytesCount = 0;

            FacebookImage fbImage = image as FacebookImage;
            if (fbImage == null)
            {
                return;
            }


            string URL2Use = null;

            if (!image.IsFullSizeOriginal)
            {
                URL2Use = fbImage.NormalImageURL;
            }
            else
            {
                URL2Use = fbImage.FullImageURL;
            }

            MemoryStream memStream = this.GetNetworkBinaryStream(URL2Use, image.FileModifiedDate, null);
            // GetBuffer may be longer than the data, so callers must use readBytesCount, taken
            // from the stream's Length, as the valid length.
            buffer = memStream.GetBuffer(); //we'll use always the whole memory buffer. If the stream was limited to a number of bytes no problem too.
            readBytesCount = (int)memStream.Length;
        }

        /// <summary>
        /// Exactly one out array is filled: containers for user folders and friends hubs, files for
        /// albums. The other stays null, and both stay null for non-Facebook containers.
        /// </summary>
        public override void GetSubCntsAndFiles(Container inputContainer, out Container[] containers, out Image[] files)
        {
            files = null; containers = null;

            FacebookContainer facebookCnt = inputContainer as FacebookContainer;
            if (facebookCnt == null)
                return;

            if (facebookCnt.FolderType != FacebookCntTypeEnum.Gallery)
            {
                containers = this.GetSubContainers(inputContainer, false).ToArray(); //Return cotainers but no "virtual containers" files that represent galleries.
            }
            else
            {
                files = this.GetContainerFiles(inputContainer).ToArray();
            }
        }




        //special 
        public override void DeleteContainer(Container cnt2Delete)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.DeletionNotAllowed + ". " + FacebookDataSource.Properties.Resources.UseWebinterface);
        }

        public override void DeleteFile(Image image)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.DeletionNotAllowed + ". " + FacebookDataSource.Properties.Resources.UseWebinterface);
        }

        /// <summary>
        /// Creates an album under the logged-in user and returns its Graph id, or null without a
        /// client.
        /// </summary>
        private string CreateAlbum(string albumName)
        {
            var fb = this.FacebookClient;
            if (fb == null)
                return null;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("name", albumName);

            // Can also specify "privacy" : e.g. "{ value: 'EVERYONE' }"

            // Create album
            JsonObject result = fb.Post("/me/albums", parameters) as JsonObject;
            return result["id"] as string;
        }

        /// <summary>
        /// The parent only supplies the hierarchy path; the album is always created for the
        /// logged-in user via CreateAlbum, then read back with one more Graph call to get its name
        /// and link.
        /// </summary>
        public override Container CreateContainer(Container parentContainer, string newContainerName)
        {
            var fb = this.FacebookClient;
            if (fb == null)
                return null;

            var newAlbumId = this.CreateAlbum(newContainerName);

            JsonObject result = (JsonObject)fb.Get(string.Format("/{0}", newAlbumId));

            string id = result["id"] as string;
            string name = result["name"] as string;
            string URL = result["link"] as string;

            FacebookContainer iContainerUserGallery = new FacebookContainer(name,
                                                                            parentContainer.HierarchyFullPathHashed)
                                                      {
                                                          AbsoluteLocation = URL,
                                                          iDataSource = this,
                                                          IsRootContainer = false,
                                                          FolderType = FacebookCntTypeEnum.Gallery,
                                                          AlbumID = id,
                                                          ContainerOwnerUserId = this.FacebookRootUserId
                                                      };

            return iContainerUserGallery;
        }

        public override string GetGUIDString()
        {
            return GUID_ID_STRING;
        }

        public override System.IO.Stream GetImageBinaryStream4W(Melralor.Public.FileDomain.Image image)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.ChangeImageContentsNotAllowed + ". " + FacebookDataSource.Properties.Resources.UseWebinterface);
        }

        /// <summary>
        /// Uses the full-size URL when either the image or the data source asks for originals.
        /// Download errors are attached to the image as warnings and null is returned instead of
        /// throwing.
        /// </summary>
        public override Stream GetImageBinaryStream(Image image, IProgressable iProgress)
        {
            FacebookImage fbImage = image as FacebookImage;
            if (fbImage == null)
                return null;

            string URL2Use = null;
            

            if (image.IsFullSizeOriginal || this.DownloadOriginalsByDefault)
            {
                URL2Use = fbImage.FullImageURL;
            }
            else
            {
                URL2Use = fbImage.NormalImageURL;
            }

            try
            {
                return this.GetNetworkBinaryStream(URL2Use, image.FileModifiedDate, iProgress);
            }
            catch (Exception exc)
            {
                image.AddErrorInfo(new Melralor.Public.Common.Error() { Exception = exc, ErrorSeverity = ErrorSeverity.Warning, });

                return null;
            }
        }

        /// <summary>
        /// Same error handling as GetImageBinaryStream: a failed thumbnail download becomes a
        /// warning on the image and a null stream.
        /// </summary>
        public override System.IO.Stream GetThumbnailBinaryStream(Melralor.Public.FileDomain.Image image)
        {
            FacebookImage fbImage = image as FacebookImage;
            if (fbImage == null)
                return null;

            try
            {
                return this.GetNetworkBinaryStream(fbImage.ThumbnailURL, fbImage.FileModifiedDate, null); //Get an allmost ensured valid URL image (Fackbook doesn't always compy with their own specs)
            }
            catch (Exception exc)
            {
                image.AddErrorInfo(new Melralor.Public.Common.Error() { Exception = exc, ErrorSeverity = ErrorSeverity.Warning, });

                return null;
            }
        }


        public override void RotateImage(Melralor.Public.FileDomain.Image image, System.Windows.Media.Imaging.Rotation rotation, bool flipH, bool flipV, int? currentEXIFRotationFlag)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.ImageRotationNotAllowed + ". " + FacebookDataSource.Properties.Resources.UseWebinterface);
        }

        public override void SaveChanges2RemoteFileWRecompress(Melralor.Public.ContainerDomain.Container container, Melralor.Public.FileDomain.Image image, Stream fileStream, string contentType, string fileName, MetadataEditViewModel metadataEditVM)
        {
            throw new NotSupportedException(FacebookDataSource.Properties.Resources.SavingChangesToFilesNotAllowed);
        }

        #endregion

        #region Embedded resources

        /// <summary>
        /// DO REIMPLEMTNT AS ITS
        /// </summary>
        /// <returns></returns>
        protected override System.Reflection.Assembly GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetExecutingAssembly();
        }


        #endregion


        /// <summary>
        /// No user-entered setup data needs checking, since credentials come from the interactive
        /// login.
        /// </summary>
        public override bool IsInputValid(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        public override string HumanReadableName
        {
            get
            {
                return "Facebook plugin";
            }
        }

        public override string HumanReadableShortDescr
        {
            get
            {
                return FacebookDataSource.Properties.Resources.PluginShortDescription;
            }
        }

        public override IPluginDefinitionGUI GetPluginSetupGUI()
        {
            return new FacebookDSGUI();
        }
        
        protected override string GetEmbeddedResourcePictogramPath()
        {
            return "FacebookDataSource.Pictogram.facebook_logo.png";
        }

        /// <summary>
        /// Creates the Facebook subfolders under the common container database store and settings
        /// store; an existing folder is left untouched.
        /// </summary>
        public static void AssureRequiredDirs()
        {
            string iContainerGalleriesPath = CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION + @"\Facebook";
            if (!Directory.Exists(iContainerGalleriesPath))
                Directory.CreateDirectory(iContainerGalleriesPath);

            string iSettingsLocaPathForGalleries = CommonDefs.COMMON_CONTAINER_SETTINGS_STORE_LOCATION + @"\Facebook";
            if (!Directory.Exists(iSettingsLocaPathForGalleries))
                Directory.CreateDirectory(iSettingsLocaPathForGalleries);

        }

        /// <summary>
        /// Keeps this plugin's database under a Facebook subfolder of the base location.
        /// </summary>
        protected override string GetDBGlobalRepositoryPath()
        {
            return base.GetDBGlobalRepositoryPath() + @"\Facebook";
        }

        protected override string GetSettingsGlobalRepositoryPath()
        {
            return base.GetSettingsGlobalRepositoryPath() + @"\Facebook";
        }


        #region IDataErrorInfo Members

        /// <summary>
        /// No object-level error is reported; validation runs per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Validates the two upload settings through the base IsValid_ helpers, which write a
        /// message into resultError. A null result means valid, and any other property name throws
        /// ArgumentException.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string resultError = null;
                switch (property)
                {
                    case "JpegCompressionLevel":
                        IsValid_JpegCompressionLevel(ref resultError);
                        break;
                    case "UploadLongerDimResPx":
                        IsValid_UploadLongerDimResPx(ref resultError);
                        break;
                    default:
                        throw new ArgumentException(
                            "Unrecognized property: " + property);
                }

                return resultError;
            }
        }

        #endregion
    }
}
