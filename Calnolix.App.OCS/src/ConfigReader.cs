/*
 * Reads the menu layout of a connected device while it is in configuration mode and rebuilds that
 * layout on the open work views. ReadConfig walks the tab pages in order. It sends crane and extra
 * tabs to a symbol reader and on-off tabs to a text reader, using the older single-word protocol
 * when oldRC is set and the two-word protocol otherwise. The readers decode device words into
 * MenuText and MenuSymbol records. The Place methods then turn texts into new function items, find
 * existing symbol items in the shared functions container by model code, and put both onto the
 * view at the coordinate of the matching upper port.
 */
using System;
using System.Collections.Generic;

namespace Calnolix.App.OCS
{
    class ConfigReader
    {
        /// <summary>
        /// Text slot of one menu: the 1-based position in the menu, the device text id and the text
        /// fetched for that id.
        /// </summary>
        private class MenuText
        {
            private byte position;
            private byte textId;
            private string text;

            public byte Position
            {
                get { return position; }
                set { position = value; }
            }

            public byte TextId
            {
                get { return textId; }
                set { textId = value; }
            }

            public string Text
            {
                get { return text; }
                set { text = value; }
            }
        }

        /// <summary>
        /// Symbol slot of one menu: the 1-based position and the nonzero picture id read from the
        /// device.
        /// </summary>
        private class MenuSymbol
        {
            private byte position;
            private byte pictureId;

            public byte Position
            {
                get { return position; }
                set { position = value; }
            }

            public byte PictureId
            {
                get { return pictureId; }
                set { pictureId = value; }
            }
        }

        /// <summary>
        /// Config mode must be entered before any menu read and left afterwards, also when a read
        /// throws.
        /// </summary>
        public static void ReadConfig(bool oldRC = false)
        {
            // Counts the crane and extra tabs seen so far. On-off tabs come after them, so
            // subtracting this count from the tab index gives the on-off menu index; for example,
            // tabs Crane, Extra, On-Off give the on-off tab index 2 - 2 = 0.
            int craneOrExtraCount = 0;
            // Shared by every on-off tab in the old protocol and advanced by ReadMenuTextsType1,
            // so text ids keep counting across tabs instead of starting again at 1 for each tab.
            byte textItemIndex = 0x00;

            if(!ComUtils.EnterConfigMode())
            {
                throw new Exception("Failed to enter symbol configuration mode!");
            }

            try
            {
            for (int i = 0; i < TabPageControl.Instance.tabControl1.TabCount; i++ )
            {
                WorkViewCtrl wvc =
                    (WorkViewCtrl)(TabPageControl.Instance.tabControl1.Controls)[i];
                // The tab type is the tab text up to its first space, so each tab text must
                // contain a space. Without one, IndexOf returns -1 and Substring throws, and the
                // catch below then leaves config mode and rethrows.
                string tabType = wvc.Text.Substring(0, wvc.Text.IndexOf(" "));

                if (tabType.Equals(SingletonTranslator.Instance.translate("TabPageControl.wvc.Text.Crane"))
                    || tabType.Equals(SingletonTranslator.Instance.translate("TabPageControl.wvc.Text.Extra")))
                {
                    craneOrExtraCount++;
                    if (oldRC)
                    {
                        ReadMenuSymbolsType1(i, ref wvc);
                    }
                    else
                    {
                        // In the new protocol the tab index itself is the menu index for crane and
                        // extra tabs.
                        ReadMenuFunctions(i, false, ref wvc);
                    }
                }
                else if (tabType.Equals(SingletonTranslator.Instance.translate("TabPageControl.wvc.Text.On-Off")))
                {
                    if (oldRC)
                    {
                        ReadMenuTextsType1(i - craneOrExtraCount, ref wvc, ref textItemIndex);
                    }
                    else
                    {
                        ReadMenuFunctions(i - craneOrExtraCount, true, ref wvc);
                    }
                }


            }
            }
            catch
            {
                // Leaves config mode on any failure, ignoring whether the exit succeeds, and
                // rethrows so the caller sees the original exception rather than an exit failure.
                ComUtils.ExitConfigMode();
                throw;
            }

            // Reached only after every tab was read; a failed exit here is reported as its own
            // error.
            if(!ComUtils.ExitConfigMode())
            {
                throw new Exception("Failed to exit symbol configuration mode!");
            }
        }

