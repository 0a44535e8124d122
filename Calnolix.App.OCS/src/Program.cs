using System;
using System.IO;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    static class Program
    {
        /// <summary>
        /// The program's start: a pending update is applied, plug-ins, the dictionary and the
        /// users are loaded, the user logs in, and the main window opens the project given as the
        /// first argument, if any.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            ApplyUpdate();
            PluginManager.LoadPlugins(CalnolixSettings.PluginPath);
            SingletonTranslator.Instance.readDictionary(CalnolixSettings.DictionaryFile);
            UserManager.Instance.LoadFromXml();

            using (LoginForm login = new LoginForm())
            {
                if (login.ShowDialog() != DialogResult.OK)
                    return;
            }
            SingletonTranslator.Instance.setLanguage(UserManager.CurrentUser.Language);
            ItemRegistry.Instance.PopulateLists();
            ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors());

            Application.Run(new MainWindow(args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// UCUpdate extracts an update archive into RootPath\temp; its files replace those below
        /// RootPath, then the folder goes.
        /// </summary>
        internal static void ApplyUpdate()
        {
            string temp = Path.Combine(CalnolixSettings.RootPath, "temp");
            if (!Directory.Exists(temp))
                return;
            foreach (string file in Directory.GetFiles(temp, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(CalnolixSettings.RootPath, file.Substring(temp.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            Directory.Delete(temp, true);
        }
    }
}
