#pragma warning disable 1591

namespace Com.Example.Android.Trivialdrivesample {
	
	
	/// <summary>
	/// Aggiornamento automatico della classe. Non modificare
	/// </summary>
	[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {
		
		// aapt resource value: true
		[global::Android.Runtime.RegisterAttribute("DEBUG")]
		public const bool Debug = true;
		
		internal static System.IntPtr java_class_handle;
		
		
		private static System.IntPtr id_ctor;
		
		internal static System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/BuildConfig", ref java_class_handle);
			}
		}

		protected override System.IntPtr ThresholdClass {
			get {
				return class_ref;
			}
		}
		
		protected override global::System.Type ThresholdType {
			get {
				return typeof(BuildConfig);
			}
		}

		internal BuildConfig(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
		public BuildConfig() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
			if ((this.Handle != System.IntPtr.Zero)) {
				return;
			}
			if ((this.GetType() != typeof(BuildConfig))) {
				this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				return;
			}
			if ((id_ctor == System.IntPtr.Zero)) {
				id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
			}
			this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}
	}

	[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R", DoNotGenerateAcw=true)]
	public sealed class R : global::Java.Lang.Object {
		
		internal static System.IntPtr java_class_handle;
		
		
		private static System.IntPtr id_ctor;
		
		internal static System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R", ref java_class_handle);
			}
		}

		protected override System.IntPtr ThresholdClass {
			get {
				return class_ref;
			}
		}
		
		protected override global::System.Type ThresholdType {
			get {
				return typeof(R);
			}
		}

		internal R(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
		
		[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
		public R() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
			if ((this.Handle != System.IntPtr.Zero)) {
				return;
			}
			if ((this.GetType() != typeof(R))) {
				this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				return;
			}
			if ((id_ctor == System.IntPtr.Zero)) {
				id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
			}
			this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}

		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$attr", DoNotGenerateAcw=true)]
		public sealed class Attr : global::Java.Lang.Object {
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$attr", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Attr);
				}
			}

			internal Attr(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Attr() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Attr))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$drawable", DoNotGenerateAcw=true)]
		public sealed class Drawable : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f020000
			[global::Android.Runtime.RegisterAttribute("buy_gas")]
			public const int BuyGas = 2130837504;
			
			// aapt resource value: 0x7f020001
			[global::Android.Runtime.RegisterAttribute("drive")]
			public const int Drive = 2130837505;
			
			// aapt resource value: 0x7f020002
			[global::Android.Runtime.RegisterAttribute("free")]
			public const int Free = 2130837506;
			
			// aapt resource value: 0x7f020003
			[global::Android.Runtime.RegisterAttribute("gas0")]
			public const int Gas0 = 2130837507;
			
			// aapt resource value: 0x7f020004
			[global::Android.Runtime.RegisterAttribute("gas1")]
			public const int Gas1 = 2130837508;
			
			// aapt resource value: 0x7f020005
			[global::Android.Runtime.RegisterAttribute("gas2")]
			public const int Gas2 = 2130837509;
			
			// aapt resource value: 0x7f020006
			[global::Android.Runtime.RegisterAttribute("gas3")]
			public const int Gas3 = 2130837510;
			
			// aapt resource value: 0x7f020007
			[global::Android.Runtime.RegisterAttribute("gas4")]
			public const int Gas4 = 2130837511;
			
			// aapt resource value: 0x7f020008
			[global::Android.Runtime.RegisterAttribute("gas_inf")]
			public const int GasInf = 2130837512;
			
			// aapt resource value: 0x7f020009
			[global::Android.Runtime.RegisterAttribute("ic_action_search")]
			public const int IcActionSearch = 2130837513;
			
			// aapt resource value: 0x7f02000a
			[global::Android.Runtime.RegisterAttribute("ic_launcher")]
			public const int IcLauncher = 2130837514;
			
			// aapt resource value: 0x7f02000b
			[global::Android.Runtime.RegisterAttribute("infinite_gas")]
			public const int InfiniteGas = 2130837515;
			
			// aapt resource value: 0x7f02000c
			[global::Android.Runtime.RegisterAttribute("premium")]
			public const int Premium = 2130837516;
			
			// aapt resource value: 0x7f02000d
			[global::Android.Runtime.RegisterAttribute("title")]
			public const int Title = 2130837517;
			
			// aapt resource value: 0x7f02000e
			[global::Android.Runtime.RegisterAttribute("upgrade_app")]
			public const int UpgradeApp = 2130837518;
			
			// aapt resource value: 0x7f02000f
			[global::Android.Runtime.RegisterAttribute("wait")]
			public const int Wait = 2130837519;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$drawable", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Drawable);
				}
			}

			internal Drawable(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Drawable() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Drawable))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$id", DoNotGenerateAcw=true)]
		public sealed class Id : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f050002
			[global::Android.Runtime.RegisterAttribute("free_or_premium")]
			public const int FreeOrPremium = 2131165186;
			
			// aapt resource value: 0x7f050003
			[global::Android.Runtime.RegisterAttribute("gas_gauge")]
			public const int GasGauge = 2131165187;
			
			// aapt resource value: 0x7f050005
			[global::Android.Runtime.RegisterAttribute("infinite_gas_button")]
			public const int InfiniteGasButton = 2131165189;
			
			// aapt resource value: 0x7f050006
			[global::Android.Runtime.RegisterAttribute("menu_settings")]
			public const int MenuSettings = 2131165190;
			
			// aapt resource value: 0x7f050001
			[global::Android.Runtime.RegisterAttribute("screen_main")]
			public const int ScreenMain = 2131165185;
			
			// aapt resource value: 0x7f050000
			[global::Android.Runtime.RegisterAttribute("screen_wait")]
			public const int ScreenWait = 2131165184;
			
			// aapt resource value: 0x7f050004
			[global::Android.Runtime.RegisterAttribute("upgrade_button")]
			public const int UpgradeButton = 2131165188;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$id", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Id);
				}
			}

			internal Id(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Id() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Id))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$layout", DoNotGenerateAcw=true)]
		public sealed class Layout : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f030000
			[global::Android.Runtime.RegisterAttribute("activity_main")]
			public const int ActivityMain = 2130903040;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$layout", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Layout);
				}
			}

			internal Layout(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Layout() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Layout))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$menu", DoNotGenerateAcw=true)]
		public sealed class Menu : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f040000
			[global::Android.Runtime.RegisterAttribute("activity_main")]
			public const int ActivityMain = 2131099648;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$menu", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Menu);
				}
			}

			internal Menu(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Menu() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Menu))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$string", DoNotGenerateAcw=true)]
		public sealed class String : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f060000
			[global::Android.Runtime.RegisterAttribute("app_name")]
			public const int AppName = 2130968576;
			
			// aapt resource value: 0x7f060001
			[global::Android.Runtime.RegisterAttribute("hello_world")]
			public const int HelloWorld = 2130968577;
			
			// aapt resource value: 0x7f060002
			[global::Android.Runtime.RegisterAttribute("menu_settings")]
			public const int MenuSettings = 2130968578;
			
			// aapt resource value: 0x7f060003
			[global::Android.Runtime.RegisterAttribute("title_activity_main")]
			public const int TitleActivityMain = 2130968579;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$string", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(String);
				}
			}

			internal String(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public String() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(String))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
		
		[global::Android.Runtime.RegisterAttribute("com/example/android/trivialdrivesample/R$style", DoNotGenerateAcw=true)]
		public sealed class Style : global::Java.Lang.Object {
			
			// aapt resource value: 0x7f070000
			[global::Android.Runtime.RegisterAttribute("AppTheme")]
			public const int AppTheme = 2131034112;
			
			internal static System.IntPtr java_class_handle;
			
			
			private static System.IntPtr id_ctor;
			
			internal static System.IntPtr class_ref {
				get {
					return global::Android.Runtime.JNIEnv.FindClass("com/example/android/trivialdrivesample/R$style", ref java_class_handle);
				}
			}

			protected override System.IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}
			
			protected override global::System.Type ThresholdType {
				get {
					return typeof(Style);
				}
			}

			internal Style(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
			
			[global::Android.Runtime.RegisterAttribute(".ctor", "()V", "")]
			public Style() : base(System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
				if ((this.Handle != System.IntPtr.Zero)) {
					return;
				}
				if ((this.GetType() != typeof(Style))) {
					this.SetHandle(global::Android.Runtime.JNIEnv.CreateInstance(this.GetType(), "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					return;
				}
				if ((id_ctor == System.IntPtr.Zero)) {
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID(class_ref, "<init>", "()V");
				}
				this.SetHandle(global::Android.Runtime.JNIEnv.NewObject(class_ref, id_ctor), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
#pragma warning restore 1591
