/*
 * Tests Settings by writing setup.ini in the test output folder and building a new Settings with
 * Activator for each check, so each read goes through the constructor. Tests check the identity
 * values, the failure flag when the file is missing or an entry is blank, and how each dependency
 * section is gathered.
 */
using System;
using System.IO;
using Xunit;

namespace JTToDocx
{
    /// <summary>
    /// Each test writes its own setup.ini where Settings looks for it and reads it through a fresh
    /// Settings; they share that one file, so they stay in one class and never run in parallel.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Every test starts from these three identity entries. It either appends sections or uses
        /// Replace to change one value.
        /// </summary>
        private const string App = "[App]\nAppStore=Store\nAppID=App-1\nExtensionID=Ext-1\n";

        private static readonly string iniPath = AppDomain.CurrentDomain.BaseDirectory + "setup.ini";

        /// <summary>
        /// Writes setup.ini, or deletes it when text is null, and reads it as Settings.Instance would.
        /// </summary>
        private static Settings Read(string text)
        {
            if (text == null)
            {
                File.Delete(SettingsTests.iniPath);
            }
            else
            {
                File.WriteAllText(SettingsTests.iniPath, text);
            }
            // nonPublic: true lets Activator call a non-public constructor, so this reads the file
            // afresh instead of returning the shared Instance.
            return (Settings)Activator.CreateInstance(typeof(Settings), nonPublic: true);
        }

        [Fact]
        public void AppIdentityIsRead()
        {
            Settings settings = SettingsTests.Read(App);

            Assert.False(settings.INIFailure);
            Assert.Equal("Store", settings.AppStore);
            Assert.Equal("App-1", settings.AppID);
            Assert.Equal("Ext-1", settings.ExtensionID);
        }

        [Fact]
        public void MissingFileOrEmptyEntrySetsINIFailure()
        {
            Settings missing = SettingsTests.Read(null);
            Assert.True(missing.INIFailure);
            // Joining the three values passes only if none of them holds any text after a failed
            // read.
            Assert.Equal(string.Empty, missing.AppStore + missing.AppID + missing.ExtensionID);
            Assert.Empty(missing.ViewerJSDepends);
            Assert.Empty(missing.CSSDepends);

            Settings empty = SettingsTests.Read(App.Replace("AppID=App-1", "AppID="));
            Assert.True(empty.INIFailure);
        }

        [Fact]
        public void ViewerJSDependsStopAtTheFirstGap()
        {
            // There is no Depends3, so reading stops after Depends2 and Depends4 is never reached.
            // b.js has no Type2, so its type is an empty string.
            Settings settings = SettingsTests.Read(App
                + "[Viewer JS Depends]\nDepends1=a.js\nType1=module\nDepends2=b.js\nDepends4=d.js\nType4=module\n");

            Assert.Equal(new[] { Tuple.Create("a.js", "module"), Tuple.Create("b.js", "") }, settings.ViewerJSDepends);
        }

        [Fact]
        public void OtherDependsAreReadInOrderWithoutType()
        {
            Settings settings = SettingsTests.Read(App
                + "[Framework JS Depends]\nDepends1=f1.js\nDepends2=f2.js\n"
                + "[Viewer Web Worker JS Depends]\nDepends1=w1.js\n"
                + "[CSS Depends]\nDepends1=c1.css\nDepends2=c2.css\n");

            Assert.Equal(new[] { Tuple.Create("f1.js", ""), Tuple.Create("f2.js", "") }, settings.FrameworkJSDepends);
            Assert.Equal(new[] { Tuple.Create("w1.js", "") }, settings.ViewerWebWorkerJSDepends);
            Assert.Equal(new[] { Tuple.Create("c1.css", ""), Tuple.Create("c2.css", "") }, settings.CSSDepends);
        }

        [Fact]
        public void LongValueIsCutTo254Characters()
        {
            // AppID becomes 300 'x' characters, and Settings keeps only the first 254 of them.
            Settings settings = SettingsTests.Read(App.Replace("App-1", new string('x', 300)));

            Assert.Equal(new string('x', 254), settings.AppID);
        }
    }
}
