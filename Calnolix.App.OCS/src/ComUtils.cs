/*
 * Talks to devices over the CAN interface by sending request frames through CANInterface.Instance
 * and busy-polling Receive until a reply with the expected id and header byte arrives or a
 * per-call timeout passes. GetControlType and GetNumberOfMenus wrap their requests in the
 * config-mode enter and exit handshakes, while the menu-symbol and function-text readers send
 * their requests directly. GetUnitType collects two configuration replies from a unit, and
 * ParseUnitType matches them against the static frame tables. The class also converts raw CAN ids
 * into unit ids and parses firmware revision strings into the comparable Revision struct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;

using CANMsg = Calnolix.Interop.UsbCan.CANMsg;


namespace Calnolix.App.OCS
{
    /*
     * Revision=AA.BB
     * major = AA
     * minor = BB
     */
    public struct Revision
    {
        /// <summary>
        /// Filled from the digits between the R and the dot by ConvertToRevision.
        /// </summary>
        public uint major;
        public uint minor;

        // Ordered by major, then minor.
        public static bool operator <(Revision a, Revision b)
        {
            // Example: R01.22 < R02.00 because 1 < 2, and R01.22 < R01.30 because the majors tie
            // and 22 < 30.
            return a.major < b.major || (a.major == b.major && a.minor < b.minor);
        }

        /// <summary>
        /// The other three comparisons come from &lt; by swapping or negating its arguments, so
        /// changing the ordering means changing only that one operator.
        /// </summary>
        public static bool operator >(Revision a, Revision b)
        {
            return b < a;
        }

        public static bool operator <=(Revision a, Revision b)
        {
            return !(b < a);
        }

        public static bool operator >=(Revision a, Revision b)
        {
            return !(a < b);
        }

        // The R01.22 form that ConvertToRevision reads.
        public override string ToString()
        {
            // The "00" format pads each part to at least two digits, so major 1 and minor 5 give
            // R01.05. Values of 100 or more print all their digits.
            return "R" + major.ToString("00") + "." + minor.ToString("00");
        }
    }

    static class ComUtils
    {
        #region DA Version Detection

        /*
         * DATypes in config mode are differently determined by DA type    
         */

        public struct TypeFrame
        {
            /// <summary>
            /// One row of a lookup table. type_nr is the value ParseUnitType returns, menu_nr
            /// indexes type_frames_menu, and data0..data3 are compared against the received lever
            /// config bytes.
            /// </summary>
            public byte type_nr;
            public byte menu_nr;
            public byte com;
            public byte data0;
            public byte data1;
            public byte data2;
            public byte data3;

            public TypeFrame(byte _type_nr, byte _menu_nr, byte _com, byte _data0, byte _data1, byte _data2, byte _data3)
            {
                type_nr = _type_nr;
                menu_nr = _menu_nr;
                com = _com;
                data0 = _data0;
                data1 = _data1;
                data2 = _data2;
                data3 = _data3;
            }
        }

        /// <summary>
        /// These are the loop bounds in ParseUnitType and each one equals the length of its table
        /// (11, 5 and 2 rows). Adding a row means updating the matching constant.
        /// </summary>
        private const int NR_TYPES_DA13 = 11;
        private const int NR_TYPES_DA14 = 5;
        private const int NR_TYPES_MENU = 2;
        
        /// <summary>
        /// Only data0..data2 of these rows take part in matching, so the trailing fourth byte is
        /// never compared.
        /// </summary>
        private static TypeFrame[] type_frames_da13 = new[] {
            new TypeFrame( 0,  0, 1, 0xA1, 0xA2, 0xA3, 0x00),
            new TypeFrame( 1,  0, 1, 0xA3, 0xA2, 0xA1, 0x00), 
            new TypeFrame( 2,  0, 1, 0xA6, 0xA5, 0xA4, 0x00), 
            new TypeFrame( 3,  0, 1, 0xB1, 0xB2, 0xB3, 0x00), 
            new TypeFrame( 4,  0, 1, 0xB4, 0xB5, 0xB6, 0x00), 
            new TypeFrame( 5,  1, 1, 0xA2, 0xA3, 0xA1, 0x00), 
            new TypeFrame( 6,  1, 1, 0xA6, 0xA5, 0xA4, 0x00), 
            new TypeFrame( 7,  1, 1, 0xB1, 0xB3, 0xB2, 0x00), 
            new TypeFrame( 8,  1, 1, 0xB4, 0xB5, 0xB6, 0x00), 
            new TypeFrame(11,  0, 1, 0xA2, 0xA1, 0xA1, 0x00), 
            new TypeFrame(13,  0, 1, 0xB1, 0xB1, 0xB2, 0x00)
        };
        
        /// <summary>
        /// All four data bytes of these rows are compared. menu_nr must be 0 or 1 so that it can
        /// index type_frames_menu.
        /// </summary>
        private static TypeFrame[] type_frames_da14 = new[] {
            new TypeFrame( 0,  0, 1, 0xA1, 0xA2, 0xA3, 0xA4), 
            new TypeFrame( 1,  1, 1, 0xA4, 0xA2, 0xA3, 0xA1),
            new TypeFrame( 2,  1, 1, 0xB1, 0xB3, 0xB2, 0xB4),
            new TypeFrame(12,  0, 1, 0xA6, 0xA5, 0xA4, 0xA3),
            new TypeFrame(14,  0, 1, 0xB3, 0xB4, 0xB5, 0xB6)
        };

        /// <summary>
        /// Indexed by menu_nr from the DA13 and DA14 tables. ParseUnitType compares these data
        /// bytes with the received menu config.
        /// </summary>
        private static TypeFrame[] type_frames_menu = new[] {
            new TypeFrame(0, 0, 3, 0x01, 0x01, 0x01, 0x01), 
            new TypeFrame(0, 0, 3, 0x02, 0x02, 0x02, 0x02) 
        };

        /// <summary>
        /// Runs three phases against one clock started at entry: enter config mode, ask for the
        /// control type, then exit config mode. The 10 s timeout covers all three phases together,
        /// not each one. Returns null if the type reply times out, and symbolsize is written only
        /// when a reply is recognised; otherwise it keeps the caller's value.
        /// </summary>
        public static string GetControlType(ref int symbolsize)
        {
            //Try find control type...
            string controlType = null;
            CANMsg receivedFrame = new CANMsg();
            CANMsg expectedFrame = new CANMsg();
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 10);

            // Enter config mode
            CANInterface.Instance.Send(0xE000, 0xFE, 1);
            // Busy-polls with no sleep. A failed Receive, a frame from another id, or a reply
            // whose low byte is not the 0xFE just sent all keep the loop going.
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || (byte)receivedFrame.data != 0xFE)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return controlType;
                }
            }

            // get type of ctrl
            CANInterface.Instance.Send(0xE000, 0x6, 1);
            // Replies with the right id but an unrecognised layout are skipped, and polling
            // continues until one matches or time runs out.
            while (controlType == null)
            {
                if (CANInterface.Instance.Receive(out expectedFrame) >= 0 &&
                     expectedFrame.id == 0xE0600000)
                {
                    // Example for the 4-byte reply 0x86100800: shifted right 24 bits it is 0x86,
                    // and bits 8-15 hold 0x08, which is at least 8. The result is RC_8F with
                    // symbolsize 0x10 = 16; with 0x06 in those bits it would be RC_6F.
                    if (expectedFrame.len >= 4 && (expectedFrame.data >> 24) == 0x86)
                    {
                        if (((expectedFrame.data >> 8) & 0xFF) >= 8)
                        {
                            symbolsize = (int)((expectedFrame.data >> 16) & 0xFF);
                            controlType = "RC_8F";
                        }
                        else
                        {
                            symbolsize = (int)((expectedFrame.data >> 16) & 0xFF);
                            controlType = "RC_6F";
                        }
                    }
                    else if (expectedFrame.len < 4 && (expectedFrame.data >> 8) == 0x86)
                    {
                        symbolsize = (int)(expectedFrame.data & 0xFF);
                        controlType = "RC_6F(old)";
                    }
                }

                if (controlType == null && DateTime.Now - myClock > timeout)
                {
                    return controlType;
                }
            }

            // Exit config mode
            CANInterface.Instance.Send(0xE000, 0xFF, 1);
            // The type found above is returned whether or not this exit handshake completes in
            // time.
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || (byte)receivedFrame.data != 0xFF)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return controlType;
                }
            }

            return controlType;
        }

        /// <summary>
        /// Case-sensitive exact match against the string GetControlType returns, such as RC_8F. A
        /// timeout yields null and therefore false, and the symbol size that was read is discarded.
        /// </summary>
        public static bool VerifyControlType(string model)
        {
            int symbolsize = 0;
            string type = GetControlType(ref symbolsize);

            if (type != null && type.Equals(model))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends 0xFE and waits up to 5 s for a reply on id 0xE0600000 whose low byte echoes it.
        /// </summary>
        public static bool EnterConfigMode()
        {
            CANMsg receivedFrame = new CANMsg();
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 5);

            // Enter config mode
            CANInterface.Instance.Send(0xE000, 0xFE, 1);
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || (byte)receivedFrame.data != 0xFE)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors EnterConfigMode with 0xFF and its own 5 s clock.
        /// </summary>
        public static bool ExitConfigMode()
        {
            CANMsg receivedFrame = new CANMsg();
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 5);

            // Exit config mode
            CANInterface.Instance.Send(0xE000, 0xFF, 1);
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || (byte)receivedFrame.data != 0xFF)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns three layout bytes, or null if entering config mode, the layout reply or leaving
        /// config mode fails. A layout already read is dropped when the exit fails.
        /// </summary>
        public static byte[] GetNumberOfMenus()
        {
            byte[] layout = null;
            CANMsg receivedFrame = new CANMsg();
            // The clock starts before EnterConfigMode runs, so time spent entering counts against
            // this 5 s wait for the layout reply.
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 5);
            
            if (!EnterConfigMode()) {
                return null;   
            }

            // get menu layout of ctrl
            CANInterface.Instance.Send(0xE000, 0x41, 1);
            // Accepts only a 4-byte reply whose top byte is 0x81; the three bytes below it become
            // the layout.
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || receivedFrame.len != 4 ||
                 (byte)(receivedFrame.data >> 24) != 0x81)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return null;
                }
            }
            // Most significant byte first: data 0x81020304 gives the layout {2, 3, 4}.
            // CreateControl in ItemHandler sums these three bytes into its menu count.
            layout = new[] {
                (byte)(receivedFrame.data >> 16),
                (byte)(receivedFrame.data >> 8),
                (byte)(receivedFrame.data)
            }; 

            if (!ExitConfigMode())
            {
                return null;
            }

            return layout;
        }

        /// <summary>
        /// Requests two symbol descriptors for one menu and does not enter config mode itself. One
        /// 2 s budget covers both replies, so a timeout returns what was collected so far: an empty
        /// list or just the first descriptor.
        /// </summary>
        public static List<ulong> GetSymbolsInMenu(ulong menu)
        {
            List<ulong> values = new List<ulong>();
            CANMsg receivedFrame = new CANMsg();
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 2);
            CANMsg receivedFrame2 = new CANMsg();
          
            // Get first symbol desc from menu
            CANInterface.Instance.Send(0xE000, (ulong)(0x4900 | menu), 2);
            // A reply counts only if it is 7 bytes long, has 0x89 in bits 48-55 and echoes the
            // menu's low byte in bits 40-47.
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || receivedFrame.len != 7 ||
                 (byte)(receivedFrame.data >> 48) != 0x89 || (byte)(receivedFrame.data >> 40) != (byte)menu)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return values;
                }
            }
            // The whole data value is stored, header bytes included.
            values.Add(receivedFrame.data);

            // Get second symbol desc from menu
            CANInterface.Instance.Send(0xE000, (ulong)(0x4A00 | menu), 2);
            while (CANInterface.Instance.Receive(out receivedFrame2) < 0 ||
                 receivedFrame2.id != 0xE0600000 || receivedFrame2.len != 7 ||
                 (byte)(receivedFrame2.data >> 48) != 0x8A || (byte)(receivedFrame2.data >> 40) != (byte)menu)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return values;
                }
            }
            values.Add(receivedFrame2.data);

            
            return values;
        }

        /// <summary>
        /// Single-request variant. The reply must be 8 bytes with 0x82 in the top byte and the menu
        /// in the next byte. The full 64-bit data is returned, or 0 after 2 s without a match.
        /// </summary>
        public static ulong GetSymbolsInMenuType1(ulong menu)
        {
            ulong values = 0;
            CANMsg receivedFrame = new CANMsg();
            DateTime myClock = DateTime.Now;
            TimeSpan timeout = new TimeSpan(0, 0, 2);

            // Get first symbol desc from menu
            CANInterface.Instance.Send(0xE000, (ulong)(0x4200 | menu), 2);
            while (CANInterface.Instance.Receive(out receivedFrame) < 0 ||
                 receivedFrame.id != 0xE0600000 || receivedFrame.len != 8 ||
                 (byte)(receivedFrame.data >> 56) != 0x82 || (byte)(receivedFrame.data >> 48) != (byte)menu)
            {
                if (DateTime.Now - myClock > timeout)
                {
                    return values;
                }
            }
            values = receivedFrame.data;
        
            return values;
        }

        public static string GetFunctionText(byte slot)
        {
            string text = "";
            CANMsg receivedFrame = new CANMsg();

            // Every reply on ids matching 0xE0600000 under mask 0xFFFF0000 is read while Receive
            // returns a positive value, and each frame adds six characters.
            CANInterface.Instance.Send(0xE000, (ulong)(0x4B00 | slot), 2);
            while (CANInterface.Instance.Receive(out receivedFrame, 0xE0600000, 0xFFFF0000, 1) > 0)
            {
                text += ConvertToString(receivedFrame.data);
            }

            // Drops every character that is not an ASCII letter, digit or newline, which includes
            // spaces and zero bytes.
            Regex regex = new Regex("[^a-zA-Z0-9\n]");
            //Remove non alphanumeric chars
            return regex.Replace(text, "");
        }

        public static string GetFunctionTextType1(ulong menu, byte function)
        {
            string text = "";
            CANMsg receivedFrame = new CANMsg();
            
            // For menu 2 and function 5 the request is 0x430205, sent as 3 bytes.
            CANInterface.Instance.Send(0xE000, (ulong)(0x430000 | (menu << 8) | function), 3);
            string raw_text = "";
            while (CANInterface.Instance.Receive(out receivedFrame, 0xE0600000, 0xFFFF0000, 1) > 0)
            {
                raw_text += ConvertToString(receivedFrame.data);
            }

            int i = 0;
            // Newlines are inserted before filtering, so characters removed afterwards shorten
            // lines, and some lines end up under 10 characters.
            foreach (char c in raw_text) // EOL every 10 chars
            {
                text += c;
                i++;
                if (i == 10)
                {
                    i = 0;
                    text += "\n";
                }
            }

            Regex regex = new Regex("[^a-zA-Z0-9\n]");
            //Remove non alphanumeric chars
            text = regex.Replace(text, "");
            // Removes trailing newlines, such as the one added when the raw length is an exact
            // multiple of 10.
            return text.TrimEnd('\n');
        }

        /// <summary>
        /// Takes the low six bytes, most significant first, one char per byte; the top two bytes of
        /// the 64-bit value are ignored. res starts as null, and appending a char to null yields a
        /// one-character string.
        /// </summary>
        private static string ConvertToString(ulong data)
        {
            string res = null;
            for (int i = 5; i >= 0; i--)
            {
                res += (char)((data >> 8 * i) & 0xFF);
            }
            return res;
        }
        #endregion

        #region UnitID Unit Offset Handling

        /// <summary>
        /// Standard-frame messages return 0. For extended ones the id is converted by
        /// fromMotorolaId, reduced to its low 21 bits and then reduced by offset, which can give a
        /// negative result when offset is larger.
        /// </summary>
        public static long ReadId(CANMsg msg, long offset)
        {
            long id = 0;

            if ((msg.flags & Calnolix.Interop.UsbCan.CANMSG_EXTENDED) != 0)
            {
                id = (long)(((Calnolix.Interop.UsbCan.fromMotorolaId(msg.id, true) &
                                     0x1FFFFF) - offset)); // Extended, so remove the serial number bits
            }

            return id;
        }

        /// <summary>
        /// Integer division maps two consecutive ids to one value: with offset 1, id 4 gives 4/2+1
        /// = 3 and id 5 gives 5/2+1 = 3. The arithmetic is unsigned, so an offset greater than id +
        /// 1 wraps around.
        /// </summary>
        public static uint ConvertCanId(uint id, uint offset)
        {
            return (id + 1 - offset) / 2 + 1;
        }

        /// <summary>
        /// Returns true in every case. type stays 0xFF unless a menu-config reply arrives and
        /// ParseUnitType matches it. The method sends 0xFE then 0x00 to the unit, reads every reply
        /// whose top id byte is 0x03, and finally sends 0xFF.
        /// </summary>
        public static bool GetUnitType(uint id, string model, out int type)
        {
            UInt64 tmp = 0;

            byte[] readleverconfig = new byte[4];
            byte[] readmenuconfig = new byte[4];

            CANMsg msg;
            
            type = 0xFF;

            Calnolix.Interop.UsbCan.FlushCan();
             
            Thread.Sleep(100);
            // Keeps the low 24 bits of id and forces the top byte to 0x03.
            CANInterface.Instance.Send(0x03000000 | (id & 0x00FFFFFF), 0xFE, 1, true);
            Thread.Sleep(100);
            CANInterface.Instance.Send(0x03000000 | (id & 0x00FFFFFF), 0x00, 1, true);
           
            while (CANInterface.Instance.Receive(out msg, 0x03000000, 0xFF000000, 1) > 0)
            {
                if ((msg.id >> 24) == 0x03)
                {
                    if (model.Equals("DA13")) // Workaround as its the only unit with a bug.
                    {
                        // For DA13 the data is shifted up one byte before parsing, so 0x02A1A2A3
                        // becomes 0x02A1A2A300 and the selector lands at bit 32 and above.
                        tmp = msg.data << 8;
                    }
                    else
                    {
                        tmp = msg.data;
                    }

                    // tmp >> 32 compares all of the upper 32 bits, so the selector must be the
                    // only value above the four config bytes.
                    if (tmp >> 32 == 0x02)
                    {
                        readleverconfig[0] = (byte)(tmp >> 24);
                        readleverconfig[1] = (byte)(tmp >> 16);
                        readleverconfig[2] = (byte)(tmp >> 8);
                        readleverconfig[3] = (byte)tmp;
                    }

                    // Parsing happens on the menu reply using whatever lever bytes are stored at
                    // that moment. The lever reply must therefore arrive first, or zeros are
                    // compared. A later menu reply overwrites type.
                    if (tmp >> 32 == 0x04)
                    {
                        readmenuconfig[0] = (byte)(tmp >> 24);
                        readmenuconfig[1] = (byte)(tmp >> 16);
                        readmenuconfig[2] = (byte)(tmp >> 8);
                        readmenuconfig[3] = (byte)tmp;

                        type = ParseUnitType(model, readleverconfig, readmenuconfig);
                    }

                }
            }
            CANInterface.Instance.Send(0x03000000 | (id & 0x00FFFFFF), 0xFF, 1, true); 
            Thread.Sleep(100);

            return true;
        }

        /// <summary>
        /// DA13 matches three lever and three menu bytes; any other model is looked up in the DA14
        /// table using all four. Example: DA13 with lever A1 A2 A3 and menu 01 01 01 matches row 0
        /// (menu_nr 0) and returns 0. No match returns 255. The arrays need at least three entries
        /// for DA13 and four for any other model.
        /// </summary>
        public static int ParseUnitType(string model, byte[] cfgLever, byte[] cfgMenu)
        {
            int i = 0;

            byte type = 255;

            if (model == "DA13")
            {
                for (i = 0; i < NR_TYPES_DA13; i++)
                {
                    if (cfgLever[0] == type_frames_da13[i].data0 &&
                        cfgLever[1] == type_frames_da13[i].data1 &&
                        cfgLever[2] == type_frames_da13[i].data2 &&
                        cfgMenu[0] == type_frames_menu[type_frames_da13[i].menu_nr].data0 &&
                        cfgMenu[1] == type_frames_menu[type_frames_da13[i].menu_nr].data1 &&
                        cfgMenu[2] == type_frames_menu[type_frames_da13[i].menu_nr].data2)
                    {
                        type = type_frames_da13[i].type_nr;
                        break;
                    }
                }
            }
            else // DA14 
            {
                for (i = 0; i < NR_TYPES_DA14; i++)
                {
                    if (cfgLever[0] == type_frames_da14[i].data0 &&
                        cfgLever[1] == type_frames_da14[i].data1 &&
                        cfgLever[2] == type_frames_da14[i].data2 &&
                        cfgLever[3] == type_frames_da14[i].data3 &&
                        cfgMenu[0] == type_frames_menu[type_frames_da14[i].menu_nr].data0 &&
                        cfgMenu[1] == type_frames_menu[type_frames_da14[i].menu_nr].data1 &&
                        cfgMenu[2] == type_frames_menu[type_frames_da14[i].menu_nr].data2 &&
                        cfgMenu[3] == type_frames_menu[type_frames_da14[i].menu_nr].data3)
                    {
                        type = type_frames_da14[i].type_nr;
                        break;
                    }
                }
            }
            
            return type;
        }

        #endregion

        #region Firmware Revision Convertion

        /// <summary>
        /// Example R01.22: the R is at 0 and the dot at 3, so major is Substring(1, 2) = 01 and
        /// minor is Substring(4, 2) = 22. Without an R, IndexOf returns -1 and major is everything
        /// before the dot, so 01.22 parses the same. Without a dot, Substring throws, and
        /// UInt32.Parse throws on non-digits.
        /// </summary>
        public static Revision ConvertToRevision(string rev)
        {
            Revision res = new Revision();
            
            //e.g R01.22
            string major = rev.Substring(rev.IndexOf("R")+1, rev.IndexOf(".") - rev.IndexOf("R")-1);
            string minor = rev.Substring(rev.IndexOf(".")+1, rev.Length - (rev.IndexOf(".") + 1)); 

            res.major = UInt32.Parse(major);
            res.minor = UInt32.Parse(minor);

            return res;
        }

        #endregion
    }
}