        private static void ReadMenuFunctions(int viewIndex, bool onOff, ref WorkViewCtrl wvc)
        {
            List<MenuText> texts = new List<MenuText>();
            List<MenuSymbol> symbols = new List<MenuSymbol>();

            // Menu numbers are 1-based, and on-off menus set bit 0x80. On-off menu index 2 is
            // requested as 3 | 0x80 = 0x83, while crane menu index 2 is requested as 3.
            ulong protocol = (ulong)viewIndex + 1;
            protocol = onOff ? protocol | 0x80 : protocol;
            List<ulong> list = ComUtils.GetSymbolsInMenu(protocol);

            string what = onOff ? "On-Off menu " : "Crane/Extra menu ";

            // A reply must hold exactly two words, one per half of the menu; any other count fails
            // the whole read.
            if (list.Count == 2)
            {
                ReadTextAndSymbolNumbers(list, ref texts, ref symbols);

                foreach (MenuText mt in texts)
                {
                    // Each text id is resolved to its string with a separate device request. A
                    // null or empty reply aborts the read and names the 1-based menu and the
                    // position.
                    string textString = ComUtils.GetFunctionText(mt.TextId);
                    if (!string.IsNullOrEmpty(textString))
                    {
                        mt.Text = textString;
                    }
                    else
                    {
                        throw new Exception("Failed the read text string for " + what + (viewIndex + 1) + ", function " + mt.Position);
                    }
                }
            }
            else
            {
                throw new Exception("Failed to read symbol configuration for " + what + (viewIndex + 1));
            }

            // Texts are placed before symbols, and both look up the upper port with the same
            // position in this view's menu list.
            PlaceTexts(wvc, texts, viewIndex);
            PlaceSymbols(wvc, symbols, viewIndex);
        }

