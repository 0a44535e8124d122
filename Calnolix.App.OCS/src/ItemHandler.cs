/*
 * Builds model items from XML descriptors, wraps each in a UIItem added to a container control,
 * and registers the model with ItemSupervisor. Each constructor forwards to one Create method, and
 * the overloads with an out parameter hand back the created UIItem. Units with a non-zero CAN id
 * are queried over the bus through ComUtils.GetUnitType while they are being created. Valves can
 * have functions from the function menu placed on their ports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    class ItemHandler
    {
        public ItemHandler() {
        }

        //File load 
        public ItemHandler(XmlValveDescriptor itemType, string name, Control myParent, Boolean placeFunctions) {
            CreateValve(itemType, myParent, name, placeFunctions);
        }
        public ItemHandler(XmlValveDescriptor itemType, string name, Control myParent, out UIItem item, Boolean placeFunctions) {
            item = CreateValve(itemType, myParent, name, placeFunctions);
        }

        //File load & direct load of unit or function
        public ItemHandler(XmlUnitDescriptor itemType, string name, Control myParent, uint ID) {
            CreateUnit(itemType, myParent, name, ID, 0);
        }
        public ItemHandler(XmlUnitDescriptor itemType, string name, Control myParent, uint ID, long SerialNum)
        {
            CreateUnit(itemType, myParent, name, ID, SerialNum);
        }
        public ItemHandler(XmlUnitDescriptor itemType, string name, Control myParent, uint ID, out UIItem item) {
            item = CreateUnit(itemType, myParent, name, ID, 0);
        }
        public ItemHandler(XmlFunctionDescriptor itemType, string name, Control myParent) {
            CreateFunction(itemType, myParent, name);
        }
        public ItemHandler(XmlFunctionDescriptor itemType, string name, Control myParent, out UIItem item) {
            item = CreateFunction(itemType, myParent, name);
        }

        //File load
        public ItemHandler(XmlControlDescriptor itemType, string name, Control myParent, byte[] menuLayout, int numberOfSymbols)
        {
            CreateControl(itemType, myParent, name, menuLayout, numberOfSymbols);
        }
        
        /// <summary>
        /// Image.Clone gives each item its own copy of the descriptor image. The valve is added to
        /// ValveList after its UIItem exists, and functions are placed last because they attach to
        /// that UIItem's ports.
        /// </summary>
        public UIItem CreateValve(XmlValveDescriptor itemDesc, Control myContainer, string name, bool PlaceFunctions)
        {
            ValveItem valveItem = new ValveItem();
            valveItem.Name = name;
            valveItem.Type = itemDesc.Type;
            valveItem.Model = itemDesc.Model;
            valveItem.Sections = itemDesc.Sections;
            valveItem.Img = (Image)itemDesc.Img.Clone();
            valveItem.Description = itemDesc.Description;
            valveItem.CalcPortPosition(itemDesc.PortCoordXY1, itemDesc.PortCoordXY2, itemDesc.DropCoordXY1, itemDesc.DropCoordXY2);

            UIItem uiItem = CreateValveUIRef(valveItem, myContainer, new Point(0,0));

            //
            // Add to UI items
            //
            ItemSupervisor.Instance.ValveList.Add(valveItem);

            if(PlaceFunctions)
            {
                PlacePreDefinedFunctions(itemDesc.Functions, uiItem);
            }
            
            return uiItem;
        }

        public UIItem CreateUnit(XmlUnitDescriptor itemDesc, Control myContainer, string name, uint id, long serial)
        {
            UnitItem unitItem = new UnitItem();
            unitItem.Name = name;

            unitItem.Type = itemDesc.Type;
            unitItem.Model = itemDesc.Model;
            unitItem.NumberOfPorts = itemDesc.Ports;
            unitItem.Img = (Image)itemDesc.Img.Clone();
            unitItem.Center = itemDesc.Center;
            unitItem.CanID = id;
            unitItem.SerialNumber = serial;

            unitItem.DAType = "NA";
            // A non-zero id marks the unit connected and blocks on the CAN query. DAType stays NA
            // when GetUnitType finds no match, which it reports as 255.
            if (id != 0)
            {
                unitItem.Connected = true;
                int type = 0;
                if (ComUtils.GetUnitType(id, itemDesc.Model, out type) && type != 255)
                {
                    unitItem.DAType = type.ToString();
                }
            }

            // Placed at the descriptor's Center rather than at the origin used for valves and
            // controls.
            UIItem uiItem = CreateUnitUIRef(unitItem, myContainer, unitItem.Center);
            //
            // Add to UI items
            //
            ItemSupervisor.Instance.UnitList.Add(unitItem);

            return uiItem;  
        }

        public UIItem CreateFunction(XmlFunctionDescriptor itemDesc, Control myContainer, string name)
        {
            FuncItem funcItem = new FuncItem();

            funcItem.SizeUnits = itemDesc.Sections;
            funcItem.Name = name;
            funcItem.Type = itemDesc.Type;
            funcItem.Model = itemDesc.Model;
            funcItem.Img = (Image)itemDesc.Img.Clone();
            funcItem.ReverseFunction = itemDesc.Reverse;
            funcItem.Sections = itemDesc.Sections;

            UIItem uiItem = CreateFuncUIRef(funcItem, myContainer);
            //
            // Add to UI items
            //
            ItemSupervisor.Instance.FunctionList.Add(funcItem);

            return uiItem;
        }

        public void CreateControl(XmlControlDescriptor itemDesc, Control myContainer, string name, byte[] menuLayout, int numberOfSymbols) {
            
            CtrlItem ctrlItem = new CtrlItem();

            ctrlItem.Name = name;
            ctrlItem.Type = itemDesc.Type;
            ctrlItem.Model = itemDesc.Model;
            ctrlItem.Sections = itemDesc.Sections;
            ctrlItem.Img = (Image)itemDesc.Img.Clone();
            menuLayout.CopyTo(ctrlItem.MenuLayout, 0);
            // Sums the three layout bytes from ComUtils.GetNumberOfMenus. menuLayout needs at
            // least three entries, and ctrlItem.MenuLayout must be large enough for CopyTo or the
            // copy throws.
            ctrlItem.NumberOfMenus = menuLayout[0] + (menuLayout[1] + menuLayout[2]); //total number of available menus
            ctrlItem.CalcCtrlPosition(itemDesc.Coords, itemDesc.RefSize);
            ctrlItem.Display = itemDesc.CtrlDisplay;
            ctrlItem.NumberOfSymbols = numberOfSymbols; //adapt to control type
            // ItemSupervisor holds a single ControlItem, so this replaces any earlier control.
            // InitiateControl runs before the UI references are created.
            ItemSupervisor.Instance.ControlItem = ctrlItem;

            TabPageControl.Instance.InitiateControl();

            CreateCtrlUIRef(ctrlItem, myContainer, new Point(0, 0));
        }

        public UIItem CreateValveUIRef(ValveItem myItem, Control myContainer, Point center)
        {
            UIItem valveUIRef = new UIItem(myItem, center);
            myContainer.Controls.Add(valveUIRef);

            return valveUIRef;
        }

        
        
        private delegate UIItem CreateUnitUIRefCallback(UnitItem myItem, Control myContainer, Point center);
        /// <summary>
        /// When called off the UI thread, it re-invokes itself through the container's form and
        /// returns that call's result. The else branch is the one that actually adds the item.
        /// </summary>
        public UIItem CreateUnitUIRef(UnitItem myItem, Control myContainer, Point center)
        {
            if (myContainer.InvokeRequired)//Invoke if working with a form.
            {
                CreateUnitUIRefCallback d = new CreateUnitUIRefCallback(CreateUnitUIRef);
                return (UIItem)myContainer.FindForm().Invoke(d, new object[] { myItem, myContainer, center });
            }
            else
            {
                UIItem unitUIRef = new UIItem(myItem, center);
                myContainer.Controls.Add(unitUIRef);
                myContainer.PerformLayout();
                return unitUIRef;
            }
        }

        public UIItem CreateFuncUIRef(FuncItem myItem, Control myContainer)
        {
            // The centre is half the image size, truncated toward zero, so a 75 x 40 image gives
            // (37, 20).
            UIItem funcUIRef = new UIItem(myItem, new Point(decimal.ToInt32((decimal)myItem.Img.Width / 2), decimal.ToInt32((decimal)myItem.Img.Height / 2)));
            myContainer.Controls.Add(funcUIRef);
            return funcUIRef;
        }

        /// <summary>
        /// Every child of the container must be a WorkViewCtrl or the cast throws. Each work view
        /// gets its own UIItem for the same CtrlItem.
        /// </summary>
        public void CreateCtrlUIRef(CtrlItem myItem, Control myContainer, Point center) {
            for (int i = 0; i < myContainer.Controls.Count; i++)
            {
                WorkViewCtrl workView = (WorkViewCtrl)myContainer.Controls[i];
                UIItem ctrlUIRef = new UIItem(myItem, center); workView.AddCtrl(ctrlUIRef);
            }
        }

        /// <summary>
        /// Entry i of the function list goes to port i of the valve, so FuncPortList needs at least
        /// as many ports as there are entries, and F000 leaves a port empty. Every item in the
        /// function menu with a matching Model is added at that port.
        /// </summary>
        private void PlacePreDefinedFunctions(string[] preDefFunctions, UIItem Valve)
        {
            for(int i = 0; i < preDefFunctions.Length; i++)
            {
                if(!preDefFunctions[i].Equals("F000"))
                {
                    foreach (UIItem funcItem in TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls)
                    {
                        if (funcItem.ParentItem.Model.Equals(preDefFunctions[i]))
                        {
                            Valve.AddItemFromSave(funcItem, ((FuncPort)((ValveItem)Valve.ParentItem).FuncPortList[i]).Coord);
                        }
                    }
                }
            }
        }
    }
}
