namespace Calnolix.Interop
{
    /// <summary>
    /// Representation av ett minnes block med startadress och en
    /// slutadress.
    /// </summary>
    public struct MemBlock
    {
        /// <summary>
        /// Bounds as int, so addresses above int.MaxValue cannot be stored.
        /// </summary>
        public int StartAddr;
        public int EndAddr;
    }
}
