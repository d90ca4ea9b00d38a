using Talrotro.Util;

namespace Talrotro.Messaging
{
    /// <summary>
    /// Service request message.
    /// </summary>
    public interface IRequest : IMsg {
        /// <summary>
        /// The correlation ID of the request.
        /// </summary>
        int CorrelationId { get; set; }

        /// <summary>
        /// True if the request was already cancelled
        /// by the sender.
        /// </summary>
        bool IsCancelled { get; set; }

        /// <summary>
        /// True if the request is a one-way request,
        /// e.g. a request that does not expect a response.
        /// </summary>
        bool IsOneWay { get; set; }
    }
}
