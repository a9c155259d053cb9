/*
 * Sends two requests about one redeem code. Both wrap the code in a single RedeemCode property,
 * queue a named version 1 payload on the inherited Connection, and flush it. The response reaches
 * the caller as a JContainer with no cast.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
	public class RedeemService : RequestProvider
	{
		public void VerifyRedeem(string redeemCode, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("RedeemCode", redeemCode);

			Connection.AddRequest (new RequestPayload {
				Name = "VerifyRedeem",
				Version = 1,
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }
        
        /// <summary>
        /// This differs from VerifyRedeem only in the request Name, and nothing here requires
        /// VerifyRedeem to be called first.
        /// </summary>
        public void ConfirmRedeem(string redeemCode, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("RedeemCode", redeemCode);

			Connection.AddRequest (new RequestPayload {
				Name = "ConfirmRedeem",
				Version = 1,
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }
	}
}
