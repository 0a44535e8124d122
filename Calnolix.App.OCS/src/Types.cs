/*
 * Shared value types for the application: enumerations for CAN bit rates, device groups, menus and
 * device kinds, a command descriptor pairing a command type with a value, a named min/max range,
 * and instruction key strings.
 */
using System;

namespace Calnolix.App.OCS
{
    #region CAN handler types

    #region Enumeration types
    public enum CANBitRate
    {
        CAN50,
        CAN125,
        CANALL
    }

    public enum DeviceGroup
    {
        DA,
        Control,
        Device
    }


    public enum menus
    {
        crane,
        extra,
        onoff
    }


    public enum Devices
    {
        Unit,
        Function,
        Valve,
        Control
    }
    #endregion

    #region Structure types

    public enum Command
    {
        IDReq
    }
    public struct CommandDescriptor
    {
        public Command Type;
        public uint Value;
    }

    #endregion

    /// <summary>
    /// Names a bound pair; min and max are unsigned, so neither can be negative.
    /// </summary>
    public struct Range
    {
        public string name;
        public uint max;
        public uint min;
    }
    #endregion


    /// <summary>
    /// Constant string keys for instruction texts, one for the controller and one for DecoderMcu2.
    /// </summary>
    public struct Instructions
    {
        public const string Controller = "InstructionForm.Controller";
        public const string DecoderMcu2 = "InstructionForm.DecoderMcu2";
    }
}
