/*
 * Turns Java video-listener callbacks into .NET events. A Java peer object is created for the
 * IVideoListener implementation. When onVideoFinished or onVideoPrepared arrives, the matching
 * handler field is raised with the stored sender and an EventArgs wrapping the video object.
 */
using System;

using Android.Runtime;

namespace Com.Ralvato.Soma
{
	/// <summary>
	/// Carries the IVideoInterface from the finished callback so it fits EventHandler&lt;T&gt;.
	/// </summary>
	public class VideoFinishedEventArgs : global::System.EventArgs
	{

		public VideoFinishedEventArgs (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			this.p0 = p0;
		}
		
		global::Com.Ralvato.Soma.IVideoInterface p0;
		public global::Com.Ralvato.Soma.IVideoInterface P0 {
			get { return p0; }
		}
	}

	public class VideoPreparedEventArgs : global::System.EventArgs
	{

		public VideoPreparedEventArgs (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			this.p0 = p0;
		}
		
		global::Com.Ralvato.Soma.IVideoInterface p0;
		public global::Com.Ralvato.Soma.IVideoInterface P0 {
			get { return p0; }
		}
	}

	[global::Android.Runtime.Register ("mono/com/ralvato/soma/VideoListenerImplementor")]
	internal sealed class IVideoListenerImplementor : global::Java.Lang.Object, global::Com.Ralvato.Soma.IVideoListener {
		
		object sender;

		/// <summary>
		/// The base call creates the Java peer through its no-argument constructor "()V" and takes
		/// ownership of the returned local reference. The stored sender is what raised events
		/// report, rather than this listener.
		/// </summary>
		public IVideoListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.CreateInstance ("mono/com/ralvato/soma/VideoListenerImplementor", "()V", new JValue[0]),
			JniHandleOwnership.TransferLocalRef)
		{
			this.sender = sender;
		}

		public EventHandler<global::Com.Ralvato.Soma.VideoFinishedEventArgs> OnVideoFinishedHandler;
		
		public void OnVideoFinished (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			// The delegate is copied to a local before the null check, so a handler removed
			// between the check and the call cannot cause a NullReferenceException.
			var __h = OnVideoFinishedHandler;
			if (__h != null)
				__h (this.sender, new global::Com.Ralvato.Soma.VideoFinishedEventArgs (p0));
		}
		
		public EventHandler<global::Com.Ralvato.Soma.VideoPreparedEventArgs> OnVideoPreparedHandler;
		
		public void OnVideoPrepared (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			var __h = OnVideoPreparedHandler;
			if (__h != null)
				__h (this.sender, new global::Com.Ralvato.Soma.VideoPreparedEventArgs (p0));
		}
		
		/// <summary>
		/// True only when both handler fields are null; assigning either handler makes the listener
		/// non-empty.
		/// </summary>
		internal static bool __IsEmpty (IVideoListenerImplementor value)
		{
			return value.OnVideoFinishedHandler == null && value.OnVideoPreparedHandler == null;
		}
	}

}
