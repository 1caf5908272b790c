/*
 * Settings page whose controls all bind to one SynthSettings built from App.currentSetting. Apply
 * saves that object as the only stored preset, makes it the current setting and navigates back,
 * while Cancel only navigates back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace Wobbulator
{
    public partial class PanoramaPage1 : PhoneApplicationPage
    {
        private SynthSettings newSetting { get; set; }

        public PanoramaPage1()
        {
            InitializeComponent();
            newSetting = new SynthSettings(App.currentSetting);
            ApplyDataContext();
        }

        private void ApplyDataContext()
        {
            // Chained assignment gives every listed control the same data context, so each binding
            // reads and writes newSetting.
            volumeSlider.DataContext
              = minFreqSlider.DataContext
              = doSineCheckbox.DataContext
              = doSquareCheckbox.DataContext
              = vibRateSlider.DataContext
              = vibDepthSlider.DataContext
              = filterResSlider.DataContext
              = filterCutoffSlider.DataContext
              = filterSweepSlider.DataContext
              = tremMinRateSlider.DataContext
              = tremDepthSlider.DataContext
              = tremGapSlider.DataContext
              = newSetting;
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh list means earlier presets are dropped and storage ends up holding just this
            // one setting.
            App.settings = new SynthSettingsList();
            App.settings.AddPreset(newSetting);
            SaveLoad.DeletePresets();
            SaveLoad.SavePresets(App.settings);
            App.currentSetting = newSetting;
            NavigationService.GoBack();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
