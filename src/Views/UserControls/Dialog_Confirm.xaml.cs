/*
 * Content for a confirmation dialog. Message and IconKind read and write the named XAML text and
 * icon elements directly, and each new instance plays a notification sound when it is constructed.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace ObneRel.Views.UserControls
{
    public partial class Dialog_Confirm : System.Windows.Controls.UserControl
    {
        public string Message
        {
            get => Txt_Message.Text;
            set => Txt_Message.Text = value;
        }

        public PackIconKind IconKind
        {
            get => Dlg_Icon.Kind;
            set => Dlg_Icon.Kind = value;
        }

        public Dialog_Confirm()
        {
            InitializeComponent();
            // WAV の再生はここで行う
            PlayNotificationSound("Sound_Notify.wav");
        }

        private void PlayNotificationSound(string fileName)
        {
            // The path is AppData under the application's base directory. If the file is missing,
            // no sound is played and no error is raised.
            string filePath = System.IO.Path.Combine(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AppData"), fileName);

            if (System.IO.File.Exists(filePath))
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer(filePath);
                // Play returns at once, so constructing the dialog does not wait for the sound to
                // finish.
                player.Play(); // 非同期再生（UIスレッドをブロックしない）
            }
        }
    }
}
