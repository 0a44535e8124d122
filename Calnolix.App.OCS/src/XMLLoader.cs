/*
 * Turns the project into an indented XML file and back. Save walks the control, function, unit and
 * valve lists of ItemSupervisor in that order and records each placement as a port index into the
 * item's own port list, with units referred to by their position in UnitList. Load rebuilds items
 * in dependency order: the control and its menu pages, then the saved functions so that menus can
 * find them, then units, then valves, which take units by saved index and functions by model. Save
 * and Load must agree on list order, because unit references and port numbers are plain positions.
 */
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Saves the project that ItemSupervisor and the two tabs hold as plain XML (.ols), and opens
    /// it again through ItemHandler's file load paths and UIItem.AddItemFromSave.
    /// </summary>
    static class XMLLoader
    {
        /// <summary>
        /// Writes the control with its menu layout, symbol count and the functions on the upper
        /// ports of each menu (the reverse ones follow them), the functions the user created,
        /// the units, and the valves with the first port of each unit and the functions on their
        /// upper row.
        /// </summary>
        public static void Save(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            ItemSupervisor project = ItemSupervisor.Instance;
            // The using block disposes the writer, which flushes and closes the file even when a
            // write throws.
            using (XmlWriter w = XmlWriter.Create(path, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("project");

                CtrlItem control = project.ControlItem;
                // A project without a control writes no control element, and Load checks for one
                // before it builds the control and places its menu functions.
                if (control != null)
                {
                    w.WriteStartElement("control");
                    w.WriteElementString("model", control.Model);
                    w.WriteElementString("name", control.Name);
                    // The three layout values go out as one comma-separated field, e.g. 2,1,2.
                    // Load splits on commas and parses each part back as a byte.
                    w.WriteElementString("menulayout", control.MenuLayout[0] + "," + control.MenuLayout[1] + "," + control.MenuLayout[2]);
                    w.WriteElementString("symbols", control.NumberOfSymbols.ToString());
                    // Menus are written in MenuList order with no index of their own, so Load
                    // pairs the m-th menu element with the m-th page of the control tab.
                    foreach (ArrayList menu in control.MenuList)
                    {
                        w.WriteStartElement("menu");
                        WritePorts(w, menu);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                w.WriteStartElement("functions");
                foreach (FuncItem function in project.FunctionList)
                {
                    // A function is written only when the registry's descriptor for its model has
                    // a null Model. Load recreates each of these from its model, name and reverse
                    // fields before any menu or valve looks it up.
                    if (ItemRegistry.Instance.GetFunctionDescriptor(function.Model).Model == null)
                    {
                        w.WriteStartElement("function");
                        w.WriteElementString("model", function.Model);
                        w.WriteElementString("name", function.Name);
                        w.WriteElementString("reverse", function.ReverseFunction);
                        w.WriteEndElement();
                    }
                }
                w.WriteEndElement();

                w.WriteStartElement("units");
                // Units are written in UnitList order, and the valve entries below refer to that
                // order.
                foreach (UnitItem unit in project.UnitList)
                {
                    w.WriteStartElement("unit");
                    w.WriteElementString("model", unit.Model);
                    w.WriteElementString("name", unit.Name);
                    w.WriteElementString("canid", unit.CanID.ToString());
                    w.WriteElementString("serial", unit.SerialNumber.ToString());
                    w.WriteElementString("frequency", unit.Frequency.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndElement();

                w.WriteStartElement("valves");
                foreach (ValveItem valve in project.ValveList)
                {
                    w.WriteStartElement("valve");
                    w.WriteElementString("model", valve.Model);
                    w.WriteElementString("name", valve.Name);
                    for (int i = 0; i < valve.PortList.Count; i++)
                    {
                        // For i = 0 the modulo test is true, so the previous-port lookup never
                        // reaches index -1. With Sections 4 and a unit owning ports 4 and 5: i = 4
                        // gives 4 % 4 = 0, so it is written; i = 5 finds the same owner on port 4,
                        // so it is skipped.
                        Port p = (Port)valve.PortList[i];
                        // A unit is written at the first of the ports it takes in its row.
                        if (p.Owner != null && (i % valve.Sections == 0 || ((Port)valve.PortList[i - 1]).Owner != p.Owner))
                        {
                            w.WriteStartElement("unit");
                            w.WriteAttributeString("port", i.ToString());
                            // The element text is the owner's position in UnitList, the same index
                            // Load uses into the unit list it rebuilds. The port attribute is the
                            // absolute PortList index.
                            w.WriteString(project.UnitList.IndexOf(p.Owner).ToString());
                            w.WriteEndElement();
                        }
                    }
                    WritePorts(w, valve.FuncPortList);
                    w.WriteEndElement();
                }
                w.WriteEndElement();

                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        private static void WritePorts(XmlWriter w, ArrayList ports)
        {
            // i counts every port in the list, not only the written ones. The saved port attribute
            // is therefore a direct index into the same list on load; e.g. an upper function at
            // position 6 is saved as port 6.
            for (int i = 0; i < ports.Count; i++)
            {
                FuncPort fp = (FuncPort)ports[i];
                if (fp.Owner != null && fp.Upper)
                {
                    w.WriteStartElement("function");
                    w.WriteAttributeString("port", i.ToString());
                    w.WriteString(fp.Owner.Model);
                    w.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Rebuilds a saved project into the empty tabs. A file that cannot be read throws.
        /// </summary>
        public static void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode root = doc.SelectSingleNode("project");
            if (root == null)
                throw new XmlException("Not a project file: " + path);

            // Steps run in a fixed order (control, functions, menu placements, units, valves), and
            // each later step looks up items that an earlier step created.
            XmlNode control = root.SelectSingleNode("control");
            if (control != null)
            {
                string[] layout = control["menulayout"].InnerText.Split(',');
                new ItemHandler(ItemRegistry.Instance.GetControlDescriptor(control["model"].InnerText), control["name"].InnerText,
                    TabPageControl.Instance.tabControl1,
                    new byte[] { byte.Parse(layout[0]), byte.Parse(layout[1]), byte.Parse(layout[2]) },
                    int.Parse(control["symbols"].InnerText));
            }

            // Functions are created before menu functions are placed, because PlaceFunctions finds
            // them by model among the controls of the functions menu.
            foreach (XmlNode f in root.SelectNodes("functions/function"))
            {
                string name = f["name"].InnerText;
                new ItemHandler(new XmlFunctionDescriptor("function", f["model"].InnerText, name, 1,
                    GUIUtils.DrawFunction(name), f["reverse"].InnerText), name, TabPageControl.Instance.menuContainerFunctions.flpBody);
            }

            if (control != null)
            {
                XmlNodeList menus = control.SelectNodes("menu");
                for (int m = 0; m < menus.Count; m++)
                {
                    // The m-th page of the control tab is taken as the view for the m-th saved
                    // menu, and the m-th MenuList entry supplies its port list.
                    UIItem ctrl = ((WorkViewCtrl)TabPageControl.Instance.tabControl1.Controls[m]).ControlObject;
                    PlaceFunctions(ctrl, menus[m], (ArrayList)((CtrlItem)ctrl.ParentItem).MenuList[m], TabPageControl.Instance.menuContainerFunctions);
                }
            }

            // Units are collected in file order, which was UnitList order at save time, so a
            // valve's saved unit index selects the same unit here.
            ArrayList units = new ArrayList();
            foreach (XmlNode u in root.SelectNodes("units/unit"))
            {
                new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor(u["model"].InnerText), u["name"].InnerText,
                    TabPageHydraulic.Instance.menuContainerUnits.flpBody, uint.Parse(u["canid"].InnerText), long.Parse(u["serial"].InnerText));
                // The last control in the units menu is taken as the unit just created, so the
                // handler above must append it at the end.
                UIItem unit = (UIItem)TabPageHydraulic.Instance.menuContainerUnits.flpBody.Controls[TabPageHydraulic.Instance.menuContainerUnits.flpBody.Controls.Count - 1];
                ((UnitItem)unit.ParentItem).Frequency = byte.Parse(u["frequency"].InnerText);
                units.Add(unit);
            }

            foreach (XmlNode v in root.SelectNodes("valves/valve"))
            {
                UIItem valve;
                new ItemHandler(ItemRegistry.Instance.GetValveDescriptor(v["model"].InnerText), v["name"].InnerText,
                    TabPageHydraulic.Instance.menuContainerValves.flpBody, out valve, false);
                // Each valve goes on the last page of the hydraulic tab. PlaceValve adds an empty
                // page after a last page, so the next valve again finds an empty last page.
                TabControl views = TabPageHydraulic.Instance.tabControl1;
                ((WorkView)views.Controls[views.Controls.Count - 1]).PlaceValve(valve);
                ValveItem valveItem = (ValveItem)valve.ParentItem;
                foreach (XmlNode u in v.SelectNodes("unit"))
                {
                    // A unit element with port 4 and text 0 puts the first saved unit at the
                    // coordinate of PortList[4].
                    valve.AddItemFromSave((UIItem)units[int.Parse(u.InnerText)], ((Port)valveItem.PortList[int.Parse(u.Attributes["port"].Value)]).Coord);
                }
                PlaceFunctions(valve, v, valveItem.FuncPortList, TabPageHydraulic.Instance.menuContainerFunctions);
            }
        }

        /// <summary>
        /// Puts each saved function, taken from the menu, on its port of the valve or control.
        /// </summary>
        private static void PlaceFunctions(UIItem target, XmlNode saved, ArrayList ports, MenuContainer menu)
        {
            // For each saved function, the first menu item with a matching model is placed and the
            // search stops. A model missing from the menu places nothing and raises no error.
            foreach (XmlNode f in saved.SelectNodes("function"))
            {
                foreach (UIItem ui in menu.flpBody.Controls)
                {
                    if (ui.ParentItem.Model.Equals(f.InnerText))
                    {
                        // The port attribute indexes the given list directly, matching the
                        // position WritePorts recorded.
                        target.AddItemFromSave(ui, ((FuncPort)ports[int.Parse(f.Attributes["port"].Value)]).Coord);
                        break;
                    }
                }
            }
        }
    }
}
