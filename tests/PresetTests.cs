/*
 * Exercises preset storage and the in-memory preset list: saving a list to the isolated store and
 * loading it back, stepping through and editing a SynthSettingsList, and which fields
 * SynthSettings.Equals compares. xUnit builds a new instance for each test, so the constructor
 * snapshots /settings.xml and Dispose puts it back, which lets tests delete and overwrite the file
 * freely. These tests run one at a time because of the assembly-wide switch in SynthTests.cs.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Xunit;

namespace Wobbulator.Tests
{
    /// <summary>Each test leaves the isolated store's /settings.xml as it found it.</summary>
    public class PresetTests : IDisposable
    {
        private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        /// <summary>
        /// Null when no settings file existed before the test; Dispose reads that as a signal to
        /// delete whatever the test wrote.
        /// </summary>
        private readonly byte[] saved;

        public PresetTests()
        {
            if (store.FileExists("/settings.xml"))
            {
                using (Stream stream = store.OpenFile("/settings.xml", FileMode.Open))
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    saved = copy.ToArray();
                }
            }
        }

        public void Dispose()
        {
            if (saved == null)
            {
                store.DeleteFile("/settings.xml");
                return;
            }
            // FileMode.Create truncates, so a shorter saved file leaves no trailing bytes from the
            // test's longer one.
            using (Stream stream = store.OpenFile("/settings.xml", FileMode.Create))
            {
                stream.Write(saved, 0, saved.Length);
            }
        }

        [Fact]
        public void LoadPresetGivesNullWhenNothingIsSaved()
        {
            // The file is removed directly first, so the first null comes from a missing file; the
            // second check shows DeletePresets also leaves nothing loadable.
            if (store.FileExists("/settings.xml"))
            {
                store.DeleteFile("/settings.xml");
            }
            Assert.Null(SaveLoad.LoadPreset());
            SaveLoad.DeletePresets();
            Assert.Null(SaveLoad.LoadPreset());
        }

        [Fact]
        public void AppliedPresetIsLoadedAtNextLaunch()
        {
            // As the settings page's Apply does with its edited copy.
            SynthSettings edited = new SynthSettings(new SynthSettings());
            edited.name = "Mine";
            edited.volume = 7;
            edited.doSine = false;
            edited.tremDepth = 3;
            edited.doTremolo = false;
            SynthSettingsList list = new SynthSettingsList();
            list.AddPreset(edited);
            SaveLoad.DeletePresets();
            SaveLoad.SavePresets(list);

            SynthSettings loaded = SaveLoad.LoadPreset().GetInitialPreset();
            // Equals skips volume and doTremolo, so those two are checked separately.
            Assert.True(edited.Equals(loaded));
            Assert.Equal(7, loaded.volume);
            Assert.False(loaded.doTremolo);
        }

        private static SynthSettings Preset(string name, double volume)
        {
            SynthSettings preset = new SynthSettings();
            preset.name = name;
            preset.volume = volume;
            return preset;
        }

        [Fact]
        public void PresetListStopsAtItsEnds()
        {
            SynthSettingsList list = new SynthSettingsList();
            Assert.Null(list.GetInitialPreset());
            list.AddPreset(Preset("one", 1));
            list.AddPreset(Preset("two", 2));
            list.AddPreset(Preset("three", 3));

            // Once the last preset is reached, NextSetting keeps returning it, and PrevSetting
            // likewise stops at the first.
            Assert.Equal("three", list.NextSetting().name);
            Assert.Equal("three", list.NextSetting().name);
            Assert.Equal("two", list.PrevSetting().name);
            Assert.Equal("one", list.PrevSetting().name);
            Assert.Equal("one", list.PrevSetting().name);

            // Overwrite and delete find the preset by name: the volumes passed here differ from
            // the stored ones, yet "three" is replaced in place at index 2 and "two" is removed.
            list.OverwritePreset(Preset("three", 9));
            Assert.Equal(9, list.settingsList[2].volume);
            Assert.Equal(3, list.settingsList.Count);

            Assert.Equal("one", list.DeletePreset(Preset("two", 0)).name);
            Assert.Equal(new[] { "one", "three" }, list.settingsList.ConvertAll(p => p.name));
            Assert.Equal("three", list.NextSetting().name);
            // Deleting the first preset gives the new first one.
            Assert.Equal("three", list.DeletePreset(Preset("one", 0)).name);
            // Deleting the only remaining preset leaves nothing to return.
            Assert.Null(list.DeletePreset(Preset("three", 0)));
        }

        [Fact]
        public void SettingsEqualityIgnoresVolumeFreqFilterAndTremoloSwitches()
        {
            SynthSettings preset = Preset("one", 1);
            SynthSettings copy = new SynthSettings(preset);
            copy.volume = 5;
            copy.freq = 440;
            copy.doFilter = copy.doTremolo = false;
            // Volume, freq, doFilter and doTremolo all differ here and the two still compare
            // equal; tremGap is one field that does count.
            Assert.True(preset.Equals(copy));
            copy.tremGap = 3;
            Assert.False(preset.Equals(copy));
            Assert.False(preset.Equals(null));
        }
    }
}
