/*
 * Turns the layout held by ItemSupervisor into programming messages and uploads them over CAN,
 * either to each placed unit or to the control. CompileUnits and CompileControls store the
 * progress form, refuse to start while tCompileWorker is set, create a one-count semaphore and
 * start a worker thread. The worker assembles message structs into MessageListUnit or
 * MessageListControl, then a Construct method sends them in list order. Sends are paced by a
 * handshake: CurrentData holds the expected reply, ReceiveCanMsg releases Sem only when a reply's
 * data equals it, and each WaitOne waits up to 10 seconds for that release.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using Calnolix.Interop;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Handles the programming of the Itemsystem.
    /// </summary>
    internal class ItemProgrammer
    {
        // Thread for background work
        public Thread  tCompileWorker;

        // Messages for CAN
        ArrayList MessageListUnit     = new ArrayList();
        /// <summary>
        /// Holds boxed CanMsgSetNumMenus, CanMsgControlType1, CanMsgControlType3 and their text
        /// structs in send order; the Construct methods tell them apart by exact runtime type and
        /// skip any item whose type they do not test for.
        /// </summary>
        ArrayList MessageListControl  = new ArrayList();

        // Current Data on CAN
        ulong CurrentData;

        // Semophore lock
        Semaphore Sem;

        //Progress form
        ProgramForm prgForm;

        // Local constructor
        private ItemProgrammer()
        {
        }

        // Singleton
        private sealed class SingletonCreator
        {
            // Read-only instance of Singleton (threadsafe - by internal rules)
            private readonly static ItemProgrammer _instance = new ItemProgrammer();

            // Read-only singleton instance
            public static ItemProgrammer CreatorInstance
            {
                get { return _instance; }
            }
        }
        // Instance (Singleton)
        public static ItemProgrammer Instance
        {
            // Both worker threads and ReceiveCanMsg work on this one instance, so the message
            // lists, CurrentData and Sem are shared by every programming run.
            get { return SingletonCreator.CreatorInstance; }
        }

        #region Programming framework

        /// <summary>
        /// Public function to run Compile on a background thread.
        /// </summary>
        public void CompileUnits(ProgramForm form)
        {
            // Save form
            prgForm = form;

            // Create new thread...or something...
            if (tCompileWorker != null)
            {
              // Unit and control compiles share tCompileWorker, so only one of them can run at a
              // time; the status still goes to the form just passed in, since prgForm was
              // overwritten above.
              prgForm.SetUnitStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetUnitStatus.alreadystarted"));
                return;
            }

            // Start compile
            Sem = new Semaphore(1, 1);
            // The semaphore was just created with one free count, which the first WaitOne of the
            // upload consumes; tCompileWorker is cleared again in the worker's finally block,
            // which reopens the guard above.
            tCompileWorker = new Thread(CompileUnitWorker);
            tCompileWorker.Start();
        }

        /// <summary>
        /// Public function to run Compile on a background thread.
        /// </summary>
        public void CompileControls(ProgramForm form)
        {
            // Save form
            prgForm = form;

            // Create new thread...or something...
            if (tCompileWorker != null)
            {
              // Same guard as for units: a running unit compile also blocks a control compile.
              prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.alreadystarted"));
                return;
            }

            // Start compile
            Sem = new Semaphore(1, 1);
            tCompileWorker = new Thread(CompileControlWorker);
            tCompileWorker.Start();
        }

        /// <summary>
        /// CAN Programming thread.
        /// </summary>
        public void CompileUnitWorker()
        {
            try
            {
                // Unit programming needs at least one unit and a control, because each unit's
                // lever and menu bytes are looked up in the control's menu list.
                if (ItemSupervisor.Instance.UnitList.Count > 0)
                {
                    if (ItemSupervisor.Instance.ControlItem != null)
                    {
                        // Status goes to the form in three steps: assembling, uploading, then
                        // done.
                        prgForm.SetUnitStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetUnitStatus.AssemConf"));
                        AssembleUnits();

                        prgForm.SetUnitStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetUnitStatus.Upload"));
                        ConstructUnitMessage();

                        prgForm.SetUnitStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetUnitStatus.Done"));
                    }
                    else
                        throw new Exception("Can't program units without a control");
                }
                else
                    throw new Exception("No units to program.");
            }
            catch (Exception e)
            {
                // A run that failed while assembling leaves no messages for the next one.
                MessageListUnit.Clear();
                prgForm.SetUnitStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetUnitStatus.fail"));
                // Any failure, including a handshake timeout from ConstructUnitMessage, ends up
                // here; the run is marked failed and the error text is shown from the worker
                // thread.
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Indicate completition of compile
                tCompileWorker = null;
            }
        }

        /// <summary>
        /// CAN Programming thread.
        /// </summary>
        public void CompileControlWorker()
        {
            try
            {
                if (ItemSupervisor.Instance.ControlItem != null)
                {
                    string controlModel = ItemSupervisor.Instance.ControlItem.Model;

                    // The control model string selects the protocol: "RC_6F(old)" uses the type 1
                    // assembler and sender, while "RC_6F" and "RC_8F" both use the type 3 pair.
                    if (controlModel.Equals("RC_6F(old)")) // Type 1
                    {
                        // ComUtils.VerifyControlType must return true for the chosen model before
                        // anything is assembled; otherwise the run fails with a message.
                        if (ComUtils.VerifyControlType(controlModel))
                        {
                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.AssemConf"));
                            AssembleControlType1();

                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.Upload"));
                            ConstructControlMessageType1();
                        }
                        else
                            throw new Exception("Different control detected in system");
                    }
                    else if (controlModel.Equals("RC_6F")) // Type 2
                    {
                        if (ComUtils.VerifyControlType(controlModel))
                        {
                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.AssemConf"));
                            AssembleControlType3();

                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.Upload"));
                            ConstructControlMessageType3();
                        }
                        else
                            throw new Exception("Different control detected in system");
                    }
                    else if (controlModel.Equals("RC_8F")) // Type 3
                    {
                        if (ComUtils.VerifyControlType(controlModel))
                        {
                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.AssemConf"));
                            AssembleControlType3();

                            prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.Upload"));
                            ConstructControlMessageType3();
                        }
                        else
                            throw new Exception("Different control detected in system");
                    }
                    else
                        throw new Exception("This control can not be programmed.");
                }
                else
                    throw new Exception("No control exists, please choose control.");

                // Reached only when one of the three model branches finished without throwing.
                prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.Done"));
            }
            catch (Exception e)
            {
                // Drops messages left by a failed assembly or upload, so the next run starts from
                // an empty list.
                MessageListControl.Clear();
                prgForm.SetControlStatus(SingletonTranslator.Instance.translate("ItemProgrammer.SetControlStatus.fail"));
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Indicate completition of compile
                tCompileWorker = null;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Build up Unit Messages to program for all units in the system.
        /// </summary>
        private void AssembleUnits()
        {
            // One CanMsgUnit is queued for each unit that is both placed and connected; other
            // units get no message.
            foreach (UnitItem unit in ItemSupervisor.Instance.UnitList)
            {
                // Only assemble properly placed valves
                if(unit.Placed && unit.Connected)
                {
                    int funcPortCount = 0;
                    // Lever and menu arrays have four slots; id and freq are filled next and size
                    // only after the ports are counted.
                    CanMsgUnit newUnit = new CanMsgUnit(0, new byte[4], new byte[4], 0, 0, true);
                    newUnit.id = unit.CanID;
                    newUnit.freq = unit.Frequency;

                    //Look at all valves
                    foreach (ValveItem valve in ItemSupervisor.Instance.ValveList)
                    {
                        // Every port of every valve is scanned, and funcPortCount counts those
                        // owned by this unit, whether or not their function port has an owner.
                        foreach (Port valPort in valve.PortList)
                        {
                            if (valPort.Owner != null)
                                if (valPort.Owner.Equals(unit))
                                {
                                    // Maps the valve port to its function port: B-section ports
                                    // use index SecNum - 1, others SecNum + Sections - 1. With
                                    // Sections = 3 and SecNum = 2, a B port reads index 1 and
                                    // another port reads index 4, so the list holds the B sections
                                    // first.
                                    FuncPort funcport = (FuncPort)valve.FuncPortList[valPort.SectionB ? valPort.SecNum - 1 : valPort.SecNum + valve.Sections - 1];
                                    if (funcport.Owner != null)
                                    {
                                        byte menu = 0x00;
                                        byte button = 0x00;
                                        bool aside = true;

                                        // Models starting with "FX" are looked up under the "F"
                                        // form with the same digits, so "FX12" is searched as
                                        // "F12" in the control's menus.
                                        if (funcport.Owner.Model.Substring(0, 2).Equals("FX"))
                                            RetriveCtrlSettings("F" + funcport.Owner.Model.Substring(2), ref menu, ref button, ref aside);
                                        else
                                            RetriveCtrlSettings(funcport.Owner.Model, ref menu, ref button, ref aside);

                                        // B-section ports fill lever slots from the front, others
                                        // from the back: with SizeUnits = 4 and funcPortCount = 1,
                                        // a B port writes slot 1 and another writes slot 2. The
                                        // byte is 0xA0 or 0xB0, chosen by aside, OR'd with the
                                        // button; aside with button 3 gives 0xA3.
                                        newUnit.lever[valPort.SectionB ? funcPortCount : unit.SizeUnits - funcPortCount - 1] = (byte)((aside ? 0xA0 : 0xB0) | button);
                                        newUnit.menu[valPort.SectionB ? funcPortCount : unit.SizeUnits - funcPortCount - 1] = menu;
                                    }
                                    // Counted even when the function port has no owner, so that
                                    // slot stays zero and later ports keep their positions.
                                    funcPortCount++;
                                }
                        }
                    }
                    // size is the payload length, one command byte plus one byte per counted port,
                    // so four ports give 5; ConstructUnitMessage builds payload values only for
                    // sizes 5 and 4.
                    newUnit.size = (byte)(funcPortCount + 1);
                    MessageListUnit.Add(newUnit);
                }
            }
        }

        /// <summary>
        /// Build up Control Messages to program for Control type 1
        /// </summary>
        private void AssembleControlType1()
        {
            if (ItemSupervisor.Instance.ControlItem != null)
            {
                CtrlItem control = ItemSupervisor.Instance.ControlItem;
                // The first queued message carries MenuLayout, of which the senders read the first
                // three bytes.
                CanMsgSetNumMenus cmsNumMenus = new CanMsgSetNumMenus(control.MenuLayout);
                MessageListControl.Add(cmsNumMenus);
                // Rows below MenuLayout[0] + MenuLayout[1] become symbol messages; later rows
                // become text messages, one per port read.
                for (int row = 0; row < control.MenuList.Count; row++)
                {
                    CanMsgControlType1 newMessageControl1 = new CanMsgControlType1(0);
                    // Starts with the menu number, so after each column shifts it left a byte, the
                    // number ends up above the symbol bytes.
                    newMessageControl1.symbolmenu = (ulong)(row + 1);
                    // Only the first half of each row's port list is read.
                    for (int column = 0; column < ((ArrayList)control.MenuList[row]).Count / 2; column++)
                    {
                        FuncPort port = (FuncPort)((ArrayList)control.MenuList[row])[column];

                        if (row < (control.MenuLayout[0] + control.MenuLayout[1]))
                        {
                            ulong model = 0;
                            if (port.Owner != null)
                                model = ulong.Parse(((FuncItem)port.Owner).Model.Remove(0, 1)); //ta bort framför F
                            // Appends the model number as a new low byte. Row 0 with ports F3, F7
                            // and an empty port goes 0x01, 0x0103, 0x010307, 0x01030700; an empty
                            // port adds a zero byte.
                            newMessageControl1.symbolmenu = newMessageControl1.symbolmenu << 8;
                            newMessageControl1.symbolmenu = newMessageControl1.symbolmenu | model;
                        }
                        else
                        {
                            // Text rows are numbered from 1: with MenuLayout[0] + MenuLayout[1] =
                            // 3, row 3 gives menu 1 and row 4 gives menu 2. A port without owner
                            // still queues a text message, with null text.
                            if (port.Owner != null)
                                AddNewText(port.Owner.Name, port.SecNum, row - ((control.MenuLayout[0] + control.MenuLayout[1]) - 1));
                            else
                                AddNewText(null, port.SecNum, row - ((control.MenuLayout[0] + control.MenuLayout[1]) - 1));
                        }
                    }

                    // Text rows queue only their text messages, never a symbol message.
                    if (row < (control.MenuLayout[0] + control.MenuLayout[1]))
                        MessageListControl.Add(newMessageControl1);
                }
            }
        }

        /// <summary>
        /// Build up Control Messages to program for Control type 3
        /// </summary>
        private void AssembleControlType3()
        {
            if (ItemSupervisor.Instance.ControlItem != null)
            {
                CtrlItem control = ItemSupervisor.Instance.ControlItem;
                // lastRow numbers the text rows separately from the symbol rows.
                int lastRow = 0;
                // As for type 1, the menu layout message is queued first.
                CanMsgSetNumMenus cmsNumMenus = new CanMsgSetNumMenus(control.MenuLayout);
                MessageListControl.Add(cmsNumMenus);
                for (int row = 0; row < control.MenuList.Count; row++)
                {
                    CanMsgControlType3 newMessageControl3 = new CanMsgControlType3(0, 0, 0, 0, 0);

                    // Symbol rows get head row + 1; text rows get their own count with bit 0x80
                    // set, so the first text row is 0x81 and the second 0x82.
                    if (row >= (control.MenuLayout[0] + control.MenuLayout[1]))
                    {
                        lastRow++;
                        newMessageControl3.menuhead = (byte)((byte)lastRow | 0x80);
                    }
                    else
                        newMessageControl3.menuhead = (byte)(row + 1);


                    // As for type 1, only the first half of each row's ports is read.
                    for (int column = 0; column < ((ArrayList)control.MenuList[row]).Count/2; column++)
                    {
                        uint model = 0;
                        FuncPort port = (FuncPort)((ArrayList)control.MenuList[row])[column];

                        // Ports with SecNum up to 4 go into the first frame's fields, higher ones
                        // into the second frame's.
                        if (port.SecNum <= 4)
                        {
                            if (port.Owner != null)
                            {
                                // A model containing "FT" marks a text slot: its name is queued as
                                // a slot text message and the column's bit is set in symbolortext,
                                // so column 2 sets 0x04.
                                if (port.Owner.Model.IndexOf("FT") >= 0)
                                {
                                    // Queued before this row's symbol message, which is added
                                    // after the column loop, so slot texts are sent first.
                                    AddNewSlot((FuncItem)port.Owner);
                                    newMessageControl3.symbolortext_1_4 = (byte)(newMessageControl3.symbolortext_1_4 | (byte)((byte)0x01 << (byte)column)); //flytta upp ettan för varje kolumn
                                    // Slot numbers above 32 wrap down by 32: "FT40" gives 8, while
                                    // "FT12" stays 12.
                                    uint modelnr = uint.Parse(((FuncItem)port.Owner).Model.Remove(0, 2));
                                    
                                    // if slot > 32 --> slot = slot - 32
                                    model = modelnr > 32 ? modelnr - 32 : modelnr;
                                }
                                else
                                {
                                    newMessageControl3.symbolortext_1_4 = newMessageControl3.symbolortext_1_4;
                                    model = uint.Parse(((FuncItem)port.Owner).Model.Remove(0, 1)); //ta bort framför F
                                }
                            }

                            
                            // Each column shifts the uint left a byte and adds its number, an
                            // empty port adding 0; with four symbols the first ends in the top
                            // byte.
                            newMessageControl3.symbolmenu_1_4 = newMessageControl3.symbolmenu_1_4 << 8;
                            newMessageControl3.symbolmenu_1_4 = newMessageControl3.symbolmenu_1_4 | model;
                        }
                        else
                        {
                            if (port.Owner != null)
                            {
                                if (port.Owner.Model.IndexOf("FT") >= 0)
                                {
                                    AddNewSlot((FuncItem)port.Owner);
                                    
                                    // Columns 4 and up map to bits from 0, so column 5 sets 0x02.
                                    newMessageControl3.symbolortext_5_8 = (byte)(newMessageControl3.symbolortext_5_8 | (byte)((byte)0x01 << (byte)(column - 4))); //flytta upp ettan för varje kolumn

                                    uint modelnr = uint.Parse(((FuncItem)port.Owner).Model.Remove(0, 2));

                                    // if slot > 32 --> slot = slot - 32
                                    model = modelnr > 32 ? modelnr - 32 : modelnr;
                                }
                                else
                                {
                                    newMessageControl3.symbolortext_5_8 = newMessageControl3.symbolortext_5_8;
                                    model = uint.Parse(((FuncItem)port.Owner).Model.Remove(0, 1)); //ta bort framför F
                                }
                            }

                            // When a row has six columns read, the low two bytes here are moved to
                            // the top two by the 16-bit shift after the loop, e.g. 0x00000A0B
                            // becomes 0x0A0B0000.
                            newMessageControl3.symbolmenu_5_8 = newMessageControl3.symbolmenu_5_8 << 8;
                            newMessageControl3.symbolmenu_5_8 = newMessageControl3.symbolmenu_5_8 | model;
                        }
                    }

                    // kommer aldrig titta på 5_8 om det bara finns 4_8 symboler i kollonen
                    if (((ArrayList)control.MenuList[row]).Count / 2 == 6)
                        newMessageControl3.symbolmenu_5_8 = newMessageControl3.symbolmenu_5_8 << 16;

                    // Every row, symbol or text, queues one CanMsgControlType3 after any slot
                    // texts it queued.
                    MessageListControl.Add(newMessageControl3);
                }
            }
        }
        #endregion

        #region CAN messages
        /// <summary>
        /// Construct Unit messages.
        /// </summary>
        private void ConstructUnitMessage()
        {
            // Every handshake wait below uses this 10-second timeout; a miss throws with a
            // step-specific message.
            TimeSpan timeout = new TimeSpan(0, 0, 0, 10);
            Exception ex = new Exception("Error programming units");
            ulong data_enableAside = 0;
            ulong data_sendFrequency = 0;
            ulong data_enableMenu = 0;
            ulong data_sendMenu = 0;

            // Clears the CAN interface before the first frame is sent.
            CANInterface.Instance.ClearCan();
            try
            {
                // Per unit the order is a synchronous info request, then five acknowledged frames;
                // the frame id is 0x03000000 over the low 24 bits of the unit's CAN id, so id
                // 0x12345678 gives 0x03345678.
                foreach (CanMsgUnit msg in MessageListUnit)
                {
                    // Receive unit info
                    CANInterface.Instance.SendSync(0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), 0xff, 1, true, 0);

                    // Only sizes 5 and 4 build payloads; any other size reuses the values left
                    // from the previous unit, or zeros for the first.
                    if (msg.size == 5)
                    {
                        // Size 5 puts a command number above four data bytes: levers 0xA1, 0xB2,
                        // 0xA3, 0xA4 give 0x01A1B2A3A4. Commands 1 and 3 are sent; the forms with
                        // 2 and 4 are the replies expected for them.
                        data_enableAside = 0x100000000 | ((ulong)msg.lever[0] << 24 | (ulong)msg.lever[1] << 16 | (ulong)msg.lever[2] << 8 | (ulong)msg.lever[3]);
                        data_sendFrequency = 0x200000000 | ((ulong)msg.lever[0] << 24 | (ulong)msg.lever[1] << 16 | (ulong)msg.lever[2] << 8 | (ulong)msg.lever[3]);
                        data_enableMenu = 0x300000000 | ((ulong)msg.menu[0] << 24 | (ulong)msg.menu[1] << 16 | (ulong)msg.menu[2] << 8 | (ulong)msg.menu[3]);
                        data_sendMenu = 0x400000000 | ((ulong)msg.menu[0] << 24 | (ulong)msg.menu[1] << 16 | (ulong)msg.menu[2] << 8 | (ulong)msg.menu[3]);
                    }
                    else if (msg.size == 4)
                    {
                        // Size 4 does the same with three data bytes, so levers 0xA1, 0xB2, 0xA3
                        // give 0x01A1B2A3.
                        data_enableAside = 0x01000000 | ((ulong)msg.lever[0] << 16 | (ulong)msg.lever[1] << 8 | (ulong)msg.lever[2]);
                        data_sendFrequency = 0x02000000 | ((ulong)msg.lever[0] << 16 | (ulong)msg.lever[1] << 8 | (ulong)msg.lever[2]);
                        data_enableMenu = 0x03000000 | ((ulong)msg.menu[0] << 16 | (ulong)msg.menu[1] << 8 | (ulong)msg.menu[2]);
                        data_sendMenu = 0x04000000 | ((ulong)msg.menu[0] << 16 | (ulong)msg.menu[1] << 8 | (ulong)msg.menu[2]);
                    }

                    // Wait to acknowledge can message
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error exit cfg mode");

                    // Enable SET ASIDE
                    CurrentData = 0xEE;
                    // Pauses half a second before the 0xFE frame, whose accepted reply is 0xEE.
                    Thread.Sleep(500);
                    CANInterface.Instance.SendAsync(this, 0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), 0xFE, 1, true);
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error send lever");

                    // The reply expected for the lever frame is the same levers under command 2,
                    // not the sent value.
                    CurrentData = data_sendFrequency;
                    CANInterface.Instance.SendAsync(this, 0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), data_enableAside, msg.size, true);
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error menu cfg");

                    // Enable MENU
                    CurrentData = data_sendMenu;
                    // Likewise the menu frame expects command 4 over the same menu bytes.
                    CANInterface.Instance.SendAsync(this, 0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), data_enableMenu, msg.size, true);
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error send frequency");

                    // A two-byte frequency frame: frequency 0x05 is sent as 0x0C05 and
                    // acknowledged as 0x1C05.
                    CurrentData = (ulong)0x1C00 | msg.freq;
                    CANInterface.Instance.SendAsync(this, 0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), (ulong)0x0C00 | msg.freq, 0x02, true);
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error exit cfg mode 2");

                    // Enable ANIMATION
                    CurrentData = 0xFF;
                    // The closing 0xFF frame expects 0xFF back.
                    CANInterface.Instance.SendAsync(this, 0x03000000 | (msg.id & 0x00FFFFFF), 0x03000000 | (msg.id & 0x00FFFFFF), 0xFF, 0x01, true);
                    if (!Sem.WaitOne(timeout, false))
                        throw new Exception("Unit: Error end");

                    
                    // Returns the count taken by the last wait, so the next unit's first wait
                    // passes at once.
                    Sem.Release();
                }
            }
            catch (Exception e1)
            {
                // Queued unit messages are discarded before the exception goes on to
                // CompileUnitWorker.
                MessageListUnit.Clear();
                throw e1;
            }

            MessageListUnit.Clear();
        }

        /// <summary>
        /// Construct control messages type 1.
        /// </summary>
        private void ConstructControlMessageType1()
        {
            // Each wait before a send consumes the acknowledgement of the send before it, so a
            // missing reply surfaces at the next step's check.
            TimeSpan timeout = new TimeSpan(0, 0, 0, 10);
            Exception ex = new Exception("Control Type1: Error programming control, timeout.");
            
            CANInterface.Instance.ClearCan();
            ulong data;
            try
            {
                foreach (Object item in MessageListControl)
                {
                    // Items are matched by exact runtime type.
                    if (item.GetType().Equals(typeof(CanMsgSetNumMenus)))
                    {
                        CanMsgSetNumMenus msg = (CanMsgSetNumMenus)item;

                        // Consumes the semaphore's initial count.
                        if (!Sem.WaitOne(timeout, false))
                            throw new Exception("Control Type1: Initsialisation Error.");

                        // Entering programming mode: 0xFE is sent and must come back unchanged.
                        CurrentData = 0xFE;
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, 0xFE, 0x01, false);
                        
                        if (!Sem.WaitOne(timeout, false))
                            throw new Exception("Control Type1: Error entering programming mode, turn device ON");

                        // The expected reply has 0x8F in the top byte over menudata[0..2], while
                        // the frame sends 0x01 there: menudata 2, 3, 1 is sent as 0x01020301 and
                        // acknowledged as 0x8F020301.
                        CurrentData = 0x8F000000 | ((ulong)msg.menudata[0] << 16 | (ulong)msg.menudata[1] << 8 | (ulong)msg.menudata[2]);
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, (ulong)0x01000000 | ((ulong)msg.menudata[0] << 16 | (ulong)msg.menudata[1] << 8 | (ulong)msg.menudata[2]), 0x04, false);
                    }
                    else if (item.GetType().Equals(typeof(CanMsgControlType1)))
                    {
                        CanMsgControlType1 msg = (CanMsgControlType1)item;
                        if (!Sem.WaitOne(timeout, false))
                            throw new Exception("Control Type1: Error programming device (stage 1)");

                        // subid goes in the top byte of a size-byte payload, so subid 0x02 with
                        // size 8 lands in bits 56 to 63 above the symbol bytes; the accepted reply
                        // carries 0x82 in that byte instead.
                        data = msg.subid;
                        data = data << ((msg.size-1) * 8);
                        data = data | msg.symbolmenu;
                        CurrentData = (ulong)0x82 << 7 * 8 | data;
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, data, msg.size, false);
                    }
                    else if(item.GetType().Equals(typeof(CanMsgControlType1Text)))
                    {
                        CanMsgControlType1Text msg = (CanMsgControlType1Text)item;
                        string Text = msg.text;
                        string newText = null;
                        int Stringlength = 0;
                        int j = 0;

                        // Null text skips reformatting and becomes 20 zero characters.
                        if(Text != null)
                        {
                            // Spaces are dropped and each newline pads the current line to six
                            // characters with NULs, counted by j: "AB CD\nE" becomes "ABCD", two
                            // NULs, then "E", seven characters. A line longer than six gets no
                            // padding.
                            for (int i = 0; i < Text.Length; i++) // gå igenom lista av strings, ta bort /n /0(radbyte) och mellanrum!
                            {
                                if (Text[i] == '\n')
                                {
                                    for (int n = 0; n < 6 - j; n++)
                                        newText = string.Concat(newText, ((char)0x00));
                                    j = 0;
                                }
                                else if (Text[i] != ' ')
                                {
                                    newText = string.Concat(newText, (char)Text[i]);
                                    j++;
                                }
                            }
                            Stringlength = newText == null ? 0 : newText.Length;
                        }
                        // Pads to 20 characters, so the seven-character example gets 13 NULs;
                        // longer text is left as is and only its first 20 characters are sent.
                        for (int i = 0; i < 20 - Stringlength; i++)
                            newText = string.Concat(newText, ((char)0x00));

                        // Five frames of four characters each; a frame is subid, menu, lever,
                        // frame number 1 to 5, then four character bytes, eight bytes in all.
                        for (int i = 0; i < 5; i++)
                        {
                            if (!Sem.WaitOne(timeout, false))
                                throw new Exception("Control Type1: Error programming device (stage 2)");

                            data = msg.subid;
                            data = data << 8;
                            data = data | msg.menunr;
                            data = data << 8;
                            data = data | msg.levernr;
                            data = data << 8;
                            data = data | (byte)(i + 1);
                            data = data << 8;
                            data = data | (byte)newText[0 + 4 * i];
                            data = data << 8;
                            data = data | (byte)newText[1 + 4 * i];
                            data = data << 8;
                            data = data | (byte)newText[2 + 4 * i];
                            data = data << 8;
                            data = data | (byte)newText[3 + 4 * i];
                            // The accepted reply has 0x83 in the top byte in place of subid 0x03.
                            CurrentData = (ulong)0x83 << 7 * 8 | data;
                            CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, data, msg.size, false);
                        }
                    }
                }

                // Waits for the last item's acknowledgement before the stop frame.
                if (!Sem.WaitOne(timeout, false))
                    throw ex;

                // Stop programming
                CurrentData = 0xFF;
                // The stop frame uses the same fixed addresses as the message structs and expects
                // 0xFF back.
                CANInterface.Instance.SendAsync(this, 0xE0600000, 0x00E000, 0xFF, 0x01, false);
                
                if (!Sem.WaitOne(timeout, false))
                    throw ex;

                // Release and close
                Sem.Release();
            }
            catch (Exception e1)
            {
                // Queued control messages are discarded before the exception goes on to
                // CompileControlWorker.
                MessageListControl.Clear();
                throw e1;
            }

            MessageListControl.Clear();
        }

        /// <summary>
        /// Construct control messages type 3.
        /// </summary>
        private void ConstructControlMessageType3()
        {
            TimeSpan timeout = new TimeSpan(0, 0, 0, 10);
            Exception ex = new Exception("Error programming control");

            CANInterface.Instance.ClearCan();
            try
            {
                foreach (Object item in MessageListControl)
                {
                    if (item.GetType().Equals(typeof(CanMsgSetNumMenus)))
                    {
                        CanMsgSetNumMenus msg = (CanMsgSetNumMenus)item;

                        if (!Sem.WaitOne(timeout, false))
                            throw ex;

                        CurrentData = 0xFE;
                        // The programming-mode request is synchronous here, so the count is put
                        // back right after it instead of waiting for a callback.
                        CANInterface.Instance.SendSync(msg.retid, msg.id & 0x00FFFF, 0xFE, 0x01, false, 0x07);
                        Sem.Release();

                        if (!Sem.WaitOne(timeout, false))
                            throw ex;

                        // As for type 1, the frame sends 0x01 and expects 0x8F above the three
                        // menu bytes.
                        CurrentData = 0x8F000000 | ((ulong)msg.menudata[0] << 16 | (ulong)msg.menudata[1] << 8 | (ulong)msg.menudata[2]);
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, (ulong)0x01000000 | ((ulong)msg.menudata[0] << 16 | (ulong)msg.menudata[1] << 8 | (ulong)msg.menudata[2]), 0x04, false);
                    }
                    else if(item.GetType().Equals(typeof(CanMsgControlType3)))
                    {
                        CanMsgControlType3 msg = (CanMsgControlType3)item;

                        ulong data = 0;

                        if (!Sem.WaitOne(timeout, false))
                            throw ex;

                        // The first frame is seven bytes: subid 0x09, menuhead, symbolortext_1_4,
                        // then the four symbol bytes; the reply must carry 0x89 in the top byte.
                        data = (ulong)msg.subid_1_4;
                        data = data << 8;
                        data = data | msg.menuhead;
                        data = data << 8;
                        data = data | msg.symbolortext_1_4;
                        data = data << 32;
                        data = data | msg.symbolmenu_1_4;

                        CurrentData = (ulong)0x89 << 6 * 8 | data;
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, data, 0x07, false);

                        if (!Sem.WaitOne(timeout, false))
                            throw ex;

                        // The second frame uses subid 0x0A with the 5-8 fields and expects 0x8A.
                        data = (ulong)msg.subid_5_8;
                        data = data << 8;
                        data = data | msg.menuhead;
                        data = data << 8;
                        // The 5-8 text bits are moved to the upper nibble, so bits 0x03 are sent
                        // as 0x30.
                        data = data | (ulong)(msg.symbolortext_5_8 << 4);
                        data = data << 32;
                        data = data | msg.symbolmenu_5_8;

                        CurrentData = (ulong)0x8A << 6 * 8 | data;
                        CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, data, 0x07, false);
                    }
                    else if(item.GetType().Equals(typeof(CanMsgControlType3Text)))
                    {
                        CanMsgControlType3Text msg = (CanMsgControlType3Text)item;

                        string Text = msg.text;
                        string tmpText = "";
                        ulong data = 0;
                        byte packetNr = 0x01;
                        // Text is split into four-character packets; lastPacket is the packet
                        // count, so a six-character name gives one full packet plus one partial,
                        // 2.
                        int fullPackets = Text.Length / 4;
                        int rest;

                        if (Text.Length % 4 == 0) //if last packet contains less than 4 characters
                            rest = 0;
                        else
                            rest = 1;

                        byte lastPacket = (byte)(fullPackets + rest);
                        byte length = 0x00;

                        // An empty name sends no packets for its slot.
                        while (Text.Length != 0)
                        {
                            // Full packets are eight bytes; a shorter tail is four header bytes
                            // plus its characters, so " A" gives length 6.
                            if (Text.Length >= 4)
                            {
                                tmpText = Text.Substring(0, 4);
                                length = 0x08;
                                Text = Text.Remove(0, 4);
                            }
                            else
                            {
                                tmpText = Text.Substring(0);
                                length = (byte)(Text.Length + 4);
                                Text = "";
                            }

                            if (!Sem.WaitOne(timeout, false))
                                throw ex;

                            // Header bytes are subid 0x0B, slot, packet number from 1 and the
                            // packet count, followed by one byte per character.
                            data = msg.subid;
                            data = data << 8;
                            data = data | msg.slot;
                            data = data << 8;
                            data = data | packetNr;
                            data = data << 8;
                            data = data | lastPacket;

                            foreach (char c in tmpText)
                            {
                                data = data << 8;
                                data = data | (byte)c;
                            }

                            packetNr++;

                            // The accepted reply has 0x8B in the top byte of the frame's length.
                            CurrentData = (ulong)0x8B << (length-1)*8 | data;                    
                            CANInterface.Instance.SendAsync(this, msg.retid, msg.id & 0x00FFFF, data, length, false);
                        }
                    }
                }

                // Same closing sequence as type 1: wait for the last acknowledgement, send the
                // stop frame, wait, then return the count.
                if (!Sem.WaitOne(timeout, false))
                    throw ex;

                // Stop programming
                CurrentData = 0xFF;
                CANInterface.Instance.SendAsync(this, 0xE0600000, 0x00E000, 0xFF, 0x01, false);

                if (!Sem.WaitOne(timeout, false))
                    throw ex;

                // Release and close
                Sem.Release();
            }
            catch (Exception e1)
            {
                MessageListControl.Clear();
                throw e1;
            }

            MessageListControl.Clear();
        }

        /// <summary>
        /// Retrive control settings based on a function valve.
        /// </summary>
        /// <param name="funcModel"></param>
        /// <param name="menu"></param>
        /// <param name="button"></param>
        /// <param name="aside"></param>
        /// <returns></returns>
        bool RetriveCtrlSettings (string funcModel, ref byte menu, ref byte button, ref bool aside)
        {
            // Without a control nothing changes, and the result depends on the menu value passed
            // in.
            if (ItemSupervisor.Instance.ControlItem != null)
            {
                CtrlItem control = ItemSupervisor.Instance.ControlItem;
                int m = 0;
                bool found = false;
                // Scans every row and every port in it, not only the half read by the assemblers.
                foreach (ArrayList arr in control.MenuList)
                {
                    foreach (FuncPort port in arr)
                    {
                        if (port.Owner != null)
                            if (((FuncItem)port.Owner).Model.Equals(funcModel))
                            {
                                // When several ports carry the model, the last one scanned sets
                                // button and aside.
                                button = (byte)port.SecNum;
                                aside = port.Upper;
                                found = true;
                            }
                    }
                    // Sets bit m for each row m holding the model, so matches in rows 0 and 2 OR
                    // 0x05 into menu.
                    menu = (byte)(menu | (byte)(found ? 1 << m : 0));
                    found = false;
                    m++;
                }
            }
            // True when any row bit is set; AssembleUnits passes zeros in and uses only the ref
            // values.
            if (menu == 0)
                return false;
            else
                return true;
        }
        #endregion

        #region Event functions
        /// <summary>
        /// Receive the global can message (callback from CAN)
        /// </summary>
        /// <param name="iftAR"></param>
        public void ReceiveCanMsg(IAsyncResult iftAR)
        {
            // Cast asyncrosult
            System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)iftAR;

            // Retrieve the delegate
            CANInterface.SendOp d = (CANInterface.SendOp)ar.AsyncDelegate;

            // Call EndInvoke to retrive ntcan messages ;)
            UsbCan.CANMsg msg = d.EndInvoke(iftAR);

            //Kontrollera om retursvar stämmer överens med det vi skickat ut
            if (msg.data == CurrentData)
            {
                //Release semaphor
                this.Sem.Release();
            }
        }

        /// <summary>
        /// Add a new text message for control 3 to list.
        /// </summary>
        /// <param name="item"></param>
        private void AddNewSlot(FuncItem item)
        {
            // Queued by AssembleControlType3 for each "FT" model and sent as packets by
            // ConstructControlMessageType3.
            CanMsgControlType3Text messageControl3 = new CanMsgControlType3Text(0, null);

            // Digits after the two-letter prefix; the same wrap above 32 as in the symbol bytes
            // keeps slot and symbol numbers in step.
            uint modelnr = uint.Parse(item.Model.Remove(0, 2));
            
            // if slot > 32 --> slot = slot - 32 (8,5 textslots)
            messageControl3.slot = (byte)(modelnr > 32 ? modelnr - 32 : modelnr); 
            messageControl3.text = item.Name;
            MessageListControl.Add(messageControl3);
        }

        /// <summary>
        /// Add a new text message for control 1 to list.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="lever"></param>
        /// <param name="onoffmenu"></param>
        private void AddNewText(string str, int lever, int onoffmenu)
        {
            // menunr is the text-row number computed by AssembleControlType1 and levernr the
            // port's SecNum, both cut to a byte.
            CanMsgControlType1Text messageControl1 = new CanMsgControlType1Text(0, 0, null);
            messageControl1.levernr = (byte)lever;
            messageControl1.menunr = (byte)onoffmenu;
            messageControl1.text = str;
            MessageListControl.Add(messageControl1);
        }
        #endregion

        #region CAN Message structures
        // Message Lever To Valve
        public struct CanMsgUnit
        {
            public uint id;
            /// <summary>
            /// Filled by AssembleUnits; only the first size - 1 bytes go into the payload.
            /// </summary>
            public byte[] lever;
            public byte[] menu;
            /// <summary>
            /// Low byte of the two-byte frequency frame.
            /// </summary>
            public byte freq;
            /// <summary>
            /// Payload length: one command byte plus the counted ports.
            /// </summary>
            public byte size;
            public bool extended;

            public CanMsgUnit(uint _id, byte[] _lever, byte[] _menu, byte _freq, byte _size, bool _extended)
            {
                id = _id;
                lever = _lever;
                menu = _menu;
                freq = _freq;
                size = _size;
                extended = _extended;
            }
        }

        //Message Set Lever Menu For Control Type 1
        public struct CanMsgSetNumMenus
        {
            public uint id;
            /// <summary>
            /// Only the first three bytes are read by the senders.
            /// </summary>
            public byte[] menudata;
            public byte size;
            public uint retid;
            public bool extended;

            public CanMsgSetNumMenus(byte[] _menudata)
            {
                // Senders pass retid and id & 0x00FFFF as the two addresses of each frame.
                this.id = (uint)0x00E000;//{224,0,X}
                this.retid = (uint)0xE0600000;
                this.menudata = _menudata;
                this.size = 0x07;
                this.extended = true;
            }
        }

        //Message Set Lever Menu For Control Type 1
        public struct CanMsgControlType1
        {
            public uint id;
            public byte subid;
            /// <summary>
            /// Menu number followed by one byte per symbol, built by AssembleControlType1.
            /// </summary>
            public ulong symbolmenu;
            public byte size;
            public uint retid;
            public bool extended;

            public CanMsgControlType1(ulong _symbolmenu)
            {
                this.id = (uint)0x00E000;//{224,0,X}
                this.subid = 0x02;
                this.symbolmenu = _symbolmenu;
                // Payload length 8; the sender puts subid in the top byte of this length.
                this.size = 0x08;
                this.retid = (uint)0xE0600000;
                this.extended = true;
            }
        }

        //Message Set Text To Lever And Menu For Control Type 1
        public struct CanMsgControlType1Text
        {
            public uint id;
            public byte subid;
            /// <summary>
            /// Text-row number from AssembleControlType1; levernr is the port's SecNum.
            /// </summary>
            public byte menunr;
            public byte levernr;
            public string text;
            public byte size;
            public uint retid;
            public bool extended;

            public CanMsgControlType1Text(byte _menunr, byte _levernr, string _text)
            {
                this.id = (uint)0x00E000;//{14,0,X}
                this.subid = 0x03;
                this.menunr = _menunr;
                this.levernr = _levernr;
                this.text = _text;
                this.size = 0x08;
                this.retid = (uint)0xE0600000;
                this.extended = true;
            }
        }

        //Message Set Slot Symbols For Control Type 3
        public struct CanMsgControlType3
        {
            public uint id;
            public byte subid_1_4;
            public byte subid_5_8;
            public byte menuhead;
            public byte symbolortext_1_4; //upper ol symbols or text
            /// <summary>
            /// One bit per column from 4 up, moved to the upper nibble when sent.
            /// </summary>
            public byte symbolortext_5_8;
            /// <summary>
            /// Four symbol bytes per frame; the 5-8 value may be shifted up 16 bits for six-column
            /// rows.
            /// </summary>
            public uint symbolmenu_1_4;
            public uint symbolmenu_5_8;
            public uint retid;
            public bool extended;

            public CanMsgControlType3(byte _menuhead, uint _symbolmenu_1_4, uint _symbolmenu_5_8, byte _symbolortext_1_4, byte _symbolortext_5_8)
            {
                this.id = (uint)0x00E000;//{14,0,X}
                this.subid_1_4 = 0x09;
                this.subid_5_8 = 0x0A;
                this.menuhead = _menuhead;
                this.symbolmenu_1_4 = _symbolmenu_1_4;
                this.symbolmenu_5_8 = _symbolmenu_5_8;
                this.symbolortext_1_4 = _symbolortext_1_4;
                this.symbolortext_5_8 = _symbolortext_5_8;
                this.retid = (uint)0xE0600000;
                this.extended = true;
            }
        }

        //Message Set Text To Slot For Control Type 3
        public struct CanMsgControlType3Text
        {
            public uint id;
            public byte subid;
            /// <summary>
            /// Slot number after the wrap above 32, written into each packet header.
            /// </summary>
            public byte slot;
            public string text;
            public uint retid;
            public bool extended;

            public CanMsgControlType3Text(byte _slot, string _text)
            {
                id = (uint)0x00E000;//{14,0,X}
                subid = 0x0B;
                slot = _slot;
                text = _text;
                retid = (uint)0xE0600000;
                extended = true;
            }
        }
        #endregion
    }
}
