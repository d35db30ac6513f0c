// Stand-in for the StandaloneFileBrowser plug-in (native file dialogs): no window opens. The dialog "answers" with the
// path in the environment variable UB2_FILE_DIALOG_PATH, or with nothing, which the game treats as a cancelled dialog.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        private static string Answer => Environment.GetEnvironmentVariable("UB2_FILE_DIALOG_PATH") ?? "";

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Answer;

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
            => Answer.Length == 0 ? new string[0] : new[] { Answer };
    }
}
