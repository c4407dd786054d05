/*
 * WPF helpers for the main window. They force a pending render pass, find the monitor a window is
 * on, and set up speech synthesis for voice prompts. The voice setup also decides whether the
 * prompt control is shown.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Speech.Synthesis;

namespace EvnoVan
{
    public static class ExtensionMethods
    {
        private static readonly Action EmptyDelegate = delegate { };
        public static void Refresh(this DispatcherObject uiElement)
        {
            // Invoke blocks until the dispatcher runs this empty delegate at Render priority, so
            // work queued at higher priority, such as layout and rendering, is done before Refresh
            // returns.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        public static Screen GetScreen(this Window window)
        {
            // The interop handle is used to ask WinForms which screen holds most of the window.
            return System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }

        public static bool SetupVoicePrompt(this UIElement control, MainWindow mainForm)
        {
            try
            {
                var synthetizer = new SpeechSynthesizer();
                // The synthesizer is stored on the window before any voice is checked, so Synth is
                // set even when the method returns false, unless construction itself threw.
                mainForm.Synth = synthetizer;
                var voices = synthetizer.GetInstalledVoices();
                var index = 0;
                if (voices.Count > 0)
                {
                    // The first installed voice is picked. Rate 0 is the neutral speed, and volume
                    // 50 is half of the 0 to 100 range.
                    synthetizer.SelectVoice(voices[index].VoiceInfo.Name);
                    control.Visibility = Visibility.Visible;
                    synthetizer.Rate = 0;
                    synthetizer.Volume = 50;
                    return true;
                }
                else
                {
                    control.Visibility = Visibility.Hidden;
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure while creating or configuring the synthesizer hides the control
                // rather than letting the exception escape.
                control.Visibility = Visibility.Hidden;
                return false;
            }
        }

    }
}
