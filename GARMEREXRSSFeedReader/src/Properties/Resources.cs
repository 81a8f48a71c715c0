/*
 * Serves localized strings from one embedded resource table through static read-only properties.
 * Each property looks up its own key through a single ResourceManager that is created lazily,
 * passing the culture held in Culture. Setting Culture therefore changes the language of every
 * later lookup, while leaving it null lets ResourceManager use the current thread's UI culture. A
 * property returns null when its key is found neither in the chosen culture nor in any fallback.
 */
namespace GARMEREX.RSSFeedReader.Properties {
    /// <summary>
    /// Strongly typed access to the string table embedded under
    /// "GARMEREX.RSSFeedReader.Properties.Resources"; renaming that resource breaks every property
    /// below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Shared by every string property and created on the first read of ResourceManager.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null until assigned, which makes each lookup follow the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // There is no lock here, so racing threads may each build a manager and the last
                // assignment wins. Every instance reads the same embedded table.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name, or every lookup
                    // throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARMEREX.RSSFeedReader.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so a new culture applies process-wide to every property read
            // afterwards.
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddChannelError {
            get {
                // The string is fetched again on each read and never cached here, so a Culture
                // change shows on the next access.
                return ResourceManager.GetString("AddChannelError", resourceCulture);
            }
        }
        
        internal static string AddFeedIsEmpty {
            get {
                return ResourceManager.GetString("AddFeedIsEmpty", resourceCulture);
            }
        }
        
        internal static string AddRSSFeedTitle {
            get {
                return ResourceManager.GetString("AddRSSFeedTitle", resourceCulture);
            }
        }
        
        internal static string ConfirmDelete {
            get {
                return ResourceManager.GetString("ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same per-call lookup as the other properties; only the key differs.
        /// </summary>
        internal static string ConfirmDeleteAllChannelFeeds {
            get {
                return ResourceManager.GetString("ConfirmDeleteAllChannelFeeds", resourceCulture);
            }
        }
        
        internal static string ExportSettingsDefaultFileName {
            get {
                return ResourceManager.GetString("ExportSettingsDefaultFileName", resourceCulture);
            }
        }
        
        internal static string ExportSettingsDialogTitle {
            get {
                return ResourceManager.GetString("ExportSettingsDialogTitle", resourceCulture);
            }
        }
        
        internal static string ExportSettingsError {
            get {
                return ResourceManager.GetString("ExportSettingsError", resourceCulture);
            }
        }
        
        internal static string ExportSettingsSuccessful {
            get {
                return ResourceManager.GetString("ExportSettingsSuccessful", resourceCulture);
            }
        }
        
        internal static string ImportSettingsDialogTitle {
            get {
                return ResourceManager.GetString("ImportSettingsDialogTitle", resourceCulture);
            }
        }
        
        internal static string ImportSettingsError {
            get {
                return ResourceManager.GetString("ImportSettingsError", resourceCulture);
            }
        }
        
        internal static string ReloadingFeeds {
            get {
                return ResourceManager.GetString("ReloadingFeeds", resourceCulture);
            }
        }
        
        internal static string ReloadItemFeedsError {
            get {
                return ResourceManager.GetString("ReloadItemFeedsError", resourceCulture);
            }
        }
        
        /// <summary>
        /// ResourceManager matches keys case-sensitively by default, so each key string must match
        /// its resource entry exactly.
        /// </summary>
        internal static string XmlExtension {
            get {
                return ResourceManager.GetString("XmlExtension", resourceCulture);
            }
        }
        
        internal static string XmlFiles {
            get {
                return ResourceManager.GetString("XmlFiles", resourceCulture);
            }
        }
    }
}
