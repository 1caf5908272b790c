/*
 * Keeps the preset list as XML in one isolated-storage file, /settings.xml. SavePresets serializes
 * a list into it, and DeletePresets opens it with FileMode.Create and closes it, leaving an empty
 * file. LoadPreset reads it back, returning null when the file is missing or cannot be
 * deserialized.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace Wobbulator
{
    public static class SaveLoad
    {
        public static void SavePresets(SynthSettingsList preset) 
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // FileMode.Create creates or truncates the file, so each save replaces the previous
            // list entirely.
            Stream stream = new IsolatedStorageFileStream("/settings.xml",
                                                            FileMode.Create, store);
            XmlSerializer serializer = new XmlSerializer(typeof(SynthSettingsList));
            serializer.Serialize(stream, preset);
            stream.Close();
        }

        public static void DeletePresets()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            Stream stream = new IsolatedStorageFileStream("/settings.xml",
                                                            FileMode.Create, store);
            stream.Close();
        }

        public static SynthSettingsList LoadPreset() 
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Nothing saved yet, as on a fresh install: there is no list to load.
            if (!store.FileExists("/settings.xml"))
            {
                return null;
            }
            Stream stream = new IsolatedStorageFileStream("/settings.xml",
                                                      FileMode.Open, store);

            XmlSerializer serializer = new XmlSerializer(typeof(SynthSettingsList));

            SynthSettingsList list = null;
            try
            {
                // An empty file, as DeletePresets leaves, throws here, and the catch turns that
                // into a null result.
                list = (SynthSettingsList)serializer.Deserialize(stream);
            }
            catch(Exception e)
            {
                Console.WriteLine("Could not open saved settings" + e.ToString());
            }
            // Reached after success or a caught failure, so the stream is closed either way.
            stream.Close();
            return list;
        }
    }

}
