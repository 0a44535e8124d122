using System.Reflection;
using System.Windows.Forms;
using Calnolix.App.OCS;
using Calnolix.Interop;

namespace Calnolix.Tests
{
    /// <summary>
    /// The program's start as far as the tests need it, File > New, and calls of the forms'
    /// private handlers as a click makes them.
    /// </summary>
    static class Project
    {
        static bool loaded;

        public static void Load()
        {
            if (!loaded)
            {
                PluginManager.LoadPlugins(CalnolixSettings.PluginPath);
                SingletonTranslator.Instance.readDictionary(CalnolixSettings.DictionaryFile);
                SingletonTranslator.Instance.setLanguage("english");
                ItemRegistry.Instance.PopulateLists();
                loaded = true;
            }
        }

        /// <summary>
        /// Installed data and an empty project on a fresh stand-in bus, opened as the main window
        /// opens it.
        /// </summary>
        public static Bus New()
        {
            Load();
            TabPageHydraulic.Instance.ClearAll();
            TabPageControl.Instance.ClearAll();
            ItemSupervisor.Instance.ControlItem = null;
            ItemSupervisor.Instance.ValveList.Clear();
            ItemSupervisor.Instance.FunctionList.Clear();
            ItemSupervisor.Instance.UnitList.Clear();
            Bus bus = new Bus();
            UsbCan.CloseCan();
            UsbCan.OpenCan("50", 0, uint.MaxValue);
            return bus;
        }

        /// <summary>
        /// A control found on the bus, as the control tab's Find button makes it.
        /// </summary>
        public static CtrlItem Control(string model, params byte[] layout)
        {
            new ItemHandler(ItemRegistry.Instance.GetControlDescriptor(model), model, TabPageControl.Instance.tabControl1, layout, 16);
            return ItemSupervisor.Instance.ControlItem;
        }

        public static object Call(object target, string method, params object[] args)
        {
            System.Type type = target as System.Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target is System.Type ? null : target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, null, System.EventArgs.Empty);
        }

        public static UIItem InMenu(MenuContainer menu, string model)
        {
            foreach (UIItem ui in menu.flpBody.Controls)
            {
                if (ui.ParentItem.Model == model)
                    return ui;
            }
            return null;
        }
    }
}
