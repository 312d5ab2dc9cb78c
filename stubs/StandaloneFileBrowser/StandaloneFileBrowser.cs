// Stand-in for StandaloneFileBrowser's native dialogs: the folder dialog takes the next console line
// as the chosen folder; an empty line (or the end of input) cancels.
using UnityEngine.StandIn;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            System.Console.Out.WriteLine(title + " (" + directory + "):");
            string folder = ConsoleInput.ReadLine();
            return string.IsNullOrEmpty(folder) ? new string[0] : new[] { folder };
        }
    }
}
