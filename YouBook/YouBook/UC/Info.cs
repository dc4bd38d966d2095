namespace Tools
{
    internal static class Info
    {
        /// <summary>
        /// The fold state a group of the book tree starts in.
        /// </summary>
        internal const string InitialGroupState = "open";
    }
}
