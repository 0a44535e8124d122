/*
 * Fills the function menus of the two tab pages, enables both pages, and renders short text onto a
 * small bitmap. InitFunctionLibrary places each function descriptor from ItemRegistry by its model
 * string, then adds a UIItem to the hydraulic tab for the items held by ItemSupervisor, so
 * ItemRegistry.PopulateLists must have run first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// some helper functions
    /// </summary>
    static class GUIUtils
    {
        public static void InitFunctionLibrary(int NumberOfSymbols)
        {
            foreach (XmlFunctionDescriptor func in ItemRegistry.Instance.FunctionTypes)
            {
                // IndexOf matches anywhere in the model, so this order matters: a model containing
                // "FT" or "FX" also contains "F", so those tests come first, and "T" only catches
                // models without an "F".
                if (func.Model.IndexOf("FT") >= 0)
                {
                    new ItemHandler(func, "NA", TabPageControl.Instance.menuContainerFunctions.flpBody);
                }
                else if (func.Model.IndexOf("FX") >= 0)
                {
                    // The digits after the prefix gate the entry: with NumberOfSymbols 4, "FX3" is
                    // added and "FX5" is skipped. A non-numeric tail makes int.Parse throw.
                    if (int.Parse(func.Model.Substring(2)) <= NumberOfSymbols)
                        new ItemHandler(func, "NA", TabPageHydraulic.Instance.menuContainerFunctions.flpBody);
                }
                else if (func.Model.IndexOf("F") >= 0)
                {
                    // Same gate after a one-letter prefix: "F12" needs NumberOfSymbols of at least
                    // 12.
                    if (int.Parse(func.Model.Substring(1)) <= NumberOfSymbols)
                        new ItemHandler(func, "NA", TabPageControl.Instance.menuContainerFunctions.flpBody);
                }
                else if (func.Model.IndexOf("T") >= 0)
                {
                    new ItemHandler(func, "NA", TabPageControl.Instance.menuContainerFunctions.flpBody);
                }
            }

            foreach (FuncItem func in ItemSupervisor.Instance.FunctionList)
            {
                // Substring(0, 2) needs models of at least two characters.
                if (!func.Model.Substring(0, 2).Equals("FX"))
                    TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls.Add(new UIItem(func, true));
            }
        }//end method InitFunctionLibrary

        /// <summary>
        /// method to initialize all UI items...
        /// </summary>
        public static void InitAll()
        {
            TabPageControl.Instance.EnableAll();
            TabPageHydraulic.Instance.EnableAll();
        }//end method InitALl

        /// <summary>
        /// this method will draw an image from a given string...
        /// </summary>
        public static Image DrawFunction(String input)
        {
            // The text is centred on a white 52x50 bitmap. The font, format and graphics are
            // released here, and the returned image belongs to the caller.
            Rectangle resizedRect = new Rectangle(0, 0, 52, 50);
            Image fimg = new Bitmap(resizedRect.Width, resizedRect.Height);
            Graphics g = Graphics.FromImage(fimg);
            g.FillRectangle(Brushes.White, resizedRect);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            Font font = new Font("Arial Black", 5);
            g.DrawString(input, font, Brushes.Black, resizedRect, format);
            font.Dispose();
            format.Dispose();
            g.Dispose();
            return fimg;
        }//end method DrawFunction
    }//end class GUIUtils
}//end namespace Calnolix.App.OCS