        /// <summary>
        /// Splits the two reply words into text and symbol slots for positions 1 to 8. In each
        /// word, bits 32 to 39 hold flags and the low four bytes hold one id per position, most
        /// significant byte first. A set flag marks the byte as a text id. A clear flag marks it as
        /// a picture id, and a zero picture id is an empty slot that is skipped. Example: word
        /// 0x010A000005 has flag byte 0x01, so position 1 is text 0x0A, positions 2 and 3 are
        /// empty, and position 4 shows picture 5.
        /// </summary>
        private static void ReadTextAndSymbolNumbers(List<ulong> protocols, ref List<MenuText> texts, ref List<MenuSymbol> symbols)
        {
            byte rowAg = (byte)(protocols[0] >> 32);
            byte rowBh = (byte)(protocols[1] >> 32);

            // The first word covers positions 1 to 4, tested by flag bits 0 to 3; position 1 sits
            // in bits 24 to 31.
            for (byte i = 0; i < 4; i++)
            {
                if (((rowAg >> i) & 1) == 1)
                {
                    MenuText mt = new MenuText();
                    mt.Position = (byte)(i + 1);
                    mt.TextId = (byte)(protocols[0] >> ((3 - i) * 8));

                    texts.Add(mt);
                }
                else
                {
                    byte pictureId = (byte)(protocols[0] >> ((3 - i) * 8));

                    if (pictureId != 0)
                    {
                        MenuSymbol ms = new MenuSymbol();
                        ms.Position = (byte)(i + 1);
                        ms.PictureId = (byte)(protocols[0] >> ((3 - i) * 8));

                        symbols.Add(ms);
                    }
                }
            }
            // The second word covers positions 5 to 8, but its flags are read from bits 4 to 7 of
            // its flag byte, so bit 4 decides position 5.
            for (byte i = 0; i < 4; i++)
            {
                if (((rowBh >> (i + 4)) & 1) == 1)
                {
                    MenuText mt = new MenuText();
                    mt.Position = (byte)(i + 5);
                    mt.TextId = (byte)(protocols[1] >> ((3 - i) * 8));

                    texts.Add(mt);
                }
                else
                {
                    byte pictureId = (byte)(protocols[1] >> ((3 - i) * 8));

                    if (pictureId != 0)
                    {
                        MenuSymbol ms = new MenuSymbol();
                        ms.Position = (byte)(i + 5);
                        ms.PictureId = (byte)(protocols[1] >> ((3 - i) * 8));

                        symbols.Add(ms);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an up and a down function item for each text and places the up item on the view.
        /// The up code is "FT" followed by the text id padded to three digits. The down code is
        /// "FT0" followed by the id plus 32, and each descriptor names the other as its pair. For
        /// example, id 5 gives FT005 and FT037, and id 10 gives FT010 and FT042. Both items are
        /// handed to ItemHandler with the functions container body.
        /// </summary>
        private static void PlaceTexts(WorkViewCtrl wvc, List<MenuText> texts, int viewIndex)
        {
            foreach (MenuText mt in texts)
            {
                string funcDescStrUp = "";
                string funcDescStrDown = "";

                if (mt.TextId < 10)
                {
                    funcDescStrUp = "FT00" + mt.TextId;
                }
                else
                {
                    funcDescStrUp = "FT0" + mt.TextId;
                }

                funcDescStrDown = "FT0" + (mt.TextId + 32);

                XmlFunctionDescriptor funcUp = new XmlFunctionDescriptor(
                    "function", funcDescStrUp, mt.Text, 1,
                    (System.Drawing.Image)GUIUtils.DrawFunction(mt.Text).Clone(),
                    funcDescStrDown);

                XmlFunctionDescriptor funcDn = new XmlFunctionDescriptor(
                    "function", funcDescStrDown, mt.Text, 1,
                    (System.Drawing.Image)GUIUtils.DrawFunction(mt.Text).Clone(),
                    funcDescStrUp);

                UIItem textControlUp;
                new ItemHandler(funcUp, mt.Text, TabPageControl.Instance.menuContainerFunctions.flpBody, out textControlUp);
                new ItemHandler(funcDn, mt.Text, (TabPageControl.Instance.menuContainerFunctions.flpBody));

                // Places the up item at the first port of this menu that is an upper port and
                // whose section number equals the text position. When no port matches, nothing is
                // placed on the view.
                for (int k = 0; k < (((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList).Count; k++)
                {
                    FuncPort fp = (FuncPort)(((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList)[k];
                    if (fp.SecNum == mt.Position && fp.Upper == true)
                    {
                        wvc.ControlObject.AddItemFromSave(textControlUp, fp.Coord);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Finds symbol items already present in the functions container by model code and places
        /// them on the view. The code is "F" followed by the picture id zero-padded to three
        /// digits: 7 gives F007, 42 gives F042 and 200 gives F200. Only the first container item
        /// with that model is used. A symbol with no such item, or with no matching upper port, is
        /// not placed.
        /// </summary>
        private static void PlaceSymbols(WorkViewCtrl wvc, List<MenuSymbol> symbols, int viewIndex)
        {
            foreach (MenuSymbol ms in symbols)
            {
                string searchString = "";

                if (ms.PictureId < 10)
                {
                    searchString = "F00" + ms.PictureId;
                }
                else if (ms.PictureId < 100)
                {
                    searchString = "F0" + ms.PictureId;
                }
                else
                {
                    searchString = "F" + ms.PictureId;
                }

                foreach (UIItem ui in TabPageControl.Instance.menuContainerFunctions.flpBody.Controls)
                {
                    if (ui.ParentItem.Model.Equals(searchString))
                    {

                        for (int k = 0; k < (((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList).Count; k++)
                        {
                            FuncPort fp = (FuncPort)(((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList)[k];
                            if (fp.SecNum == ms.Position && fp.Upper == true)
                            {
                                wvc.ControlObject.AddItemFromSave(ui, fp.Coord);
                                break;
                            }
                        }
                        // Stops scanning the container once a matching item is found, whether or
                        // not a port took it.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Old protocol for crane and extra menus: one word per menu, requested with the 1-based
        /// menu number and no on-off bit.
        /// </summary>
        private static void ReadMenuSymbolsType1(int viewIndex, ref WorkViewCtrl wvc)
        {
            List<MenuSymbol> symbols = new List<MenuSymbol>();

            ulong spoolIndex = (ulong)viewIndex + 1;
            ulong symbolsWord = ComUtils.GetSymbolsInMenuType1(spoolIndex);

            ReadSymbolNumbersType1(symbolsWord, ref symbols);

            PlaceSymbols(wvc, symbols, viewIndex);
        }

        /// <summary>
        /// Old protocol for on-off menus: asks the device for text slots 1 to 4 of the menu one at
        /// a time and keeps each slot that returns a non-empty string.
        /// </summary>
        private static void ReadMenuTextsType1(int viewIndex, ref WorkViewCtrl wvc, ref byte textId)
        {
            List<MenuText> texts = new List<MenuText>();

            ulong spoolIndex = (ulong)viewIndex + 1;
            for (byte i = 0; i <= 3; i++)
            {
                string textString = ComUtils.GetFunctionTextType1(spoolIndex, (byte)(i + 1));
                if (!string.IsNullOrEmpty(textString))
                {
                    MenuText mt = new MenuText();
                    // Slot n is placed at menu position n + 1, so slot 1 lands on position 2 and
                    // slot 4 on position 5.
                    mt.Position = (byte)(i + 2);
                    // Increments the shared counter first and stores the new value. With the
                    // counter at 0, the first text found gets id 1, and texts on later tabs
                    // continue from there.
                    mt.TextId = textId += (byte)1;
                    mt.Text = textString;

                    texts.Add(mt);
                }
            }
            PlaceTextsType1(wvc, texts, viewIndex);

        }

        /// <summary>
        /// Decodes six picture ids for positions 1 to 6 from the low six bytes of the word.
        /// Position 1 is in bits 40 to 47 and position 6 in bits 0 to 7; zero bytes are empty
        /// positions.
        /// </summary>
        private static void ReadSymbolNumbersType1(ulong symbolProtocol, ref List<MenuSymbol> symbols)
        {
            for (byte i = 0; i < 6; i++)
            {
                byte pictureId = (byte)(symbolProtocol >> ((5 - i) * 8));

                if (pictureId != 0)
                {
                    MenuSymbol ms = new MenuSymbol();
                    ms.Position = (byte)(i + 1);
                    ms.PictureId = pictureId;

                    symbols.Add(ms);
                }
            }
        }

        /// <summary>
        /// Same placement as PlaceTexts but with "T" codes for the old protocol: id 3 gives T003
        /// and T035, and id 12 gives T012 and T044.
        /// </summary>
        private static void PlaceTextsType1(WorkViewCtrl wvc, List<MenuText> texts, int viewIndex)
        {
            foreach (MenuText mt in texts)
            {
                string funcDescStrUp = "";
                string funcDescStrDown = "";

                if (mt.TextId < 10)
                {
                    funcDescStrUp = "T00" + mt.TextId;
                }
                else
                {
                    funcDescStrUp = "T0" + mt.TextId;
                }

                funcDescStrDown = "T0" + (mt.TextId + 32);

                XmlFunctionDescriptor funcUp = new XmlFunctionDescriptor(
                    "function", funcDescStrUp, mt.Text, 1,
                    (System.Drawing.Image)GUIUtils.DrawFunction(mt.Text).Clone(),
                    funcDescStrDown);

                XmlFunctionDescriptor funcDn = new XmlFunctionDescriptor(
                    "function", funcDescStrDown, mt.Text, 1,
                    (System.Drawing.Image)GUIUtils.DrawFunction(mt.Text).Clone(),
                    funcDescStrUp);

                UIItem textControlUp;
                new ItemHandler(funcUp, mt.Text, TabPageControl.Instance.menuContainerFunctions.flpBody, out textControlUp);
                new ItemHandler(funcDn, mt.Text, (TabPageControl.Instance.menuContainerFunctions.flpBody));

                for (int k = 0; k < (((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList).Count; k++)
                {
                    FuncPort fp = (FuncPort)(((CtrlItem)wvc.ControlObject.ParentItem).MenuList[viewIndex] as System.Collections.ArrayList)[k];
                    if (fp.SecNum == mt.Position && fp.Upper == true)
                    {
                        wvc.ControlObject.AddItemFromSave(textControlUp, fp.Coord);
                        break;
                    }
                }
            }
        }
    }
}
