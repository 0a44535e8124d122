/*
 * Loads the device, function and valve catalogues from three encrypted XML files into static lists
 * and serves lookups on them by model. PopulateLists opens a decryption stream per file through
 * the shared fileEncryption and walks it forward with XmlReader. Device entries are dispatched by
 * their group attribute to ParseDevice, ParseUnit or ParseControl, which then call ParseFirmware,
 * ParseCommands and ParseSerial on the same reader. Because the lists are static, every
 * PopulateLists call appends to what is already there. The Get*Descriptor methods return the first
 * entry with an equal Model, or a fresh empty descriptor when none matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Calnolix.Interop;
using System.Security.Cryptography;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Registry of all item descriptors read from the XML files
    /// </summary>
    public class ItemRegistry
    {
        /// <summary>
        /// Default constructor. Creates a new instance of ItemRegistry.
        /// </summary>
        private ItemRegistry()
        {
        }//end default constructor

        /// <summary>
        /// Creates a singleton instance of the ItemRegistry class.
        /// </summary>
        private sealed class SingletonCreator
        {
            /// <summary>
            /// Holding the instance in a nested class means it is built when SingletonCreator is
            /// first initialised, which happens through Instance; the private constructor keeps any
            /// other instance from being made.
            /// </summary>
            private static readonly ItemRegistry _instance = new ItemRegistry();

            public static ItemRegistry CreatorInstance
            {
                get { return _instance; }
			}//end method CreatorInstance
        };//end subclass SingletonCreator

        /// <summary>
        /// Gets a singleton instance of the ItemRegistry class.
        /// </summary>
        /// <value>An ItemRegistry object.</value>
        public static ItemRegistry Instance
        {
            get
            {
                return SingletonCreator.CreatorInstance;
			}
        }//end get Instance

        /// <summary>
        /// Read the registry file and 
        /// update our item lists.
        /// </summary>
        public void PopulateLists()
        {
            // Each file has its own try block, so a failure in one file shows a message and the
            // next file is still read. Entries added before the failure stay in the lists.
            try { this.ParseDevices(); }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error loading units:" + ex.Message + ".\nPlease contact software support.");
            }

            try { this.ParseFunctions(); }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error loading functions:" + ex.Message + ".\nPlease contact software support.");
            }

            try { this.ParseValves(); }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error loading valves:" + ex.Message + ".\nPlease contact software support.");
            }
        }//end method PopulateLists

        private void ParseValves()
        {
            // Each parse method pairs GetDecryptionStream with a Cleanup call on the shared
            // fileEncryption after its reading loop has finished.
            CryptoStream stream = fileEncryption.GetDecryptionStream(CalnolixSettings.ValveFile);
            string Type;
            int Sections;
            string Name;
            Image Img;
            bool ASideUp;
            Point PortCoordXY1;
            Point PortCoordXY2;
            Point DropCoordXY1;
            Point DropCoordXY2;
            XmlReader reader;
            // One struct value is reused for every layout. ArrayList.Add boxes a copy of it, so
            // overwriting the local fields for the next layout leaves earlier entries unchanged.
            // Functions gets a new array per layout, so the copies do not share one.
            XmlValveDescriptor xvd = new XmlValveDescriptor();

            using (XmlReader xmlReader = XmlReader.Create(stream))
            {
                // The fields of a valve are read in a fixed order. ReadToFollowing only moves
                // forward, so elements out of this order, or missing, send the reader into later
                // content.
                while (xmlReader.ReadToFollowing("valve"))
                {
                    // The reader still sits on the element it just found, so Type is always the
                    // element name "valve".
                    Type = xmlReader.Name; //device
                    xmlReader.ReadToFollowing("sections");
                    Sections = xmlReader.ReadElementContentAsInt(); //no of ports
                    xmlReader.ReadToFollowing("name");
                    Name = xmlReader.ReadElementContentAsString(); //name of device
                    xmlReader.ReadToFollowing("img");
                    // The file name from the XML is appended to the configured folder, and
                    // backslashes become the platform separator. Image.FromFile throws on a
                    // missing file, which ends the valve parse.
                    Img = Image.FromFile((CalnolixSettings.ImgValvePath + xmlReader.ReadElementContentAsString()).Replace('\\', Path.DirectorySeparatorChar));
                    xmlReader.ReadToFollowing("a_side_up");
                    // Only the exact text "True" gives true. "true" or "TRUE" give false.
                    ASideUp = (xmlReader.ReadElementContentAsString().Equals("True") ? true : false);
                    xmlReader.ReadToFollowing("DA_Placement_firstport");
                    PortCoordXY1 = StringToPoint(xmlReader.ReadElementContentAsString());
                    xmlReader.ReadToFollowing("DA_Placement_lastport");
                    PortCoordXY2 = StringToPoint(xmlReader.ReadElementContentAsString());
                    xmlReader.ReadToFollowing("Func_Placement_firstport");
                    DropCoordXY1 = StringToPoint(xmlReader.ReadElementContentAsString());
                    xmlReader.ReadToFollowing("Func_Placement_lastport");
                    DropCoordXY2 = StringToPoint(xmlReader.ReadElementContentAsString());

                    // The loop ends with break, so it acts as an if and handles only the first
                    // layouts element after the valve header.
                    while (xmlReader.ReadToFollowing("layouts"))
                    {
                        // The subtree reader stops at the end of the layouts element, so the
                        // layout search cannot run into the next valve.
                        reader = xmlReader.ReadSubtree();
                        while (reader.ReadToFollowing("layout"))
                        {
                            reader.ReadToFollowing("artnr");
                            xvd.Model = reader.ReadElementContentAsString();
                            reader.ReadToFollowing("description");
                            xvd.Description = reader.ReadElementContentAsString();
                            reader.ReadToFollowing("companies");
                            xvd.Companies = reader.ReadElementContentAsString();
                            // One slot per section. With Sections 2 and three port elements, the
                            // third write throws IndexOutOfRangeException. With fewer ports, the
                            // remaining slots stay null.
                            xvd.Functions = new String[Sections];
                            // The break below limits each layout to its first ports element.
                            while (reader.ReadToFollowing("ports"))
                            {
                                System.Xml.XmlReader ports = reader.ReadSubtree();
                                int i = 0;
                                while (ports.ReadToFollowing("port"))
                                {
                                    xvd.Functions[i] = ports.ReadElementContentAsString();
                                    i++;
                                }
                                break;
                            }
                            xvd.Type = Type;
                            xvd.Name = Name;
                            // Each layout gets its own copy of the valve image, so entries do not
                            // share one Image object.
                            xvd.Img = (Image)Img.Clone();
                            xvd.Sections = Sections;
                            xvd.DropCoordXY1 = DropCoordXY1;
                            xvd.DropCoordXY2 = DropCoordXY2;
                            xvd.PortCoordXY1 = PortCoordXY1;
                            xvd.PortCoordXY2 = PortCoordXY2;
                            xvd.ASideUp = ASideUp;
                            // Only layouts that pass the company check against the current user
                            // are registered. An empty companies element admits the layout for
                            // everyone.
                            if (this.CheckPermission(UserManager.Global.Company, xvd.Companies))
                            {
                                ListValveTypes.Add(xvd);
                            }
                        }//end while
                        break;
                    }//end while
                }//end while ..set
            }//end using
            fileEncryption.Cleanup();
        }//end method ParseValves

        /// <summary>
        /// Parses the <code>&lt;function /&gt;</code> elements in the registry file.
        /// </summary>
        private void ParseFunctions()
        {
            CryptoStream stream = fileEncryption.GetDecryptionStream(CalnolixSettings.FunctionFile);
            using (XmlReader reader = XmlReader.Create(stream))
            {
                // Type again receives the element name, here always "function". Model comes from
                // the type element and carries the prefixes that InitFunctionLibrary tests.
                while (reader.ReadToFollowing("function"))
                {
                    // The struct is declared without new. C# then requires every field to be
                    // assigned before use, and all six are set below before Add.
                    XmlFunctionDescriptor xfd;
                    xfd.Type = reader.Name;
                    reader.ReadToFollowing("type");
                    xfd.Model = reader.ReadElementContentAsString();
                    reader.ReadToFollowing("sections");
                    xfd.Sections = reader.ReadElementContentAsInt();
                    reader.ReadToFollowing("name");
                    xfd.Name = reader.ReadElementContentAsString();
                    reader.ReadToFollowing("img");
                    xfd.Img = Image.FromFile((CalnolixSettings.ImgFunctionPath + reader.ReadElementContentAsString()).Replace('\\', Path.DirectorySeparatorChar));
                    reader.ReadToFollowing("reverse");
                    xfd.Reverse = reader.ReadElementContentAsString();

                    //we have parsed all data concering this item, now we add it to the appropiate list..
                    ListFunctionTypes.Add(xfd);
                }//end while ..set
            }//end using
            fileEncryption.Cleanup();
        }//end method ParseFunctions

        /// <summary>
        /// Parses the <code>&lt;device /&gt;</code> elements in the registry file.
        /// </summary>
        private void ParseDevices()
        {
            CryptoStream stream = fileEncryption.GetDecryptionStream(CalnolixSettings.DeviceFile);
            XmlReader reader = XmlReader.Create(stream);
            while (reader.ReadToFollowing("device"))
            {
                // The group attribute is matched case-insensitively, so "da" gives DeviceGroup.DA.
                // An unknown name throws ArgumentException, and a missing attribute throws
                // ArgumentNullException; either ends the device parse.
                DeviceGroup devType = (DeviceGroup)Enum.Parse(typeof(DeviceGroup), reader.GetAttribute("group"), true);
                // A group with no case here is passed over, and the next ReadToFollowing moves on
                // to the following device element.
                switch (devType)
                {
                    case DeviceGroup.Device:
                        // ParseDevice takes the reader by value and the others by ref. XmlReader
                        // is a reference type, so every call advances the same reader object.
                        this.ParseDevice(reader);
                        break;
                    case DeviceGroup.DA:
                        this.ParseUnit(ref reader);
                        break;
                    case DeviceGroup.Control:
                        this.ParseControl(ref reader);
                        break;
                }//end switch
            }//end while
            fileEncryption.Cleanup();
        }//end method ParseDevices      

        /// <summary>
        /// Parses the <code>&lt;device /&gt;</code> elements in the registry file.
        /// </summary>
        private void ParseDevice(XmlReader reader)
        {
            XmlDeviceDescriptor pxdd = new XmlDeviceDescriptor();
            // Model copies the type attribute, so GetDeviceDescriptor lookups by model match on
            // that attribute.
            pxdd.Type = reader.GetAttribute("type");
            pxdd.Model = pxdd.Type;
            reader.ReadToFollowing("name");
            pxdd.Name = reader.ReadElementContentAsString();
            reader.ReadToFollowing("img");
            // Only plain devices accept an empty img element. For <img/> the image stays null,
            // whereas units and controls always load a file.
            if (!reader.IsEmptyElement)
            {
                pxdd.Img = Image.FromFile((CalnolixSettings.ImgPath + reader.ReadElementContentAsString()).Replace('\\', Path.DirectorySeparatorChar));
            }
            // The three calls must run in this order, matching the order of elements in the file,
            // because each one only searches forward from where the previous one left the reader.
            this.ParseFirmware(pxdd, ref reader);
            this.ParseCommands(pxdd, ref reader);
            this.ParseSerial(pxdd, ref reader);
            //we have parsed all data concering this item, now we add it to the appropiate list..
            ListDeviceTypes.Add(pxdd);
        }//end method ParseDevice

        /// <summary>
        /// Parses the unit devices in the registry file.
        /// </summary>
        private void ParseUnit(ref XmlReader reader)
        {
            XmlUnitDescriptor xud = new XmlUnitDescriptor();
            xud.Type = reader.GetAttribute("type");
            xud.Model = xud.Type;
            reader.ReadToFollowing("name");
            xud.Name = reader.ReadElementContentAsString();
            reader.ReadToFollowing("img");
            xud.Img = Image.FromFile((CalnolixSettings.ImgUnitPath + reader.ReadElementContentAsString()).Replace('\\', Path.DirectorySeparatorChar));
            reader.ReadToFollowing("gui");
            // For a non-empty gui element, size is read into Ports and center as "x,y". An empty
            // gui element leaves Ports 0 and Center at the origin.
            if (!reader.IsEmptyElement)
            {
                XmlReader inner = reader.ReadSubtree();
                inner.ReadToFollowing("size");
                xud.Ports = inner.ReadElementContentAsInt();
                inner.ReadToFollowing("center");
                xud.Center = StringToPoint(inner.ReadElementContentAsString());
                // Closing the subtree reader moves the outer reader to the end of the gui element,
                // so the firmware search starts after it.
                inner.Close();
            }
            this.ParseFirmware(xud, ref reader);
            this.ParseCommands(xud, ref reader);
            this.ParseSerial(xud, ref reader);
            //we have parsed all data concering this item, now we add it to the appropiate lists..
            ListUnitTypes.Add(xud);
            // Units go into both lists, so both GetUnitDescriptor and GetDeviceDescriptor find
            // them.
            ListDeviceTypes.Add(xud);
        }//end method ParseUnit

        /// <summary>
        /// Parses the control devices in the registry file.
        /// </summary>
        private void ParseControl(ref XmlReader reader)
        {
            XmlControlDescriptor xtd = new XmlControlDescriptor();
            xtd.Type = reader.GetAttribute("type");
            xtd.Model = xtd.Type;
            reader.ReadToFollowing("name");
            xtd.Name = reader.ReadElementContentAsString();
            reader.ReadToFollowing("img");
            xtd.Img = Image.FromFile((CalnolixSettings.ImgControlPath + reader.ReadElementContentAsString()).Replace('\\', Path.DirectorySeparatorChar));
            reader.ReadToFollowing("gui");
            if (!reader.IsEmptyElement)
            {
                XmlReader inner = reader.ReadSubtree();
                inner.ReadToFollowing("sections");
                xtd.Sections = inner.ReadElementContentAsInt();
                inner.ReadToFollowing("menus");
                xtd.Menus = inner.ReadElementContentAsInt();
                inner.ReadToFollowing("funcrefsize");
                xtd.RefSize = inner.ReadElementContentAsInt();
                // Two drop points per section: Sections 3 gives room for 6 port entries. A seventh
                // port throws inside the try below.
                xtd.Coords = new Point[xtd.Sections * 2];
                while (inner.ReadToFollowing("dropzones"))
                {
                    // An exception while reading dropzones shows its message and continues with
                    // the next dropzones element in the gui subtree, keeping any points already
                    // stored. A successful read breaks after the first element.
                    try
                    {
                        XmlReader reader2 = inner.ReadSubtree();
                        int i = 0;
                        while (reader2.ReadToFollowing("port"))
                        {
                            xtd.Coords[i] = StringToPoint(reader2.ReadElementContentAsString());
                            i++;
                        }
                        reader2.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        continue;
                    }
                    break;
                }//end while
                // If no display element follows, CtrlDisplay keeps this empty value.
                xtd.CtrlDisplay = new Display();
                while (inner.ReadToFollowing("display"))
                {
                    Display d;
                    inner.ReadToFollowing("leftdisp");
                    d.LeftDisplay = StringToPoint(inner.ReadElementContentAsString());
                    inner.ReadToFollowing("rightdisp");
                    d.RightDisplay = StringToPoint(inner.ReadElementContentAsString());
                    inner.ReadToFollowing("disptilt");
                    // ReadElementContentAsDecimal uses XML number syntax, so values need a dot as
                    // the decimal separator whatever the machine's culture.
                    d.DisplayTilt = inner.ReadElementContentAsDecimal();
                    inner.ReadToFollowing("dispdivider");
                    d.DisplayDivider = inner.ReadElementContentAsDecimal();
                    inner.ReadToFollowing("disprefsize");
                    d.DisplayRefSize = inner.ReadElementContentAsDecimal();
                    inner.ReadToFollowing("maindisp");
                    d.MainDisplay = StringToPoint(inner.ReadElementContentAsString());
                    inner.ReadToFollowing("maindispsize");
                    // maindispsize uses the same "a,b" form as the points, read here as width and
                    // height.
                    d.MainDisplaySize = StringToSize(inner.ReadElementContentAsString());
                    xtd.CtrlDisplay = d;
                    break;
                }//end while
                inner.Close();
            }
            this.ParseFirmware(xtd, ref reader);
            this.ParseCommands(xtd, ref reader);
            this.ParseSerial(xtd, ref reader);

            //we have parsed all data concering this item, now we add it to the appropiate lists..
            ListControlTypes.Add(xtd);
            ListDeviceTypes.Add(xtd);
        }//end method ParseControl

        private void ParseFirmware(XmlDeviceDescriptor xdd, ref XmlReader reader)
        {
            while (reader.ReadToFollowing("firmware"))
            {
                // Only the exact text "true" enables updates. A missing allow_update attribute
                // makes Equals fail with a NullReferenceException.
                xdd.Firmware.AllowUpdate = (reader.GetAttribute("allow_update").Equals("true") ? true : false);
                // allow_speed is matched case-insensitively against the CANBitRate names.
                xdd.Firmware.BitRate = (CANBitRate)Enum.Parse(typeof(CANBitRate), reader.GetAttribute("allow_speed"), true);
                XmlReader inner = reader.ReadSubtree();
                while (inner.ReadToFollowing("version"))
                {
                    FirmwareVersionDescriptor fvd = new FirmwareVersionDescriptor();
                    fvd.StartRev = ComUtils.ConvertToRevision(inner.GetAttribute("start"));
                    fvd.EndRev = ComUtils.ConvertToRevision(inner.GetAttribute("end"));
                    inner.ReadToFollowing("file");
                    fvd.FileName = inner.ReadElementContentAsString();
                    // At most one protected element is taken per version, because of the break
                    // after its areas are read.
                    while (inner.ReadToFollowing("protected"))
                    {
                        XmlReader inner2 = inner.ReadSubtree();
                        while (inner2.ReadToFollowing("area"))
                        {
                            MemBlock areaBlock = new MemBlock();
                            // Area bounds are hexadecimal: start "1F00" gives 7936.
                            areaBlock.StartAddr = Convert.ToInt32(inner2.GetAttribute("start"), 16);
                            areaBlock.EndAddr = Convert.ToInt32(inner2.GetAttribute("end"), 16);
                            fvd.ProtectedMemory.Add(areaBlock);
                        }//end while
                        inner2.Close();
                        break;
                    }//end while
                    inner.ReadToFollowing("desc");
                    // Trim removes the whitespace around the description text.
                    fvd.Description = inner.ReadElementContentAsString().Trim();
                    xdd.Firmware.Versions.Add(fvd);
                }//end while
                inner.Close();
                // Only the first firmware element found is used, and the subtree close has already
                // left the reader after it.
                break;//allow only one firmware element..
            }//end while
        }//end method ParseFirmware

        private void ParseCommands(XmlDeviceDescriptor xdd, ref XmlReader reader)
        {
            while (reader.ReadToFollowing("commands"))
            {
                XmlReader inner = reader.ReadSubtree();
                while (inner.ReadToFollowing("command"))
                {
                    CommandDescriptor cmdDesc = new CommandDescriptor();
                    cmdDesc.Type = (Command)Enum.Parse(typeof(Command), inner.GetAttribute("type"), true);
                    // Values are hexadecimal: "1A" gives 26. A missing value attribute gives 0
                    // from Convert.ToUInt32(null, 16).
                    cmdDesc.Value = Convert.ToUInt32(inner.GetAttribute("value"), 16);
                    xdd.Commands.Add(cmdDesc);
                }//end while
                inner.Close();
                break;//allow only one commands element
            }//end if
        }//end method ParseCommands

        private void ParseSerial(XmlDeviceDescriptor xdd, ref XmlReader reader)
        {
            while (reader.ReadToFollowing("serial"))
            {
                XmlReader inner = reader.ReadSubtree();
                while (inner.ReadToFollowing("range"))
                {
                    Range serial = new Range();
                    serial.min = Convert.ToUInt32(inner.GetAttribute("min"), 16);
                    serial.max = Convert.ToUInt32(inner.GetAttribute("max"), 16);
                    // Each range is named after the device type and stored both on the device and
                    // in the shared list, which SerialRanges exposes.
                    serial.name = xdd.Type;
                    xdd.SerialRange.Add(serial);
                    ListSerialRanges.Add(serial);
                }//end while
                inner.Close();
                break;//allow only one serial element
            }//end if
        }//end method ParseSerial

        /// <summary>
        /// Grants access when AllowedCompanies is null or empty. A single company passes if it
        /// appears anywhere inside AllowedCompanies as a substring: "AB" passes for "XABY".
        /// Otherwise only the segments followed by a semicolon are tested: for "A;B;" with "B"
        /// allowed, "A" fails and then "B" passes.
        /// </summary>
        private bool CheckPermission(String Companies, String AllowedCompanies)
        {
            String remainingCompanies = Companies;
            if ((AllowedCompanies == null) || (AllowedCompanies == ""))
                return true;
            int len = 0;

            //single company..
            if (remainingCompanies.IndexOf(";") < 0)
                return (AllowedCompanies.IndexOf(remainingCompanies) >= 0);

            while ((len = remainingCompanies.IndexOf(";")) >= 0)
            {
                String company = remainingCompanies.Substring(0, len);
                remainingCompanies = remainingCompanies.Substring(len + 1);
                if (AllowedCompanies.IndexOf(company) >= 0)
                    return true;
            }

            return false;
        }//end method CheckPermission

        /// <summary>
        /// The Get*Descriptor methods search linearly with a case-sensitive Equals and return the
        /// first match. They never return null: a miss yields a default descriptor, whose Model is
        /// null.
        /// </summary>
        public XmlControlDescriptor GetControlDescriptor(string model)
        {
            foreach (XmlControlDescriptor i in ControlTypes)
            {
                if (i.Model.Equals(model))
                    return i;
            }
            return new XmlControlDescriptor();
        }//end method GetControlDescriptor

        public XmlValveDescriptor GetValveDescriptor(string model)
        {
            foreach (XmlValveDescriptor i in ValveTypes)
            {
                if (i.Model.Equals(model))
                    return i;
            }
            return new XmlValveDescriptor();
        }//end method GetValveDescriptor

        public XmlFunctionDescriptor GetFunctionDescriptor(string model)
        {
            foreach (XmlFunctionDescriptor i in FunctionTypes)
            {
                if (i.Model.Equals(model))
                    return i;
            }
            return new XmlFunctionDescriptor();
        }//end method GetFunctionDescriptor

        public XmlUnitDescriptor GetUnitDescriptor(string model)
        {
            foreach (XmlUnitDescriptor i in UnitTypes)
            {
                if (i.Model.Equals(model))
                    return i;
            }
            return new XmlUnitDescriptor();
        }//end method GetUnitDescriptor

        public XmlDeviceDescriptor GetDeviceDescriptor(string model)
        {
            // This searches the public device list, which holds plain devices, units and controls.
            foreach (XmlDeviceDescriptor i in ListDeviceTypes)
            {
                if (i.Model.Equals(model))
                    return i;
            }
            return new XmlDeviceDescriptor();
        }//end method GetDeviceDescriptor

        #region helpers

        /// <summary>
        /// Splits at the first comma: "12,34" gives (12, 34), and "12, 34" also works because
        /// Int32.Parse allows surrounding spaces. Without a comma, IndexOf returns -1 and Substring
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static Point StringToPoint(string p)
        {
            String s1, s2;
            int commaPos = p.IndexOf(',');
            s1 = p.Substring(0, commaPos);
            s2 = p.Substring(commaPos + 1);
            return new Point(Int32.Parse(s1), Int32.Parse(s2));
        }//end method StringToPoint

        public static Size StringToSize(string s)
        {
            String s1, s2;
            int commaPos = s.IndexOf(',');
            s1 = s.Substring(0, commaPos);
            s2 = s.Substring(commaPos + 1);
            return new Size(Int32.Parse(s1), Int32.Parse(s2));
        }//end method StringToSize

        #endregion

        #region properties
        /// <summary>
        /// The properties hand out the static lists themselves, so callers who add or remove
        /// entries change what every other user of the registry sees.
        /// </summary>
        public ArrayList ValveTypes { get { return ItemRegistry.ListValveTypes; } }
        public ArrayList UnitTypes { get { return ItemRegistry.ListUnitTypes; } }
        public ArrayList FunctionTypes { get { return ItemRegistry.ListFunctionTypes; } }
        public ArrayList ControlTypes { get { return ItemRegistry.ListControlTypes; } }
        public ArrayList SerialRanges { get { return ItemRegistry.ListSerialRanges; } }
        #endregion

        #region containers
        /// <summary>
        /// Static storage shared by the singleton. It is filled only by the parse methods and never
        /// cleared.
        /// </summary>
        private static ArrayList ListValveTypes = new ArrayList();
        private static ArrayList ListUnitTypes = new ArrayList();
        private static ArrayList ListFunctionTypes = new ArrayList();
        private static ArrayList ListControlTypes = new ArrayList();
        public static List<XmlDeviceDescriptor> ListDeviceTypes = new List<XmlDeviceDescriptor>();
        private static ArrayList ListSerialRanges = new ArrayList();
        /// <summary>
        /// One FileEncryption, built from the configured key, serves all three files in turn.
        /// </summary>
        private static FileEncryption fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);
        #endregion
    }//end class ItemRegistry

    /// <summary>
    /// something that represents an XML, valve descriptor...
    /// </summary>
    public struct XmlValveDescriptor
    {
        /// <summary>
        /// Type is the element name "valve". Model, Description, Companies and Functions come from
        /// one layout, and the remaining fields are shared by all layouts of the same valve.
        /// </summary>
        public string Type;
        public string Model;
        public string Name;
        public int Sections;
        public Image Img;
        public Point PortCoordXY1;
        public Point PortCoordXY2;
        public Point DropCoordXY1;
        public Point DropCoordXY2;
        public bool ASideUp;
        public string Description;
        public string Companies;
        /// <summary>
        /// Holds one entry per port element in file order, with length equal to Sections.
        /// </summary>
        public String[] Functions;

        /// <summary>
        /// Constructor for an XML item's data
        /// </summary>
        public XmlValveDescriptor(string _Type, string _Model, string _Name, int _Sections,
            Image _Img, Point _PortCoordXY1, Point _PortCoordXY2, Point _DropCoordXY1,
            Point _DropCoordXY2, bool _ASideUp, string _Description, string _Companies, String[] _Functions)
        {
            this.Type = _Type;
            this.Model = _Model;
            this.Name = _Name;
            this.Sections = _Sections;
            this.Img = _Img;
            this.PortCoordXY1 = _PortCoordXY1;
            this.PortCoordXY2 = _PortCoordXY2;
            this.DropCoordXY1 = _DropCoordXY1;
            this.DropCoordXY2 = _DropCoordXY2;
            this.ASideUp = _ASideUp;
            this.Description = _Description;
            this.Companies = _Companies;
            this.Functions = _Functions;
        }//end default constructor
    }//end structure XmlValveDescriptor

    /// <summary>
    /// something that represents an XML, functional descriptor...
    /// </summary>
    public struct XmlFunctionDescriptor
    {
        public string Type;
        public string Model;
        public string Name;
        public int Sections;
        public Image Img;
        /// <summary>
        /// Reverse is kept as the raw element text.
        /// </summary>
        public string Reverse;

        /// <summary>
        /// Constructor for an XML item's data
        /// </summary>
        public XmlFunctionDescriptor(string _Type, string _Model, string _Name,
            int _Sections, Image _Img, string _Reverse)
        {
            this.Type = _Type;
            this.Model = _Model;
            this.Name = _Name;
            this.Sections = _Sections;
            this.Img = _Img;
            this.Reverse = _Reverse;
        }//end default constructor
    }//end structure XmlFunctionDescriptor

    /// <summary>
    /// An XML representation of a device
    /// </summary>
    public class XmlDeviceDescriptor
    {
        private Image img;
        private string type;
        private string model;
        private string name;
        private FirmwareDescriptor firmware;
        private List<CommandDescriptor> commands;
        private List<Range> serialRange;

        /// <summary>
        /// Creates empty firmware, command and serial containers, so the parse methods can add to
        /// them without null checks.
        /// </summary>
        public XmlDeviceDescriptor()
        {
            this.firmware = new FirmwareDescriptor();
            this.commands = new List<CommandDescriptor>();
            this.serialRange = new List<Range>();
        }//end method XmlDevice

        /// <summary>
        /// Stores the given lists and firmware as passed, without copying them.
        /// </summary>
        public XmlDeviceDescriptor(string _Type, string _Model, string _Name, Image _Img,
            List<Range> _serialRange, List<CommandDescriptor> _Commands, FirmwareDescriptor _Firmware)
        {
            Type = _Type;
            Model = _Model;
            Name = _Name;
            img = _Img;
            serialRange = _serialRange;
            Commands = _Commands;
            Firmware = _Firmware;
        }//end method XmlDevice

        /// <summary>
        /// Returns the value of the first command of the given type, or 0 when none exists, so a
        /// command whose value is 0 looks the same as a missing one.
        /// </summary>
        public virtual uint GetCommand(Command com)
        {
            foreach (CommandDescriptor descriptor in commands)
            {
                if (descriptor.Type.Equals(com))
                    return descriptor.Value;
            }
            return 0x00;
        }//end method GetCommand

        #region Properties

        public Image Img
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
            }
        }//end method Img

        public List<Range> SerialRange
        {
            get
            {
                return serialRange;
            }
            set
            {
                serialRange = value;
            }
        }//end property SerialRange

        public List<CommandDescriptor> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }//end property Commands

        public FirmwareDescriptor Firmware
        {
            get
            {
                return firmware;
            }
            set
            {
                firmware = value;
            }
        }//end property Firmware

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }//end property Name

        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }//end property Model

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }//end property Type

        #endregion
    }//end class XmlDeviceDescriptor

    public class XmlUnitDescriptor : XmlDeviceDescriptor
    {
        private Point center;
        private int ports;

        /// <summary>
        /// Ports stays 0 and Center stays at the origin unless a gui element sets them.
        /// </summary>
        public XmlUnitDescriptor()
            : base()
        {
            this.center = new Point();
        }//end constructor XmlUnit

        public XmlUnitDescriptor(string _type, string _model, string _name,
            List<Range> _subTypes, List<CommandDescriptor> _commands, FirmwareDescriptor _firmware,
            Image _img, Point _center, int _ports)
            : base(_type, _model, _name, _img, _subTypes, _commands, _firmware)
        {
            this.center = _center;
            this.ports = _ports;
        }//end constructor XmlUnit

        public Point Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
            }
        }//end property Center

        public int Ports
        {
            get
            {
                return this.ports;
            }
            set
            {
                this.ports = value;
            }
        }//end property Ports
    }//end class XmlUnitDescriptor

    public class XmlControlDescriptor : XmlDeviceDescriptor
    {
        private Point center;
        private int sections;
        private int menus;
        private int refSize;
        /// <summary>
        /// Holds two drop points per section, in the order of the port elements under dropzones.
        /// </summary>
        private Point[] coords;
        private Display ctrlDisplay;

        public XmlControlDescriptor()
            : base()
        {
            this.center = new Point();
            // An empty array rather than null, so code reading Coords on a control without a gui
            // element sees length 0.
            this.coords = new Point[] { };
            this.ctrlDisplay = new Display();
        }//end constructor XmlControl

        public XmlControlDescriptor(string _type, string _model, string _name,
            List<Range> _subTypes, List<CommandDescriptor> _commands, FirmwareDescriptor _firmware,
            Image _img, Point _center, int _sections, int _menus, int _refSize, Point[] _coords,
            Display _ctrlDisplay)
            : base(_type, _model, _name, _img, _subTypes, _commands, _firmware)
        {
            this.center = _center;
            this.sections = _sections;
            this.menus = _menus;
            this.refSize = _refSize;
            this.coords = _coords;
            this.ctrlDisplay = _ctrlDisplay;
        }//end constructor XmlControl

        public Point Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
            }
        }//end property Center

        public int Sections
        {
            get
            {
                return sections;
            }
            set
            {
                sections = value;
            }
        }//end property Sections

        public Display CtrlDisplay
        {
            get
            {
                return ctrlDisplay;
            }
            set
            {
                ctrlDisplay = value;
            }
        }//end property CtrlDisplay

        public Point[] Coords
        {
            get
            {
                return coords;
            }
            set
            {
                coords = value;
            }
        }//end property Coords

        public int RefSize
        {
            get
            {
                return refSize;
            }
            set
            {
                refSize = value;
            }
        }//end property RefSize

        public int Menus
        {
            get
            {
                return this.menus;
            }
            set
            {
                this.menus = value;
            }
        }//end property Menus
    }//end class XmlControlDescriptor

    public class FirmwareDescriptor
    {
        public bool AllowUpdate;
        public CANBitRate BitRate;
        public List<FirmwareVersionDescriptor> Versions;

        public FirmwareDescriptor()
        {
            this.Versions = new List<FirmwareVersionDescriptor>();
        }//end method FirmwareDescriptor

        /// <summary>
        /// Chains to the parameterless constructor, so Versions always exists.
        /// </summary>
        public FirmwareDescriptor(bool allowUpdate, CANBitRate bitRate)
            : this()
        {
            this.AllowUpdate = allowUpdate;
            this.BitRate = bitRate;
        }//end method FirmwareDescriptor
    }//end class FirmwareDescriptor

    public class FirmwareVersionDescriptor
    {
        /// <summary>
        /// Set from the start and end attributes of a version element by
        /// ComUtils.ConvertToRevision.
        /// </summary>
        public Revision StartRev;
        public Revision EndRev;
        public string FileName;
        public string Description;
        /// <summary>
        /// Memory areas read from hexadecimal start and end attributes.
        /// </summary>
        public List<MemBlock> ProtectedMemory;

        public FirmwareVersionDescriptor()
        {
            ProtectedMemory = new List<MemBlock>();
        }//end method FirmwareVersionDescriptor

        public FirmwareVersionDescriptor(string file, string description)
            : this()
        {
            this.FileName = file;
            this.Description = description;
        }//end method FirmwareVersionDescriptor
    }//end class FirmwareVersionDescriptor

    public struct UnitSubType
    {
        public uint Idreq;
        public uint Offset;
        public uint RangeStart;
        public uint RangeEnd;

        /// <summary>
        /// Constructor for an XML sub item's data
        /// </summary>
        private UnitSubType(uint _idreq, uint _offset, uint _rangeStart, uint _rangeEnd)
        {
            this.Idreq = _idreq;
            this.Offset = _offset;
            this.RangeStart = _rangeStart;
            this.RangeEnd = _rangeEnd;
        }//end private UnitSubType
    }//end structure UnitSubType
}//end namespace Calnolix.App.OCS
