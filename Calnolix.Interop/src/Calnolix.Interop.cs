namespace Calnolix.Interop
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Diverse statusar för representation av information i
    /// gränssnittet
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// The order of the members fixes their numeric values, and a default StatusEventArgs
        /// reports Working because it is the zero value.
        /// </summary>
        Working,
        Success,
        Error,
        NotAvailable,
        Exit
    }

    /// <summary>
    /// CAN-Meddelanden till/från ECU
    /// </summary>
    public enum Command : uint {
        /// <summary>
        /// Several commands share one value: the three echo entries FLASH_ERASE_ECHO_PROT,
        /// FLASH_WRITE_ECHO_PROT and FLASH_ECHO_PROT are all 0x46000000, so comparing a received id
        /// against one of them also matches the others.
        /// </summary>
        PROG_MODE_PROT = 0x40000000,
        FLASH_ERASE_PROT = 0x42000000,
	    FLASH_ERASE_ECHO_PROT = 0x46000000,
	    FLASH_WRITE_PROT_MR = 0x41000000,
        FLASH_WRITE_PROT = 0x44000000,
	    FLASH_WRITE_ECHO_PROT = 0x46000000,
        FLASH_ECHO_PROT_MR = 0x43000000,
	    FLASH_ECHO_PROT = 0x46000000,
        FLASH_READ_PROT = 0x5E000000,
	    FLASH_READ_ECHO_PROT = 0x60000000,
        EEPROM_WRITE_PROT = 0x4E000000,
	    EEPROM_WRITE_ECHO_PROT = 0x50000000,
        END_PROG_MODE_PROT = 0x66000000,
	    END_PROG_MODE_ECHO_PROT = 0x6E000000,
        END_PROG_MODE_ECHO_PROT_2 = 0x6A000000,
    }

    /// <summary>
    /// Information som skickas med varje statusmeddelande och
    /// som i normalfallet innehåller status, eventuell information
    /// om var processen befinner sig i programmeringen samt den
    /// information om minnesområdet som skall skrivas/läsas till/från.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        private string _message;
        private Status _status;
        private int _percentage;

        /// <summary>
        /// Leaves the message null, the status Working and the percentage 0.
        /// </summary>
        public StatusEventArgs() { ; }

        public StatusEventArgs(string msg)
        {
            _message = msg;
        }

        public StatusEventArgs(string msg, Status status)
        {
            _message = msg;
            _status = status;
        }

        public StatusEventArgs(string msg, Status status, int percentage)
        {
            _message = msg;
            _status = status;
            _percentage = percentage;
        }

        public Status Status
        {
            get { return _status; }
            set { this._status = value; }
        }
        public string Message
        {
            get { return _message; }
            set { this._message = value; }
        }
        public int Percentage
        {
            get { return _percentage; }
            set { this._percentage = value; }
        }
    }

    /// <summary>
    /// Klassen FirmwareProgrammer implementerar den abstrakta klass som 
    /// används för flashprogrammering. Via denna klass startas programmeringen
    /// samt en förloppsrapport går att abonnera på via \"StatusEvent\".
    /// </summary>
    abstract public class FirmwareProgrammer
    {
        /// <summary>
        /// Set through the MCU property; derived programmers read it to pick their memory layout.
        /// </summary>
        protected string mcu;

        public event EventHandler<StatusEventArgs> StatusEvent;

        /// <summary>
        /// Runs one programming session and returns whether it succeeded. protectedMemory comes
        /// from the data sheet and mcuMemory from the memory map XML, and flags picks which areas
        /// are written.
        /// </summary>
        abstract public bool Start(
            FirmwareDataContainer container, 
            uint snr, 
            List<MemBlock> protectedMemory,   //Protected Memory from DataSheet
            List<MemorySection> mcuMemory,    //Memory Memory from MemMap.Xml
            MemoryFlags flags);

        /// <summary>
        /// Raises StatusEvent on the calling thread. With no subscribers the report is dropped
        /// without error.
        /// </summary>
        protected void SendStatus(string msg, Status status, int percentage)
        {
            if (StatusEvent != null)
            {
                StatusEvent(this, new StatusEventArgs(msg, status, percentage));   
            }            
        }

        public string MCU { get { return mcu; } set { mcu = value; } }
    }
}
