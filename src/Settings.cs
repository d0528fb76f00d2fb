/*
 * Loads application settings from a setup.ini file beside the executable into a lazily created
 * single instance, using the Win32 GetPrivateProfileString call. The constructor reads the App
 * section's three identifiers, then four dependency sections, each into a list of (location, type)
 * pairs. INIFailure starts true and is cleared only when the file exists and all three identifiers
 * came back non-empty, so callers should check it before trusting the values. Every read goes
 * through ReadSetting, and only non-optional reads can set the failure flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;

namespace JTToDocx
{
    /// <summary>
    /// The constructor is private, so the only way to get settings is the Instance property, which
    /// reads the file once and caches the result.
    /// </summary>
    class Settings
    {
        /// <summary>
        /// The ini path is the application's base directory with setup.ini appended directly, so
        /// the file must sit next to the executable.
        /// </summary>
        private static string iniName = AppDomain.CurrentDomain.BaseDirectory + "setup.ini";
        private static string appSection = "App";
        private static string appStoreEntry = "AppStore";
        private static string appIdEntry = "AppID";
        private static string extensionIdEntry = "ExtensionID";

        private static string viewerJSDependsSection = "Viewer JS Depends";
		private static string frameworkJSDependsSection = "Framework JS Depends";
        private static string viewerWebWorkerJSDependsSection = "Viewer Web Worker JS Depends";
		private static string cssDependsSection = "CSS Depends";
		/// <summary>
		/// The key prefixes get a 1-based index appended, giving keys such as Depends1 and Type1.
		/// </summary>
		private static string dependsINITag = "Depends";
        private static string typeINITag = "Type";

        private IList<Tuple<string, string>> viewerJSDepends = new List<Tuple<string, string>>();
        private IList<Tuple<string, string>> frameworkJSDepends = new List<Tuple<string, string>>();
        private IList<Tuple<string, string>> viewerWebWorkerJSDepends = new List<Tuple<string, string>>();
        private IList<Tuple<string, string>> cssDepends = new List<Tuple<string, string>>();

        private String appStore = string.Empty;
        private String appID = string.Empty;
        private String extensionID = string.Empty;

        [DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Any read failures flagged earlier are overridden by the final check, so the outcome
        /// depends only on whether the file exists and the three App values are non-empty.
        /// </summary>
        private Settings()
        {
            INIFailure = true;
            // Check that the ini file exists
            if (File.Exists(Settings.iniName))
            {   // Retrieve settings from the ini file
                this.RetrieveSettings();
                if (!string.IsNullOrEmpty(AppStore) 
                    && !string.IsNullOrEmpty(AppID) 
                    && !string.IsNullOrEmpty(ExtensionID))
                {
                    INIFailure = false;
                }
            }
        }

        /// <summary>
        /// Gets Settings from the ini file
        /// </summary>
        private void RetrieveSettings()
        {
            AppStore = ReadSetting(appSection, appStoreEntry);
            AppID = ReadSetting(appSection, appIdEntry);
            ExtensionID = ReadSetting(appSection, extensionIdEntry);
            this.ReadDependencies();
        }

        /// <summary>
        /// Each section is read as consecutively numbered keys until the first missing or empty
        /// DependsN. A gap ends the list: if Depends2 is absent, Depends3 is never read.
        /// </summary>
        private void ReadDependencies()
        {
            //---------------- Viewer JS Depends
            IList<Tuple<string,string>> depends = new List<Tuple<string,string>>();
            int currentDepends = 1;
            bool readDepends = true;
            string location = string.Empty;

            while (readDepends == true)
            {
                // Reads are optional, so a missing dependency key ends the loop without marking
                // the ini as failed.
                location = ReadSetting(viewerJSDependsSection, (dependsINITag + currentDepends.ToString()), optional: true);
                if (location == string.Empty)
                {
                    readDepends = false;
                }
				// The type is read before checking location, including for the terminating index,
				// but it is stored only with a non-empty location. Example: Depends1=a.js,
				// Type1=module and no Depends2 give one pair (a.js, module); a missing TypeN
				// yields an empty type.
				string type = ReadSetting(viewerJSDependsSection, (typeINITag + currentDepends.ToString()), optional: true);
				if (!string.IsNullOrEmpty(location))
				{
					depends.Add(new Tuple<string, string>(
						location, type
					));
				}
                currentDepends++;
            }
            viewerJSDepends = depends;

            //---------------- Framework JS Depends
            readDepends = true;
            currentDepends = 1;
            depends = new List<Tuple<string,string>>();
            while (readDepends == true)
            {
                location = ReadSetting(frameworkJSDependsSection, (dependsINITag + currentDepends.ToString()), optional: true);
                if (location == string.Empty)
                {
                    readDepends = false;
                }
                else
                {
                    // Unlike the viewer section, these sections read no TypeN key, so the second
                    // item is always an empty string.
                    depends.Add(new Tuple<string,string>(location, ""));
                }
                currentDepends++;
            }
            frameworkJSDepends = depends;

            //---------------- Viewer Web Worker JS Depends
            depends = new List<Tuple<string,string>>();
            readDepends = true;
            currentDepends = 1;
            while (readDepends == true)
            {
                location = ReadSetting(viewerWebWorkerJSDependsSection, (dependsINITag + currentDepends.ToString()), optional: true);
                if (location == string.Empty)
                {
                    readDepends = false;
                }
                else
                {
                    depends.Add(new Tuple<string, string>(location, ""));
                }
                currentDepends++;
            }
            viewerWebWorkerJSDepends = depends;

            //---------------- CSS Depends
            readDepends = true;
            currentDepends = 1;
            depends = new List<Tuple<string,string>>();
            while (readDepends == true)
            {
                location = ReadSetting(cssDependsSection, (dependsINITag + currentDepends.ToString()), optional: true);
                if (location == string.Empty)
                {
                    readDepends = false;
                }
                else
                {
                    depends.Add(new Tuple<string,string>(location,""));
                }
                currentDepends++;
            }
            // Each list is replaced with a newly built one rather than appended to.
            CSSDepends = depends;
        }
        /// <summary>
        /// When a values list is given, non-empty results are also appended to it; callers in this
        /// class pass none.
        /// </summary>
        private string ReadSetting(string section, string key, IList<string> values = null, bool optional=false)
        {
            StringBuilder retVal = new StringBuilder(255);
            // The empty default means a missing key, section or file yields an empty string and a
            // return count of 0. The 255-character buffer truncates longer values to what fits.
            int result = GetPrivateProfileString(section, key, string.Empty, retVal, 255, Settings.iniName);

            // If error in Reading ini file, indicate
            if (result <= 0 && !optional)
            {
                INIFailure = true;
            }
			// Only non-optional reads set INIFailure on a zero count, and nothing here resets it
			// to false.
			if (values != null && !string.IsNullOrEmpty(retVal.ToString()))
			{
				values.Add(retVal.ToString());
			}
			return retVal.ToString();
        }


        /// <summary>
        /// The instance is built on first access and reused afterwards, so the file is read once
        /// per process and later edits to it are not picked up.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }

        private static Settings instance;

        public IList<Tuple<string, string>> ViewerJSDepends
        {
            get { return this.viewerJSDepends; }
            private set { viewerJSDepends = value; }
        }

        public IList<Tuple<string, string>> FrameworkJSDepends
        {
            get { return this.frameworkJSDepends; }
            private set { frameworkJSDepends = value; }
        }

        public IList<Tuple<string, string>> ViewerWebWorkerJSDepends
        {
            get { return this.viewerWebWorkerJSDepends; }
            private set { viewerWebWorkerJSDepends = value; }
        }

        public IList<Tuple<string, string>> CSSDepends
        {
            get { return this.cssDepends; }
            private set { cssDepends = value; }
        }

        internal string AppStore
        {
            get { return appStore; }
            private set { appStore = value; }
        }
        /// <summary>
        /// This is publicly settable within the assembly, unlike the other properties, so code
        /// elsewhere in the assembly can change the failure state after loading.
        /// </summary>
        internal bool INIFailure { get; set; }

        internal string AppID
        {
            get { return appID; }
            private set { appID = value; }
        }

        internal string ExtensionID
        {
            get { return extensionID; }
            private set { extensionID = value; }
        }
    }
}
