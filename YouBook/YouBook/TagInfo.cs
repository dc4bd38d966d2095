/*
 * Two plain property bags, a keyed item and a named group, each carrying a hover flag and no
 * logic.
 */
namespace YouBook
{
    public class TagItemInfo
    {
        public string ItemKey { get; set; }
        public bool downing { get; set; }
        public bool isHover { get; set; }
    }

    public class TagGroupInfo
    {
        public string Name { get; set; }
        public string OpenCloseStyle { get; set; }
        public bool isHover { get; set; }
    }
}
