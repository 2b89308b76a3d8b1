namespace Optimum.Library {
	using System;


	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class Pngs {
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Pngs() {
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Optimum.Library.Pngs", typeof(Pngs).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		public static System.Drawing.Bitmap Action {
			get {
				object obj = ResourceManager.GetObject("Action", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap ArrangeIcons {
			get {
				object obj = ResourceManager.GetObject("ArrangeIcons", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Camera {
			get {
				object obj = ResourceManager.GetObject("Camera", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap CascadeWindows {
			get {
				object obj = ResourceManager.GetObject("CascadeWindows", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Close {
			get {
				object obj = ResourceManager.GetObject("Close", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Copy {
			get {
				object obj = ResourceManager.GetObject("Copy", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Delete {
			get {
				object obj = ResourceManager.GetObject("Delete", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Detail {
			get {
				object obj = ResourceManager.GetObject("Detail", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Down {
			get {
				object obj = ResourceManager.GetObject("Down", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Filter {
			get {
				object obj = ResourceManager.GetObject("Filter", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Find {
			get {
				object obj = ResourceManager.GetObject("Find", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Go {
			get {
				object obj = ResourceManager.GetObject("Go", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap GoActive {
			get {
				object obj = ResourceManager.GetObject("GoActive", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap HScale {
			get {
				object obj = ResourceManager.GetObject("HScale", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap MoveFirst {
			get {
				object obj = ResourceManager.GetObject("MoveFirst", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap MoveLast {
			get {
				object obj = ResourceManager.GetObject("MoveLast", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap MoveNext {
			get {
				object obj = ResourceManager.GetObject("MoveNext", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap MovePrevious {
			get {
				object obj = ResourceManager.GetObject("MovePrevious", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap New {
			get {
				object obj = ResourceManager.GetObject("New", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Open {
			get {
				object obj = ResourceManager.GetObject("Open", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawArticle {
			get {
				object obj = ResourceManager.GetObject("RawArticle", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawArticleSelected {
			get {
				object obj = ResourceManager.GetObject("RawArticleSelected", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawProduct {
			get {
				object obj = ResourceManager.GetObject("RawProduct", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawProductSelected {
			get {
				object obj = ResourceManager.GetObject("RawProductSelected", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawSubproduct {
			get {
				object obj = ResourceManager.GetObject("RawSubproduct", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap RawSubproductSelected {
			get {
				object obj = ResourceManager.GetObject("RawSubproductSelected", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Report {
			get {
				object obj = ResourceManager.GetObject("Report", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap SortAscending {
			get {
				object obj = ResourceManager.GetObject("SortAscending", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap SortDescending {
			get {
				object obj = ResourceManager.GetObject("SortDescending", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Splash {
			get {
				object obj = ResourceManager.GetObject("Splash", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Suggest {
			get {
				object obj = ResourceManager.GetObject("Suggest", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap TileWindowsHorizontally {
			get {
				object obj = ResourceManager.GetObject("TileWindowsHorizontally", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap TileWindowsVertically {
			get {
				object obj = ResourceManager.GetObject("TileWindowsVertically", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		
		public static System.Drawing.Bitmap Up {
			get {
				object obj = ResourceManager.GetObject("Up", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
