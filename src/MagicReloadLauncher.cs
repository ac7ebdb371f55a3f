/*
 * Starts a bundled standalone Flash player on the game's SWF, both located relative to the
 * executable's directory. It first checks that both files exist, then registers that directory in
 * the per-user Flash Player trust folder. A missing file, or any exception during trust setup or
 * launch, is shown in an error dialog. The launcher does not wait for the player process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

internal static class MagicReloadLauncher
{
    [STAThread]
    private static void Main()
    {
        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        var flashplayer = Path.Combine(baseDir, "runtime", "flashplayer_11_sa.exe");
        var client = Path.Combine(baseDir, "MagicStandalone.swf");

        if (!File.Exists(flashplayer))
        {
            ShowError("Не найден Flash runtime:\n" + flashplayer);
            return;
        }
        if (!File.Exists(client))
        {
            ShowError("Не найден клиент игры:\n" + client);
            return;
        }

        try
        {
            // The trust file is written before the process starts, and an exception here skips the
            // launch and goes to the error dialog.
            EnsureFlashTrust(baseDir);
            var processStart = new ProcessStartInfo
            {
                FileName = flashplayer,
                Arguments = "\"" + client + "\"",
                WorkingDirectory = baseDir,
                UseShellExecute = false
            };
            Process.Start(processStart);
        }
        catch (Exception ex)
        {
            ShowError("Не удалось запустить игру:\n" + ex.Message);
        }
    }

    private static void EnsureFlashTrust(string baseDir)
    {
        var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        var trustDir = Path.Combine(appData, "Macromedia", "Flash Player", "#Security", "FlashPlayerTrust");
        Directory.CreateDirectory(trustDir);
        var trustFile = Path.Combine(trustDir, "magic_reload.cfg");

        // The trailing separator is trimmed, so a BaseDirectory such as C:\Game\ is written as
        // C:\Game. The file is overwritten on every run with that single line.
        var normalized = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar);
        var sb = new StringBuilder();
        sb.AppendLine(normalized);
        File.WriteAllText(trustFile, sb.ToString(), Encoding.Default);
    }

    private static void ShowError(string message)
    {
        MessageBox.Show(message, "Magic Reload", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
