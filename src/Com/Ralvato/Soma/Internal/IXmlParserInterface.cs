/*
 * Declares a Java parser interface with two DoParsing overloads, one reading a stream and one a
 * string, both returning an IReceivedBannerInterface.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {

	[global::Android.Runtime.Register("com/ralvato/soma/internal/XmlParserInterface", "", "Com.Ralvato.Soma.Internal.IXmlParserInterfaceInvoker")]
	public interface IXmlParserInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		/// <summary>
		/// The overloads share the Java name doParsing and differ only in JNI signature, so each
		/// connector name carries its own signature suffix; the managed Stream stands for a
		/// java.io.InputStream.
		/// </summary>
		[global::Android.Runtime.Register("doParsing", "(Ljava/io/InputStream;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetDoParsing_Ljava_io_InputStream_Handler:Com.Ralvato.Soma.Internal.IXmlParserInterfaceInvoker, RalvatoAndroidBinding")]
		global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (global::System.IO.Stream p0);

		[global::Android.Runtime.Register("doParsing", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetDoParsing_Ljava_lang_String_Handler:Com.Ralvato.Soma.Internal.IXmlParserInterfaceInvoker, RalvatoAndroidBinding")]
		global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (string p0);

	}
}
