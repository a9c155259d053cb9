/*
 * Contract for a source of request payloads to send repeatedly, with minimum and maximum TimeSpan
 * bounds.
 */
using System;

namespace ServiceBus
{
    public interface IRepeatedRequestProvider
    {
        TimeSpan MinTime { get; }
        TimeSpan MaxTime { get; }
        RequestPayload GetRequestPayload();
    }
}
