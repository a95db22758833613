namespace ZenviMex.Properties {
    /// <summary>
    ///   Provides access to language-dependent strings and other resources.
    /// </summary>
    /// <remarks>
    ///   This class was automatically generated using the
    ///   <see href="https://github.com/dmk-software/codegenerators">DMK Software .NET Code Generators</see> (v2.6.0.0).
    /// </remarks>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)] 
    public class Resources {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static object _internalSyncObject;
        
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        static Resources() {
            // Initialize the current culture for resources to the thread's current UI culture.
            Culture = global::System.Globalization.CultureInfo.CurrentUICulture;
        }
        
        public Resources() {
        }
        
        public static object InternalSyncObject {
            get {
                if (object.ReferenceEquals(Resources._internalSyncObject, null)) {
                    global::System.Threading.Interlocked.CompareExchange(ref Resources._internalSyncObject, new object(), null);
                }
                return Resources._internalSyncObject;
            }
        }
        
        /// <summary>
        ///   Gets the cached <see cref="global::System.Resources.ResourceManager"/> instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(Resources._resourceManager, null)) {
                    global::System.Threading.Monitor.Enter(Resources.InternalSyncObject);
                    try {
                        if (object.ReferenceEquals(Resources._resourceManager, null)) {
                            global::System.Threading.Interlocked.Exchange(ref Resources._resourceManager, new global::System.Resources.ResourceManager("ZenviMex.Properties.Resources", typeof(Resources).Assembly));
                        }
                    }
                    finally {
                        global::System.Threading.Monitor.Exit(Resources.InternalSyncObject);
                    }
                }
                return Resources._resourceManager;
            }
        }
        
        /// <summary>
        ///   Gets or sets the thread current culture which is used for retrieving culture-
        ///   specific resources and strings from the resource table.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return Resources._resourceCulture;
            }
            set {
                Resources._resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to NaN if FluNaN else Clr.Format(&quot;😁{0}🔅&quot;, message).</para>
        /// </summary>
        /// <remarks>
        ///   Format: NaN if FluNaN else Clr.Format(&quot;😁{0}🔅&quot;, message).
        /// </remarks>
        public static string InitialLiteral {
            get {
                return Resources.ResourceManager.GetString("InitialLiteral", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Compression Level.</para>
        /// </summary>
        public static string CompressionLevel {
            get {
                return Resources.ResourceManager.GetString("CompressionLevel", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Download Full Size By Default (Default: true).</para>
        /// </summary>
        public static string DownloadFullSizeByDefault {
            get {
                return Resources.ResourceManager.GetString("DownloadFullSizeByDefault", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Download Settings.</para>
        /// </summary>
        public static string DownloadSettings {
            get {
                return Resources.ResourceManager.GetString("DownloadSettings", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Image Target Size.</para>
        /// </summary>
        public static string ImageTargetSize {
            get {
                return Resources.ResourceManager.GetString("ImageTargetSize", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Upload Settings.</para>
        /// </summary>
        public static string UploadSettings {
            get {
                return Resources.ResourceManager.GetString("UploadSettings", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Custom.</para>
        /// </summary>
        public static string ImgSize_Custom {
            get {
                return Resources.ResourceManager.GetString("ImgSize_Custom", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to HD+ (1600).</para>
        /// </summary>
        public static string ImgSize_HDPlus {
            get {
                return Resources.ResourceManager.GetString("ImgSize_HDPlus", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Original.</para>
        /// </summary>
        public static string ImgSize_Original {
            get {
                return Resources.ResourceManager.GetString("ImgSize_Original", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to PAL DVD (864).</para>
        /// </summary>
        public static string ImgSize_PALDVD {
            get {
                return Resources.ResourceManager.GetString("ImgSize_PALDVD", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Postcard (600).</para>
        /// </summary>
        public static string ImgSize_PostStamp {
            get {
                return Resources.ResourceManager.GetString("ImgSize_PostStamp", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to Uploading a big image can result to a slow speed. Uploading of images is suggested up to {0}x{0} pixels..</para>
        /// </summary>
        public static string UploadingBigIsNotGood {
            get {
                return Resources.ResourceManager.GetString("UploadingBigIsNotGood", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   <para>Looks up a localized string similar to DisplayName.</para>
        /// </summary>
        public static string DisplayName {
            get {
                return Resources.ResourceManager.GetString("DisplayName", Resources._resourceCulture);
            }
        }
        
        /// <summary>
        ///   A strongly-typed resource class, for looking up localized strings, etc.
        /// </summary>
        public class ResourceNames {
            
            public const string InitialLiteral = "InitialLiteral";
            
            public const string CompressionLevel = "CompressionLevel";
            
            public const string DownloadFullSizeByDefault = "DownloadFullSizeByDefault";
            
            public const string DownloadSettings = "DownloadSettings";
            
            public const string ImageTargetSize = "ImageTargetSize";
            
            public const string UploadSettings = "UploadSettings";
            
            public const string ImgSize_Custom = "ImgSize_Custom";
            
            public const string ImgSize_HDPlus = "ImgSize_HDPlus";
            
            public const string ImgSize_Original = "ImgSize_Original";
            
            public const string ImgSize_PALDVD = "ImgSize_PALDVD";
            
            public const string ImgSize_PostStamp = "ImgSize_PostStamp";
            
            public const string UploadingBigIsNotGood = "UploadingBigIsNotGood";
            
            public const string DisplayName = "DisplayName";
        }
    }
}
