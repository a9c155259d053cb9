using System;

using Android.Runtime;

namespace Com.Android.Vending.Billing
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']"
	[Register ("com/android/vending/billing/IInAppBillingService", "", "Com.Android.Vending.Billing.IInAppBillingServiceInvoker")]
	public interface IInAppBillingService : global::Android.OS.IInterface
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']/method[@name='consumePurchase' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("consumePurchase", "(ILjava/lang/String;Ljava/lang/String;)I", "GetConsumePurchase_ILjava_lang_String_Ljava_lang_String_Handler:Com.Android.Vending.Billing.IInAppBillingServiceInvoker, GooglePlayIABBinding")]
		int ConsumePurchase (int p0, string p1, string p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']/method[@name='getBuyIntent' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String']]"
		[Register ("getBuyIntent", "(ILjava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Landroid/os/Bundle;", "GetGetBuyIntent_ILjava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Android.Vending.Billing.IInAppBillingServiceInvoker, GooglePlayIABBinding")]
		global::Android.OS.Bundle GetBuyIntent (int p0, string p1, string p2, string p3, string p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']/method[@name='getPurchases' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
		[Register ("getPurchases", "(ILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)Landroid/os/Bundle;", "GetGetPurchases_ILjava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Android.Vending.Billing.IInAppBillingServiceInvoker, GooglePlayIABBinding")]
		global::Android.OS.Bundle GetPurchases (int p0, string p1, string p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']/method[@name='getSkuDetails' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='android.os.Bundle']]"
		[Register ("getSkuDetails", "(ILjava/lang/String;Ljava/lang/String;Landroid/os/Bundle;)Landroid/os/Bundle;", "GetGetSkuDetails_ILjava_lang_String_Ljava_lang_String_Landroid_os_Bundle_Handler:Com.Android.Vending.Billing.IInAppBillingServiceInvoker, GooglePlayIABBinding")]
		global::Android.OS.Bundle GetSkuDetails (int p0, string p1, string p2, global::Android.OS.Bundle p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.android.vending.billing']/interface[@name='IInAppBillingService']/method[@name='isBillingSupported' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("isBillingSupported", "(ILjava/lang/String;Ljava/lang/String;)I", "GetIsBillingSupported_ILjava_lang_String_Ljava_lang_String_Handler:Com.Android.Vending.Billing.IInAppBillingServiceInvoker, GooglePlayIABBinding")]
		int IsBillingSupported (int p0, string p1, string p2);

	}
}
