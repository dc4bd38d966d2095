namespace MelneVik.Properties {	 
	using System.Reflection;	 
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]	
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]	
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]	
	public class Resources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources() {
		}
		
		/// <summary>
		///   返回此类使用的缓存的 ResourceManager 实例。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelneVik.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   使用此强类型资源类，为所有资源查找
		///   重写当前线程的 CurrentUICulture 属性。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap BookCover {
			get {
				object obj = ResourceManager.GetObject("BookCover", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Clean {
			get {
				object obj = ResourceManager.GetObject("Status_Clean", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Del {
			get {
				object obj = ResourceManager.GetObject("Status_Del", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Down {
			get {
				object obj = ResourceManager.GetObject("Status_Down", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Find {
			get {
				object obj = ResourceManager.GetObject("Status_Find", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Read {
			get {
				object obj = ResourceManager.GetObject("Status_Read", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		/// <summary>
		///   查找类似 (Bitmap) 的 System.Drawing.Bitmap 类型的本地化资源。
		/// </summary>
		public static System.Drawing.Bitmap Status_Save {
			get {
				object obj = ResourceManager.GetObject("Status_Save", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
