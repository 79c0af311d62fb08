/*
 * Holds launcher settings as XML, read by Load and written by Save with XmlSerializer. Both
 * compare the reserialized settings with a static snapshot of the last content loaded or saved, so
 * Load reports whether anything changed and Save skips writes when nothing did. The file name and
 * snapshot are static and shared by all instances, and Save writes to the path given to the last
 * Load.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using MelsaRa.Shared.Lib.Base.FileEx;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    [XmlRoot("Settings", Namespace = "https://www.vendor.example")]
    public class Settings
    {
        #region Enums

        public enum LaunchChoiceEnum
        {
            Classic = 0,
            Modern = 1
        }

        #endregion Enums

        #region Static Members

        static string Filename = string.Empty;
        /// <summary>
        /// Null until the first successful Load or Save.
        /// </summary>
        static string LastSettingsContentLoaded = null;

        #endregion Static Members

        public bool AppLogEnabled { get; set; } = true;

        /// <summary>
        /// Never read from or written to the file, so a loaded instance always has 100 here.
        /// </summary>
        [XmlIgnore]
        public int AppLogLevel { get; set; } = 100;

        #region Properties

        public string Language { get; set; } = string.Empty;

        public bool RememberChoice { get; set; }

        public LaunchChoiceEnum LaunchChoice { get; set; }

        #endregion Properties

        #region Static Methods

        /// <summary>
        /// Returns true and replaces settings when the content differs from the snapshot, false
        /// when it matches, and null when the file could not be read, leaving settings untouched in
        /// both other cases.
        /// </summary>
        public static bool? Load(string filename, ref Settings settings)
        {
            Filename = filename;

            try
            {
                Internals.Log?.Debug("Loading settings from {0}", Filename);

                if (LockedFile.WaitForFileToRead(Filename))
                {
                    using (var fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var serializer = new XmlSerializer(typeof(Settings));
                        var modelSettings = serializer.Deserialize(fileStream) as Settings;

                        if (modelSettings != null)
                        {
                            var thisSerialized = SerializeObject(modelSettings);

                            // Comparing the reserialized form ignores layout differences in the
                            // file itself, and the ignore-case flag treats values differing only
                            // in case as unchanged.
                            if ((LastSettingsContentLoaded != null) && (String.Compare(LastSettingsContentLoaded, thisSerialized, true) == 0))
                                return false;    // no changes

                            LastSettingsContentLoaded = thisSerialized;

                            settings = modelSettings;

                            return true; // changed
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as malformed XML, is logged as not found and ends in null.
                Internals.Log?.Debug("{0} not found - no settings used.", Filename);
            }

            return null;    // null=no settings used
        }

        public void Save()
        {
            // leave empty, if there were no changes...
            var thisSerialized = SerializeObject(this);

            // A null snapshot never compares equal to the serialized text, so the first Save
            // before any Load always writes.
            if (String.Compare(thisSerialized, LastSettingsContentLoaded, true) == 0)
            {
                Internals.Log?.Debug("Settings did not change, so no saving required.");

                return;
            }

            Internals.Log?.Debug("Saving settings to {0}", Filename);

            using (var fileStream = LockedFile.CreateTextFile(Filename))
            {
                var serializer = new XmlSerializer(typeof(Settings));
                serializer.Serialize(fileStream, this);

                // Updating the snapshot makes a second Save without edits, or a Load of the same
                // file, see no change.
                LastSettingsContentLoaded = SerializeObject(this);
            }
        }

        #endregion Static Methods

        #region private memmbers
        private static string SerializeObject(Settings toSerialize)
        {
            XmlSerializer serializer = new XmlSerializer(toSerialize.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, toSerialize);

                return textWriter.ToString();
            }
        }
        #endregion

        }
}
