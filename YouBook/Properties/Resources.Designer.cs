//------------------------------------------------------------------------------
// Strongly typed access to Properties/Resources.resx: every image the program names, each
// the one blank placeholder picture.
//------------------------------------------------------------------------------

namespace YouBook.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("YouBook.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap AniSyn1 {
            get {
                object obj = ResourceManager.GetObject("AniSyn1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn2 {
            get {
                object obj = ResourceManager.GetObject("AniSyn2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn3 {
            get {
                object obj = ResourceManager.GetObject("AniSyn3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn4 {
            get {
                object obj = ResourceManager.GetObject("AniSyn4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn5 {
            get {
                object obj = ResourceManager.GetObject("AniSyn5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn6 {
            get {
                object obj = ResourceManager.GetObject("AniSyn6", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn7 {
            get {
                object obj = ResourceManager.GetObject("AniSyn7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AniSyn8 {
            get {
                object obj = ResourceManager.GetObject("AniSyn8", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BookBgHover {
            get {
                object obj = ResourceManager.GetObject("BookBgHover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BookBgSelected {
            get {
                object obj = ResourceManager.GetObject("BookBgSelected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BookNormal {
            get {
                object obj = ResourceManager.GetObject("BookNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BookSelected {
            get {
                object obj = ResourceManager.GetObject("BookSelected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Book_Open {
            get {
                object obj = ResourceManager.GetObject("Book_Open", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Book_Youdu {
            get {
                object obj = ResourceManager.GetObject("Book_Youdu", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Blue_Hover {
            get {
                object obj = ResourceManager.GetObject("Btn_Blue_Hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Blue_Normal {
            get {
                object obj = ResourceManager.GetObject("Btn_Blue_Normal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Blue_Press {
            get {
                object obj = ResourceManager.GetObject("Btn_Blue_Press", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Close_1 {
            get {
                object obj = ResourceManager.GetObject("Btn_Close_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Close_2 {
            get {
                object obj = ResourceManager.GetObject("Btn_Close_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Close_3 {
            get {
                object obj = ResourceManager.GetObject("Btn_Close_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Gray_Hover {
            get {
                object obj = ResourceManager.GetObject("Btn_Gray_Hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Gray_Normal {
            get {
                object obj = ResourceManager.GetObject("Btn_Gray_Normal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Gray_Press {
            get {
                object obj = ResourceManager.GetObject("Btn_Gray_Press", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Green_Hove {
            get {
                object obj = ResourceManager.GetObject("Btn_Green_Hove", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Green_Normal {
            get {
                object obj = ResourceManager.GetObject("Btn_Green_Normal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Btn_Green_Press {
            get {
                object obj = ResourceManager.GetObject("Btn_Green_Press", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Filter_Hover {
            get {
                object obj = ResourceManager.GetObject("Filter_Hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Filter_Normal {
            get {
                object obj = ResourceManager.GetObject("Filter_Normal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Filter_Press {
            get {
                object obj = ResourceManager.GetObject("Filter_Press", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Popoup_1 {
            get {
                object obj = ResourceManager.GetObject("Popoup_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReadStaues_No {
            get {
                object obj = ResourceManager.GetObject("ReadStaues_No", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReadStaues_Yes {
            get {
                object obj = ResourceManager.GetObject("ReadStaues_Yes", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Syn {
            get {
                object obj = ResourceManager.GetObject("Syn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeCloseHover {
            get {
                object obj = ResourceManager.GetObject("TreeCloseHover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeCloseNormal {
            get {
                object obj = ResourceManager.GetObject("TreeCloseNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeClosePressed {
            get {
                object obj = ResourceManager.GetObject("TreeClosePressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeOpenHover {
            get {
                object obj = ResourceManager.GetObject("TreeOpenHover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeOpenNormal {
            get {
                object obj = ResourceManager.GetObject("TreeOpenNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeOpenPressed {
            get {
                object obj = ResourceManager.GetObject("TreeOpenPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap addBtn1 {
            get {
                object obj = ResourceManager.GetObject("addBtn1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap addBtn2 {
            get {
                object obj = ResourceManager.GetObject("addBtn2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap az_1 {
            get {
                object obj = ResourceManager.GetObject("az_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap az_2 {
            get {
                object obj = ResourceManager.GetObject("az_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap clean1 {
            get {
                object obj = ResourceManager.GetObject("clean1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap clean2 {
            get {
                object obj = ResourceManager.GetObject("clean2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap del_1 {
            get {
                object obj = ResourceManager.GetObject("del_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap del_2 {
            get {
                object obj = ResourceManager.GetObject("del_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap export_1 {
            get {
                object obj = ResourceManager.GetObject("export_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap synBg0 {
            get {
                object obj = ResourceManager.GetObject("synBg0", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap synBg1 {
            get {
                object obj = ResourceManager.GetObject("synBg1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap za_1 {
            get {
                object obj = ResourceManager.GetObject("za_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap za_2 {
            get {
                object obj = ResourceManager.GetObject("za_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap 完 {
            get {
                object obj = ResourceManager.GetObject("完", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap 连 {
            get {
                object obj = ResourceManager.GetObject("连", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
