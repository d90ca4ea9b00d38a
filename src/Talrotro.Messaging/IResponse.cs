using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// A service response message.
    /// </summary>
    public interface IResponse : IMsg {
        /// <summary>
        /// The correlation ID of the response.
        /// </summary>
        int CorrelationId { get; set; }
    }
}
