namespace Calnolix.Interop
{
    /// <summary>
    /// Klassen MemorySection representerar ett minnesområde med ett namn
    /// en startadress och en slutadress.
    /// </summary>
    public struct MemorySection
    {
        public string name;
        /// <summary>
        /// Both bounds count as inside the area, and they are filled from hexadecimal text in the
        /// memory map XML.
        /// </summary>
        public int startaddr;
        public int endaddr;
    }
}
