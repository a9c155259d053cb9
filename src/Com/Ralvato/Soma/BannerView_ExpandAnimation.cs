/*
 * Exposes the Java nested class BannerView$ExpandAnimation as an Animation subclass that can only
 * wrap existing Java instances.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma
{
	public partial class BannerView
	{
		[Register ("com/ralvato/soma/BannerView$ExpandAnimation", DoNotGenerateAcw = true)]
		public class ExpandAnimation : global::Android.Views.Animations.Animation
		{
			protected ExpandAnimation (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}
		}
	}
}
