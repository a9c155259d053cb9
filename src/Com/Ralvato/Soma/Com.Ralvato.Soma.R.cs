#pragma warning disable 1591

using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']"
	[global::Android.Runtime.Register ("com/ralvato/soma/R", DoNotGenerateAcw=true)]
	public sealed class R : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']"
		[global::Android.Runtime.Register ("com/ralvato/soma/R$attr", DoNotGenerateAcw=true)]
		public sealed class Attr : global::Java.Lang.Object {
			/// <summary>
			/// Wraps a Java object that already exists; transfer tells the base class what to do
			/// with javaReference, such as taking over a local reference or leaving ownership with
			/// the caller.
			/// </summary>
			internal Attr (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/constructor[@name='R.attr']"
			[Register (".ctor", "()V", "")]
			public Attr () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// The base call passes a zero handle, so this body must supply one. If Handle is
				// already non-zero by this point, a Java peer is bound, and the constructor
				// returns without creating a second Java object.
				if (Handle != global::System.IntPtr.Zero)
					return;

				if (GetType () != typeof (Attr)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					return;
				}

				// JNI names every constructor <init>, and ()V is the signature for no arguments
				// and a void return. The method ID is looked up only once, then kept in the static
				// id_ctor for every later Attr instance.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// NewObject returns a local reference to the new Java instance. TransferLocalRef
				// gives this wrapper ownership of it, so nothing else should delete that
				// reference.
				SetHandle (
						global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Cache for the Java class reference, zero until class_ref is first read; FindClass
			/// fills it through the ref argument. Attr, String, Styleable and R each declare their
			/// own java_class_handle, class_ref and id_ctor. Inside a nested class, those
			/// unqualified names bind to the nested class's members, not to R's.
			/// </summary>
			internal static IntPtr java_class_handle;
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="Deferred until first use.")]
			internal static IntPtr class_ref {
				get {
					// The $ in the name is the JNI separator for a nested class, so this resolves
					// Java R.attr. The first call looks the class up, and later calls return the
					// handle already cached in java_class_handle.
					return JNIEnv.FindClass ("com/ralvato/soma/R$attr", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports to the base class the Java class this wrapper represents, using the same
			/// cached lookup as class_ref.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Names Attr as the managed type paired with ThresholdClass, so both overrides
			/// describe the same class.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (Attr); }
			}

			/// <summary>
			/// Cached JNI method ID for the no-argument constructor of R$attr, zero until a public
			/// Attr() call first needs it.
			/// </summary>
			static IntPtr id_ctor;

			/// <summary>
			/// Cached JNI field ID for the Java static int AdType. Every field below has its own
			/// cache of this kind, and each stays zero until its property is first read or written.
			/// </summary>
			static IntPtr AdType_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='AdType']"
			[Register ("AdType")]
			public static int AdType {
				// Looks up the ID with signature I, the JNI code for a Java int, then reads the
				// Java field on every call. The value is never held on the managed side, so a
				// change made from Java shows up on the next read.
				get {
					if (AdType_jfieldId == IntPtr.Zero)
						AdType_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "AdType", "I");
					return JNIEnv.GetStaticIntField (class_ref, AdType_jfieldId);
				}
				// The setter repeats the lookup because it can run before any get. It writes the
				// value straight into the Java static field of R$attr.
				set {
					if (AdType_jfieldId == IntPtr.Zero)
						AdType_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "AdType", "I");
					JNIEnv.SetStaticField (class_ref, AdType_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field adDimension. JNI lookups are case-sensitive, so
			/// the string passed to GetStaticFieldID must keep the Java spelling with a lower-case
			/// first letter, even though the C# property is AdDimension.
			/// </summary>
			static IntPtr adDimension_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='adDimension']"
			[Register ("adDimension")]
			public static int AdDimension {
				get {
					// A zero ID is the only marker for a lookup not yet done. A successful JNI
					// lookup never yields zero, so a cached ID is never mistaken for a missing
					// one.
					if (adDimension_jfieldId == IntPtr.Zero)
						adDimension_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "adDimension", "I");
					return JNIEnv.GetStaticIntField (class_ref, adDimension_jfieldId);
				}
				set {
					// Same lazy lookup as the getter; whichever accessor runs first fills
					// adDimension_jfieldId, and the other then reuses it.
					if (adDimension_jfieldId == IntPtr.Zero)
						adDimension_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "adDimension", "I");
					JNIEnv.SetStaticField (class_ref, adDimension_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field adSpaceId, filled on first access to AdSpaceId.
			/// </summary>
			static IntPtr adSpaceId_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='adSpaceId']"
			[Register ("adSpaceId")]
			public static int AdSpaceId {
				get {
					if (adSpaceId_jfieldId == IntPtr.Zero)
						adSpaceId_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "adSpaceId", "I");
					// Reads the current int straight from R$attr; nothing is remembered between
					// calls except the field ID.
					return JNIEnv.GetStaticIntField (class_ref, adSpaceId_jfieldId);
				}
				set {
					if (adSpaceId_jfieldId == IntPtr.Zero)
						adSpaceId_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "adSpaceId", "I");
					JNIEnv.SetStaticField (class_ref, adSpaceId_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field age.
			/// </summary>
			static IntPtr age_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='age']"
			[Register ("age")]
			public static int Age {
				// Example: reading Attr.Age twice makes one GetStaticFieldID call and two
				// GetStaticIntField calls, because the second read finds age_jfieldId already set.
				get {
					if (age_jfieldId == IntPtr.Zero)
						age_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "age", "I");
					return JNIEnv.GetStaticIntField (class_ref, age_jfieldId);
				}
				set {
					if (age_jfieldId == IntPtr.Zero)
						age_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "age", "I");
					// Stores value in the Java field. A later Age get reads the same Java field,
					// so it returns this value unless Java code changes the field in between.
					JNIEnv.SetStaticField (class_ref, age_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field autoReloadEnabled. The lookup signature is I, so
			/// the C# property is an int, not a bool. The JNI signature and the accessor used,
			/// GetStaticIntField here, must agree.
			/// </summary>
			static IntPtr autoReloadEnabled_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='autoReloadEnabled']"
			[Register ("autoReloadEnabled")]
			public static int AutoReloadEnabled {
				get {
					if (autoReloadEnabled_jfieldId == IntPtr.Zero)
						autoReloadEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "autoReloadEnabled", "I");
					// Returns the raw int held in the Java field, with no conversion.
					return JNIEnv.GetStaticIntField (class_ref, autoReloadEnabled_jfieldId);
				}
				set {
					if (autoReloadEnabled_jfieldId == IntPtr.Zero)
						autoReloadEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "autoReloadEnabled", "I");
					JNIEnv.SetStaticField (class_ref, autoReloadEnabled_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field autoReloadFrequency.
			/// </summary>
			static IntPtr autoReloadFrequency_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='autoReloadFrequency']"
			[Register ("autoReloadFrequency")]
			public static int AutoReloadFrequency {
				get {
					if (autoReloadFrequency_jfieldId == IntPtr.Zero)
						autoReloadFrequency_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "autoReloadFrequency", "I");
					return JNIEnv.GetStaticIntField (class_ref, autoReloadFrequency_jfieldId);
				}
				set {
					if (autoReloadFrequency_jfieldId == IntPtr.Zero)
						autoReloadFrequency_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "autoReloadFrequency", "I");
					JNIEnv.SetStaticField (class_ref, autoReloadFrequency_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field backgroundColor.
			/// </summary>
			static IntPtr backgroundColor_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='backgroundColor']"
			[Register ("backgroundColor")]
			public static int BackgroundColor {
				get {
					if (backgroundColor_jfieldId == IntPtr.Zero)
						backgroundColor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "backgroundColor", "I");
					// Each read costs a JNI call; callers that need the value many times can keep
					// it in a local variable.
					return JNIEnv.GetStaticIntField (class_ref, backgroundColor_jfieldId);
				}
				set {
					if (backgroundColor_jfieldId == IntPtr.Zero)
						backgroundColor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "backgroundColor", "I");
					JNIEnv.SetStaticField (class_ref, backgroundColor_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field bannerHeight.
			/// </summary>
			static IntPtr bannerHeight_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='bannerHeight']"
			[Register ("bannerHeight")]
			public static int BannerHeight {
				get {
					// Both accessors check the same static, so the ID is looked up at most once
					// per field, barring two first accesses at the same moment.
					if (bannerHeight_jfieldId == IntPtr.Zero)
						bannerHeight_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "bannerHeight", "I");
					return JNIEnv.GetStaticIntField (class_ref, bannerHeight_jfieldId);
				}
				set {
					if (bannerHeight_jfieldId == IntPtr.Zero)
						bannerHeight_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "bannerHeight", "I");
					JNIEnv.SetStaticField (class_ref, bannerHeight_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field bannerWidth.
			/// </summary>
			static IntPtr bannerWidth_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='bannerWidth']"
			[Register ("bannerWidth")]
			public static int BannerWidth {
				get {
					if (bannerWidth_jfieldId == IntPtr.Zero)
						bannerWidth_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "bannerWidth", "I");
					return JNIEnv.GetStaticIntField (class_ref, bannerWidth_jfieldId);
				}
				set {
					if (bannerWidth_jfieldId == IntPtr.Zero)
						bannerWidth_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "bannerWidth", "I");
					JNIEnv.SetStaticField (class_ref, bannerWidth_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field city.
			/// </summary>
			static IntPtr city_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='city']"
			[Register ("city")]
			public static int City {
				get {
					if (city_jfieldId == IntPtr.Zero)
						city_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "city", "I");
					// class_ref is evaluated again here, but after the first call it only returns
					// the cached class handle.
					return JNIEnv.GetStaticIntField (class_ref, city_jfieldId);
				}
				set {
					if (city_jfieldId == IntPtr.Zero)
						city_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "city", "I");
					JNIEnv.SetStaticField (class_ref, city_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field country.
			/// </summary>
			static IntPtr country_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='country']"
			[Register ("country")]
			public static int Country {
				get {
					if (country_jfieldId == IntPtr.Zero)
						country_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "country", "I");
					return JNIEnv.GetStaticIntField (class_ref, country_jfieldId);
				}
				set {
					if (country_jfieldId == IntPtr.Zero)
						country_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "country", "I");
					JNIEnv.SetStaticField (class_ref, country_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field fontColor.
			/// </summary>
			static IntPtr fontColor_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='fontColor']"
			[Register ("fontColor")]
			public static int FontColor {
				get {
					if (fontColor_jfieldId == IntPtr.Zero)
						fontColor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "fontColor", "I");
					return JNIEnv.GetStaticIntField (class_ref, fontColor_jfieldId);
				}
				set {
					if (fontColor_jfieldId == IntPtr.Zero)
						fontColor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "fontColor", "I");
					JNIEnv.SetStaticField (class_ref, fontColor_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field gender.
			/// </summary>
			static IntPtr gender_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='gender']"
			[Register ("gender")]
			public static int Gender {
				get {
					if (gender_jfieldId == IntPtr.Zero)
						gender_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "gender", "I");
					return JNIEnv.GetStaticIntField (class_ref, gender_jfieldId);
				}
				set {
					if (gender_jfieldId == IntPtr.Zero)
						gender_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "gender", "I");
					JNIEnv.SetStaticField (class_ref, gender_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field keywordList.
			/// </summary>
			static IntPtr keywordList_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='keywordList']"
			[Register ("keywordList")]
			public static int KeywordList {
				get {
					if (keywordList_jfieldId == IntPtr.Zero)
						keywordList_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "keywordList", "I");
					return JNIEnv.GetStaticIntField (class_ref, keywordList_jfieldId);
				}
				set {
					if (keywordList_jfieldId == IntPtr.Zero)
						keywordList_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "keywordList", "I");
					JNIEnv.SetStaticField (class_ref, keywordList_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field latitude. Its signature is I, so the property is
			/// an int like the others.
			/// </summary>
			static IntPtr latitude_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='latitude']"
			[Register ("latitude")]
			public static int Latitude {
				get {
					if (latitude_jfieldId == IntPtr.Zero)
						latitude_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "latitude", "I");
					return JNIEnv.GetStaticIntField (class_ref, latitude_jfieldId);
				}
				set {
					if (latitude_jfieldId == IntPtr.Zero)
						latitude_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "latitude", "I");
					JNIEnv.SetStaticField (class_ref, latitude_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field loadNewBanner.
			/// </summary>
			static IntPtr loadNewBanner_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='loadNewBanner']"
			[Register ("loadNewBanner")]
			public static int LoadNewBanner {
				get {
					if (loadNewBanner_jfieldId == IntPtr.Zero)
						loadNewBanner_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "loadNewBanner", "I");
					return JNIEnv.GetStaticIntField (class_ref, loadNewBanner_jfieldId);
				}
				set {
					if (loadNewBanner_jfieldId == IntPtr.Zero)
						loadNewBanner_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "loadNewBanner", "I");
					JNIEnv.SetStaticField (class_ref, loadNewBanner_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field locationUpdateEnabled.
			/// </summary>
			static IntPtr locationUpdateEnabled_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='locationUpdateEnabled']"
			[Register ("locationUpdateEnabled")]
			public static int LocationUpdateEnabled {
				get {
					if (locationUpdateEnabled_jfieldId == IntPtr.Zero)
						locationUpdateEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "locationUpdateEnabled", "I");
					return JNIEnv.GetStaticIntField (class_ref, locationUpdateEnabled_jfieldId);
				}
				set {
					if (locationUpdateEnabled_jfieldId == IntPtr.Zero)
						locationUpdateEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "locationUpdateEnabled", "I");
					JNIEnv.SetStaticField (class_ref, locationUpdateEnabled_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field longitude.
			/// </summary>
			static IntPtr longitude_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='longitude']"
			[Register ("longitude")]
			public static int Longitude {
				get {
					if (longitude_jfieldId == IntPtr.Zero)
						longitude_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "longitude", "I");
					return JNIEnv.GetStaticIntField (class_ref, longitude_jfieldId);
				}
				set {
					if (longitude_jfieldId == IntPtr.Zero)
						longitude_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "longitude", "I");
					JNIEnv.SetStaticField (class_ref, longitude_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field publisherId.
			/// </summary>
			static IntPtr publisherId_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='publisherId']"
			[Register ("publisherId")]
			public static int PublisherId {
				get {
					if (publisherId_jfieldId == IntPtr.Zero)
						publisherId_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "publisherId", "I");
					return JNIEnv.GetStaticIntField (class_ref, publisherId_jfieldId);
				}
				set {
					if (publisherId_jfieldId == IntPtr.Zero)
						publisherId_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "publisherId", "I");
					JNIEnv.SetStaticField (class_ref, publisherId_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field region.
			/// </summary>
			static IntPtr region_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='region']"
			[Register ("region")]
			public static int Region {
				get {
					if (region_jfieldId == IntPtr.Zero)
						region_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "region", "I");
					return JNIEnv.GetStaticIntField (class_ref, region_jfieldId);
				}
				set {
					if (region_jfieldId == IntPtr.Zero)
						region_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "region", "I");
					JNIEnv.SetStaticField (class_ref, region_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field searchQuery.
			/// </summary>
			static IntPtr searchQuery_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='searchQuery']"
			[Register ("searchQuery")]
			public static int SearchQuery {
				get {
					if (searchQuery_jfieldId == IntPtr.Zero)
						searchQuery_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "searchQuery", "I");
					return JNIEnv.GetStaticIntField (class_ref, searchQuery_jfieldId);
				}
				set {
					if (searchQuery_jfieldId == IntPtr.Zero)
						searchQuery_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "searchQuery", "I");
					JNIEnv.SetStaticField (class_ref, searchQuery_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field userProfileEnabled.
			/// </summary>
			static IntPtr userProfileEnabled_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='userProfileEnabled']"
			[Register ("userProfileEnabled")]
			public static int UserProfileEnabled {
				get {
					if (userProfileEnabled_jfieldId == IntPtr.Zero)
						userProfileEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "userProfileEnabled", "I");
					return JNIEnv.GetStaticIntField (class_ref, userProfileEnabled_jfieldId);
				}
				set {
					if (userProfileEnabled_jfieldId == IntPtr.Zero)
						userProfileEnabled_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "userProfileEnabled", "I");
					JNIEnv.SetStaticField (class_ref, userProfileEnabled_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field zip, the last of the Attr properties. Each one
			/// follows the same lookup-then-access pattern.
			/// </summary>
			static IntPtr zip_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='attr']/field[@name='zip']"
			[Register ("zip")]
			public static int Zip {
				get {
					if (zip_jfieldId == IntPtr.Zero)
						zip_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "zip", "I");
					return JNIEnv.GetStaticIntField (class_ref, zip_jfieldId);
				}
				set {
					if (zip_jfieldId == IntPtr.Zero)
						zip_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "zip", "I");
					// Final write path of Attr: the field ID is resolved, and then the Java static
					// field is set.
					JNIEnv.SetStaticField (class_ref, zip_jfieldId, value);
				}
			}

		}

		/// <summary>
		/// Resolves the outer Java class com/ralvato/soma/R into R's own java_class_handle,
		/// separate from the handles held by Attr, String and Styleable.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="Deferred until first use.")]
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/R", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reports the Java class for R to the base class from the cached lookup.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Names R as the managed type paired with ThresholdClass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (R); }
		}

		/// <summary>
		/// Constructor method ID for R itself. It is a different static from the id_ctor fields of
		/// the nested classes.
		/// </summary>
		static IntPtr id_ctor;

		/// <summary>
		/// Cache filled by FindClass inside class_ref; zero until R's class is first needed.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Wraps an existing Java R reference, with ownership handled according to transfer.
		/// </summary>
		internal R (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/constructor[@name='R']"
		[Register (".ctor", "()V", "")]
		public R () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// As in Attr, a handle already present means a Java peer is bound, so no second Java
			// object is made.
			if (Handle != global::System.IntPtr.Zero)
				return;

			if (GetType () != typeof (R)) {
				SetHandle (
						global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Looks up R's no-argument <init> only once and reuses it for later instances.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// Takes ownership of the local reference returned by NewObject.
			SetHandle (
					global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']"
		[global::Android.Runtime.Register ("com/ralvato/soma/R$string", DoNotGenerateAcw=true)]
		public sealed class String : global::Java.Lang.Object {
			/// <summary>
			/// Inside R and its nested classes, the simple name String binds to this wrapper for
			/// Java R$string, not to System.String. Nested type names are found before the using
			/// System import, so code here that needs the .NET string type must write string or
			/// System.String.
			/// </summary>
			internal String (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']/constructor[@name='R.string']"
			[Register (".ctor", "()V", "")]
			public String () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// A handle already set means a Java peer is bound, so the constructor stops here.
				if (Handle != global::System.IntPtr.Zero)
					return;

				if (GetType () != typeof (String)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					return;
				}

				// Uses String's own id_ctor and class_ref, so this method ID belongs to R$string
				// and is not shared with the other wrappers.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// The new Java R$string object's local reference passes to this wrapper.
				SetHandle (
						global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Handle cache for R$string, separate from R's and Attr's.
			/// </summary>
			internal static IntPtr java_class_handle;
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="Deferred until first use.")]
			internal static IntPtr class_ref {
				get {
					// Resolves Java R.string, using the $ separator for a nested class.
					return JNIEnv.FindClass ("com/ralvato/soma/R$string", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports R$string as this wrapper's Java class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Names String, the nested wrapper, as the managed type, not System.String.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (String); }
			}

			/// <summary>
			/// Cached constructor method ID for R$string.
			/// </summary>
			static IntPtr id_ctor;

			/// <summary>
			/// Field ID cache for the Java field Keyword. Its Java name starts with a capital
			/// letter, so here the C# and Java names match exactly.
			/// </summary>
			static IntPtr Keyword_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']/field[@name='Keyword']"
			[Register ("Keyword")]
			public static int Keyword {
				get {
					if (Keyword_jfieldId == IntPtr.Zero)
						Keyword_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Keyword", "I");
					// Reads the int from R$string with the same lazy-ID pattern as Attr.
					return JNIEnv.GetStaticIntField (class_ref, Keyword_jfieldId);
				}
				set {
					if (Keyword_jfieldId == IntPtr.Zero)
						Keyword_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Keyword", "I");
					JNIEnv.SetStaticField (class_ref, Keyword_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field Search, also capitalised in Java.
			/// </summary>
			static IntPtr Search_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']/field[@name='Search']"
			[Register ("Search")]
			public static int Search {
				get {
					if (Search_jfieldId == IntPtr.Zero)
						Search_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Search", "I");
					return JNIEnv.GetStaticIntField (class_ref, Search_jfieldId);
				}
				set {
					if (Search_jfieldId == IntPtr.Zero)
						Search_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Search", "I");
					JNIEnv.SetStaticField (class_ref, Search_jfieldId, value);
				}
			}
			/// <summary>
			/// The C# property AppName maps to the Java field app_name. JNI looks up the string
			/// passed to GetStaticFieldID, not the property name, so renaming the property is
			/// harmless but changing the string is not.
			/// </summary>
			static IntPtr app_name_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']/field[@name='app_name']"
			[Register ("app_name")]
			public static int AppName {
				get {
					if (app_name_jfieldId == IntPtr.Zero)
						app_name_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "app_name", "I");
					// Returns the int stored in app_name, read from Java on every call.
					return JNIEnv.GetStaticIntField (class_ref, app_name_jfieldId);
				}
				set {
					if (app_name_jfieldId == IntPtr.Zero)
						app_name_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "app_name", "I");
					JNIEnv.SetStaticField (class_ref, app_name_jfieldId, value);
				}
			}
			/// <summary>
			/// Field ID cache for the Java field getad, exposed as Getad.
			/// </summary>
			static IntPtr getad_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='string']/field[@name='getad']"
			[Register ("getad")]
			public static int Getad {
				get {
					if (getad_jfieldId == IntPtr.Zero)
						getad_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "getad", "I");
					return JNIEnv.GetStaticIntField (class_ref, getad_jfieldId);
				}
				set {
					if (getad_jfieldId == IntPtr.Zero)
						getad_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "getad", "I");
					// Writes the int into R$string's getad field.
					JNIEnv.SetStaticField (class_ref, getad_jfieldId, value);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']"
		[global::Android.Runtime.Register ("com/ralvato/soma/R$styleable", DoNotGenerateAcw=true)]
		public sealed class Styleable : global::Java.Lang.Object {
			/// <summary>
			/// Wraps an existing Java R$styleable reference, with ownership handled according to
			/// transfer.
			/// </summary>
			internal Styleable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/constructor[@name='R.styleable']"
			[Register (".ctor", "()V", "")]
			public Styleable () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// A handle already set means a Java peer is bound, so no new Java object is made.
				if (Handle != global::System.IntPtr.Zero)
					return;

				if (GetType () != typeof (Styleable)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					return;
				}

				// Looks up R$styleable's no-argument <init> once and caches it in Styleable's own
				// id_ctor.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// The local reference from NewObject passes to this wrapper.
				SetHandle (
						global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Handle cache for R$styleable.
			/// </summary>
			internal static IntPtr java_class_handle;
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="Deferred until first use.")]
			internal static IntPtr class_ref {
				get {
					// Resolves Java R.styleable, caching the result in Styleable's
					// java_class_handle.
					return JNIEnv.FindClass ("com/ralvato/soma/R$styleable", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports R$styleable as this wrapper's Java class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Names Styleable as the paired managed type.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (Styleable); }
			}

			/// <summary>
			/// Cached constructor method ID for R$styleable. The int constants that follow are C#
			/// const values, so callers compile them in directly and nothing is read from Java for
			/// them. The 23 constants take each value from 0 to 22 exactly once; for example,
			/// ComRalvatoSomaBannerViewFontColor is 0 and ComRalvatoSomaBannerViewPublisherId is
			/// 22.
			/// </summary>
			static IntPtr id_ctor;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_AdType']"
			[Register ("com_ralvato_soma_BannerView_AdType")]
			public const int ComRalvatoSomaBannerViewAdType = (int) 20;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_adDimension']"
			[Register ("com_ralvato_soma_BannerView_adDimension")]
			public const int ComRalvatoSomaBannerViewAdDimension = (int) 17;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_adSpaceId']"
			[Register ("com_ralvato_soma_BannerView_adSpaceId")]
			public const int ComRalvatoSomaBannerViewAdSpaceId = (int) 21;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_age']"
			[Register ("com_ralvato_soma_BannerView_age")]
			public const int ComRalvatoSomaBannerViewAge = (int) 14;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_autoReloadEnabled']"
			[Register ("com_ralvato_soma_BannerView_autoReloadEnabled")]
			public const int ComRalvatoSomaBannerViewAutoReloadEnabled = (int) 3;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_autoReloadFrequency']"
			[Register ("com_ralvato_soma_BannerView_autoReloadFrequency")]
			public const int ComRalvatoSomaBannerViewAutoReloadFrequency = (int) 2;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_backgroundColor']"
			[Register ("com_ralvato_soma_BannerView_backgroundColor")]
			public const int ComRalvatoSomaBannerViewBackgroundColor = (int) 1;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_bannerHeight']"
			[Register ("com_ralvato_soma_BannerView_bannerHeight")]
			public const int ComRalvatoSomaBannerViewBannerHeight = (int) 19;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_bannerWidth']"
			[Register ("com_ralvato_soma_BannerView_bannerWidth")]
			public const int ComRalvatoSomaBannerViewBannerWidth = (int) 18;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_city']"
			[Register ("com_ralvato_soma_BannerView_city")]
			public const int ComRalvatoSomaBannerViewCity = (int) 10;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_country']"
			[Register ("com_ralvato_soma_BannerView_country")]
			public const int ComRalvatoSomaBannerViewCountry = (int) 9;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_fontColor']"
			[Register ("com_ralvato_soma_BannerView_fontColor")]
			public const int ComRalvatoSomaBannerViewFontColor = (int) 0;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_gender']"
			[Register ("com_ralvato_soma_BannerView_gender")]
			public const int ComRalvatoSomaBannerViewGender = (int) 15;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_keywordList']"
			[Register ("com_ralvato_soma_BannerView_keywordList")]
			public const int ComRalvatoSomaBannerViewKeywordList = (int) 6;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_latitude']"
			[Register ("com_ralvato_soma_BannerView_latitude")]
			public const int ComRalvatoSomaBannerViewLatitude = (int) 12;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_loadNewBanner']"
			[Register ("com_ralvato_soma_BannerView_loadNewBanner")]
			public const int ComRalvatoSomaBannerViewLoadNewBanner = (int) 4;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_locationUpdateEnabled']"
			[Register ("com_ralvato_soma_BannerView_locationUpdateEnabled")]
			public const int ComRalvatoSomaBannerViewLocationUpdateEnabled = (int) 5;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_longitude']"
			[Register ("com_ralvato_soma_BannerView_longitude")]
			public const int ComRalvatoSomaBannerViewLongitude = (int) 13;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_publisherId']"
			[Register ("com_ralvato_soma_BannerView_publisherId")]
			public const int ComRalvatoSomaBannerViewPublisherId = (int) 22;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_region']"
			[Register ("com_ralvato_soma_BannerView_region")]
			public const int ComRalvatoSomaBannerViewRegion = (int) 8;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_searchQuery']"
			[Register ("com_ralvato_soma_BannerView_searchQuery")]
			public const int ComRalvatoSomaBannerViewSearchQuery = (int) 7;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_userProfileEnabled']"
			[Register ("com_ralvato_soma_BannerView_userProfileEnabled")]
			public const int ComRalvatoSomaBannerViewUserProfileEnabled = (int) 16;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView_zip']"
			[Register ("com_ralvato_soma_BannerView_zip")]
			public const int ComRalvatoSomaBannerViewZip = (int) 11;

			/// <summary>
			/// Field ID cache for the Java static int array com_ralvato_soma_BannerView, the only
			/// Styleable member reached through JNI.
			/// </summary>
			static IntPtr com_ralvato_soma_BannerView_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='R']/class[@name='styleable']/field[@name='com_ralvato_soma_BannerView']"
			[Register ("com_ralvato_soma_BannerView")]
			public static global::System.Collections.Generic.IList<int> ComRalvatoSomaBannerView {
				get {
					if (com_ralvato_soma_BannerView_jfieldId == IntPtr.Zero)
						com_ralvato_soma_BannerView_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "com_ralvato_soma_BannerView", "[I");
					// GetStaticObjectField yields a local reference to the Java array.
					// TransferLocalRef hands that reference to JavaArray, which takes ownership
					// and presents it as IList<int>, so the getter itself keeps no reference.
					return global::Android.Runtime.JavaArray<int>.FromJniHandle (
						JNIEnv.GetStaticObjectField (class_ref, com_ralvato_soma_BannerView_jfieldId),
						JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (com_ralvato_soma_BannerView_jfieldId == IntPtr.Zero)
						com_ralvato_soma_BannerView_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "com_ralvato_soma_BannerView", "[I");
					// ToLocalJniHandle turns the managed list into a Java int array and returns a
					// local reference that this setter owns.
					IntPtr native_value = global::Android.Runtime.JavaArray<int>.ToLocalJniHandle (value);
					// After this call, the Java static field refers to the array on its own
					// account, independent of the local reference.
					JNIEnv.SetStaticField (class_ref, com_ralvato_soma_BannerView_jfieldId, native_value);
					// Releases the local reference once the field holds the array. Without this,
					// the reference would stay alive until control returns to Java, and repeated
					// sets could fill the local reference table.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

		}

	}
}
