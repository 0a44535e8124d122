/*
 * Defines the application's fixed settings as static read-only properties: a root folder on the
 * system drive; the database, image, log, binary and firmware folders and data files under it; the
 * user's documents folder as the default save and load location; the application name and version;
 * the key mixed into authorization codes; and UI colors. Each value is set once by a static field
 * initializer and has no setter. The path fields read RootPath, so they depend on _rootPath being
 * initialized first. Security reads AppVersion and Secure64BitKey when it computes authorization
 * codes.
 */
using System;
using System.IO;
using System.Drawing;

namespace Calnolix.App.OCS
{
    static class CalnolixSettings
    {
        #region private settings vars

        /// <summary>
        /// Path.GetPathRoot of the system directory plus a separator gives the drive root, so with
        /// the system folder at C:\Windows\system32 this becomes C:\CalnolixSettings\OCS. Static
        /// initializers run in textual order and every path field below reads this value through
        /// RootPath, so it must stay first; moved below them, they would see null and begin with a
        /// bare backslash.
        /// </summary>
        private static string _rootPath = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar), "CalnolixSettings", "OCS");

        /// <summary>
        /// Subfolders are appended with literal backslashes rather than Path.Combine, so these
        /// paths use the Windows separator.
        /// </summary>
        private static string _imgPath =
            RootPath + @"\Database\Img";

        private static string _imgValvePath =
            RootPath + @"\Database\Img\Valves";

        private static string _imgUnitPath =
            RootPath + @"\Database\Img\Units";

        private static string _imgControlPath =
            RootPath + @"\Database\Img\Controls";

        private static string _imgFunctionPath =
            RootPath + @"\Database\Img\Functions";

        private static string _imgSystemPath =
            RootPath + @"\Database\Img\System";

        /// <summary>
        /// The data files share the Data folder; ErrorLog.ReadPdbErrors builds the path of
        /// PDBLog.inf in this same folder by hand rather than through a property.
        /// </summary>
        private static string _valveFile =
            RootPath + @"\Database\Data\valves.olx";

        private static string _deviceFile =
            RootPath + @"\Database\Data\devices.olx";

        private static string _memMapFile =
            RootPath + @"\Database\Data\memorymap.olx";

        private static string _functionFile =
            RootPath + @"\Database\Data\functions.olx";

        private static string _userFile =
            RootPath + @"\Database\Data\users.olx";

        private static string _dictionaryFile =
            RootPath + @"\Database\Data\dictionary.olx";

        /// <summary>
        /// Both default to the current user's documents folder; ErrorLog.SaveErrors opens its save
        /// dialog here.
        /// </summary>
        private static string _savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private static string _loadPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private static string _logPath =
            RootPath + @"\Log";

        private static string _docPath =
            RootPath + @"\Database\Doc";

        private static string _binPath =
            RootPath + @"\Database\bin";

        private static string _pluginPath =
            RootPath + @"\Database\bin\pgm";

        private static string _s19Path =
            RootPath + @"\Database\s19";

        /// <summary>
        /// GenerateAuthCode hashes only the text before the first '.', here "2". A minor change
        /// therefore keeps stored authorization codes valid, a major change alters all of them, and
        /// a value without a '.' makes that Substring throw.
        /// </summary>
        private static string _appVersion = "2.5";

        private static string _appMinorVersion = "0";

        private static string _appName = "Calnolix CS";

        /// <summary>
        /// Appended as the last field of the text that GenerateAuthCode hashes, so changing it
        /// changes every generated code and codes stored for users stop matching.
        /// </summary>
        private static string _secure64BitKey = "Cx0cs8Ky";

        #region LOOK AND FEEL

        /// <summary>
        /// This is the one public color field; the rest are private, and only the gradient pair and
        /// the dark border have properties.
        /// </summary>
        public static Color _colorPanelBack = Color.FromArgb(243, 243, 247);
        private static Color _colorPanelFore = Color.FromArgb(255, 255, 255);
        private static Color _colorFotter = Color.FromArgb(224, 223, 227);
        private static Color _colorButton = Color.FromArgb(224, 223, 227);
        private static Color _colorBorderLight = Color.FromArgb(157, 157, 161);
        private static Color _colorBorderDark = Color.FromArgb(0, 0, 0);
        private static Color _colorGradient1Start = Color.FromArgb(224, 226, 235);
        private static Color _colorGradient1End = Color.FromArgb(187, 183, 199);

        private static Color _colorBack1 = Color.FromArgb(243, 243, 247);

        #endregion

        #endregion

        public static Color ColorGradient1Start
        {
            get { return _colorGradient1Start; }
        }
        public static Color ColorGradient1End
        {
            get { return _colorGradient1End; }
        }
        public static Color ColorBorderDark
        {
            get { return _colorBorderDark; }
        }

        #region File and path settings
        /// <summary>
        /// Each accessor only returns the value its field received at type initialization.
        /// </summary>
        public static string ImgPath
        {
            get { return _imgPath; }
        }

        public static string ImgValvePath
        {
            get { return _imgValvePath; }
        }

        public static string ImgUnitPath
        {
            get { return _imgUnitPath; }
        }

        public static string ImgControlPath
        {
            get { return _imgControlPath; }
        }

        public static string ImgFunctionPath
        {
            get { return _imgFunctionPath; }
        }

        public static string ImgSystemPath
        {
            get { return _imgSystemPath; }
        }

        public static string ValveFile
        {
            get { return _valveFile; }
        }

        public static string DeviceFile
        {
            get { return _deviceFile ; }
        }

        public static string MemMapFile
        {
            get { return _memMapFile; }
        }
    
        public static string FunctionFile
        {
            get { return _functionFile; }
        }

        public static string UserFile
        {
            get { return _userFile; }
        }

        public static string DictionaryFile
        {
            get { return _dictionaryFile; }
        }

        public static string SavePath
        {
            get { return _savePath; }
        }
        public static string LoadPath
        {
            get { return _loadPath; }
        }
        public static string LogPath
        {
            get { return _logPath; }
        }
 
        public static string RootPath
        {
            get { return _rootPath; }
        }

        public static string DocPath
        {
            get { return _docPath; }
        }
        public static string BinPath
        {
            get { return _binPath; }
        }
        public static string PluginPath
        {
            get { return _pluginPath; }
        }
        public static string S19Path
        {
            get { return _s19Path; }
        }

        public static string AppVersion
        {
            get { return _appVersion; }
        }

        public static string AppMinorVersion
        {
            get { return _appMinorVersion; }
        }

        public static string AppName
        {
            get { return _appName; }
        }

        public static string Secure64BitKey
        {
            get { return _secure64BitKey; }
        }

        #endregion
    }
}
