using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Wobbulator;
using System.Windows.Navigation;

namespace Wobbulator
{
    public partial class App : Application
    {
        private bool phoneApplicationInitialized = false;
        /// <summary>
        /// Shared by all pages; MainPage reads currentSetting whenever it loads.
        /// </summary>
        public static SynthSettings currentSetting { get; set; }
        public static SynthSettingsList settings { get; set; }
        public PhoneApplicationFrame RootFrame { get; private set; }
        // Constructor
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Standard Silverlight initialization
            InitializeComponent();
            // Phone-specific initialization
            InitializePhoneApplication();
            // XNA audio needs FrameworkDispatcher ticked regularly; this lifetime object does so
            // every 25 ms.
            ApplicationLifetimeObjects.Add(new XNAAsyncDispatcher(TimeSpan.FromMilliseconds(25)));
            // Must run after the dispatcher is registered and before any page builds a Synth from
            // currentSetting.
            currentSetting = GetInitialSetting();
        }
        /// <summary>
        /// Loads saved presets and returns the first one; when nothing is saved, the list is
        /// replaced with an empty one.
        /// </summary>
        private SynthSettings GetInitialSetting()
        {
            settings = SaveLoad.LoadPreset();
            // A loaded but empty list is also replaced, and a fresh default preset is returned
            // that is not added to the list.
            if (settings == null || settings.GetInitialPreset() == null)
            {
                settings = new SynthSettingsList();
                return new SynthSettings();
            }
            return settings.GetInitialPreset();

        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }


        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Navigation failures are ignored unless a debugger is attached.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled, so outside the debugger the app still
            // terminates.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }
        private void InitializePhoneApplication()
        {
            // Guards against a second initialization creating a second frame.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The frame becomes the root visual only after the first navigation, which keeps the
            // splash screen up until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        /// <summary>
        /// Runs once; the handler removes itself after setting the root visual.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
