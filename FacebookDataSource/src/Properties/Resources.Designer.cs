namespace FacebookDataSource.Properties {
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static object _internalSyncObject;
        
        private static global::System.Globalization.CultureInfo _resourceCulture;

        public static object InternalSyncObject
        {
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return Resources._internalSyncObject;
            }
        }
        
        static Resources() {
            // This class was auto-generated with the StronglyTypedResourceBuilderEx
            // class via a tool like ResGen or Visual Studio. To add or remove a member, edit
            // your .ResX file then rerun ResGen with the /str option, or rebuild your
            // VS project.
            Culture = global::System.Globalization.CultureInfo.CurrentUICulture;
        }
        
        public Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    System.Threading.Monitor.Enter(Resources.InternalSyncObject);
                    try {
                        if (object.ReferenceEquals(_resourceManager, null)) {
                            System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("FacebookDataSource.Properties.Resources", typeof(Resources).Assembly));
                        }
                    } finally {
                        System.Threading.Monitor.Exit(Resources.InternalSyncObject);
                    }
                }
                return Resources._resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Connect to facebook...&gt;.
        /// </summary>
        public static string InitialLiteral {
            get {
                return ResourceManager.GetString("InitialLiteral", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot authenticate against Facebook service.
        /// </summary>
        public static string CannotAuthenticateAgainstFB {
            get {
                return ResourceManager.GetString("CannotAuthenticateAgainstFB", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot nest containers in containers.
        /// </summary>
        public static string CannotNestContainers {
            get {
                return ResourceManager.GetString("CannotNestContainers", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot paste image(s) to someone else then yourself.
        /// </summary>
        public static string CannotPasteToSomeoneElse {
            get {
                return ResourceManager.GetString("CannotPasteToSomeoneElse", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changing the image contents is not allowed.
        /// </summary>
        public static string ChangeImageContentsNotAllowed {
            get {
                return ResourceManager.GetString("ChangeImageContentsNotAllowed", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deletion is not supported by this doc doc.
        /// </summary>
        public static string DeletionNotAllowed {
            get {
                return ResourceManager.GetString("DeletionNotAllowed", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Friends on Facebook&gt;.
        /// </summary>
        public static string FacebookFriends {
            get {
                return ResourceManager.GetString("FacebookFriends", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to connect.
        /// </summary>
        public static string FailedToConnect {
            get {
                return ResourceManager.GetString("FailedToConnect", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Galleries&gt;.
        /// </summary>
        public static string Galleries {
            get {
                return ResourceManager.GetString("Galleries", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image rotation is not allowed.
        /// </summary>
        public static string ImageRotationNotAllowed {
            get {
                return ResourceManager.GetString("ImageRotationNotAllowed", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can only paste images to the root container.
        /// </summary>
        public static string PasteImagesToRootContainer {
            get {
                return ResourceManager.GetString("PasteImagesToRootContainer", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provides access to albums and photos on a user&apos;s Facebook wall.
        /// </summary>
        public static string PluginShortDescription {
            get {
                return ResourceManager.GetString("PluginShortDescription", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember me on this computer.
        /// </summary>
        public static string RememberMe {
            get {
                return ResourceManager.GetString("RememberMe", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renaming/moving is not supported.
        /// </summary>
        public static string RenameMoveNotSup {
            get {
                return ResourceManager.GetString("RenameMoveNotSup", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving changes to files is not allowed.
        /// </summary>
        public static string SavingChangesToFilesNotAllowed {
            get {
                return ResourceManager.GetString("SavingChangesToFilesNotAllowed", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All other functions can be found on the Melralor web interface for Facebook.
        /// </summary>
        public static string UseWebinterface {
            get {
                return ResourceManager.GetString("UseWebinterface", _resourceCulture);
            }
        }
        
        public class ResourceNames {
            public const string InitialLiteral = "InitialLiteral";
            
            public const string CannotAuthenticateAgainstFB = "CannotAuthenticateAgainstFB";
            
            public const string CannotNestContainers = "CannotNestContainers";
            
            public const string CannotPasteToSomeoneElse = "CannotPasteToSomeoneElse";
            
            public const string ChangeImageContentsNotAllowed = "ChangeImageContentsNotAllowed";
            
            public const string DeletionNotAllowed = "DeletionNotAllowed";
            
            public const string FacebookFriends = "FacebookFriends";
            
            public const string FailedToConnect = "FailedToConnect";
            
            public const string Galleries = "Galleries";
            
            public const string ImageRotationNotAllowed = "ImageRotationNotAllowed";
            
            public const string PasteImagesToRootContainer = "PasteImagesToRootContainer";
            
            public const string PluginShortDescription = "PluginShortDescription";
            
            public const string RememberMe = "RememberMe";
            
            public const string RenameMoveNotSup = "RenameMoveNotSup";
            
            public const string SavingChangesToFilesNotAllowed = "SavingChangesToFilesNotAllowed";
            
            public const string UseWebinterface = "UseWebinterface";
        }
    }
}
