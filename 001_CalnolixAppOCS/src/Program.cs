using System;

namespace Calnolix.App.OCS
{
    static class Program
    {
        /// <summary>
        /// The program's start: plug-ins, the dictionary and the users are loaded before anything
        /// is shown.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            PluginManager.LoadPlugins(CalnolixSettings.PluginPath);
            SingletonTranslator.Instance.readDictionary(CalnolixSettings.DictionaryFile);
            UserManager.Instance.LoadFromXml();
        }
    }
}
