// Stand-in for WPFFolderBrowser's WPFFolderBrowserDialog: asks for a folder through the Windows
// Forms folder browser and returns it in FileName.
using System.Windows.Forms;

namespace WPFFolderBrowser
{
    public class WPFFolderBrowserDialog
    {
        private readonly string _title;

        public WPFFolderBrowserDialog(string title)
        {
            _title = title;
        }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = _title, SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
