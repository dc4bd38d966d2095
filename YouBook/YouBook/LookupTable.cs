namespace StringTable
{
    /// <summary>
    /// Stands in for the program's hidden string table, which is not decoded: each offset gives an
    /// opaque token made from the offset alone ("#" + offset), and every reader of a looked-up
    /// value compares it with the same call.
    /// </summary>
    internal static class LookupTable
    {
        internal static string VFrKCi2oL1(int offset)
        {
            return "#" + offset;
        }
    }
}
