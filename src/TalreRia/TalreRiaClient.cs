using System;
using System.Threading;

namespace TalreRia
{
	/// <summary>
	/// The game's client of the Zoom.svc web service, under the name its callers use. The work
	/// (telemetry queue, HTTP POST of the DataContract payloads, answers on the given
	/// SynchronizationContext) is JalvoZa's, which this class is.
	/// </summary>
	public class TalreRiaClient : JalvoZa
	{
		public TalreRiaClient(Uri baseUrl, SynchronizationContext context)
			: base(baseUrl, context)
		{
		}
	}
}
