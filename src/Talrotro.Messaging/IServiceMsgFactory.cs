using Talrotro.Util;

namespace Talrotro.Messaging {
    /// <summary>
    /// Service message factory
    /// </summary>
    public interface IServiceMsgFactory {
        /// <summary>
        /// Create an IRequest object, please use the derviceIRequest 
        /// object if you have to override anything defined in IRequest
        /// </summary>
        /// <param name="correlationId">A message included in the IRequest</param>
        /// <param name="isOneWay">A message included in the IRequest</param>
        /// <param name="inMsgStream">
        /// The input message stream to which the serialized request messages arrived
        /// </param>
        /// <returns>
        /// The request object that is to be prased and deserialized
        /// </returns>
        IRequest CreateRequest(int correlationId, bool isOneWay, InMsgStream inMsgStream);

        /// <summary>
        /// Create an resposne object, please use the derivedIResponse containter
        /// object if you have to override anything defined in IResponse
        /// </summary>
        /// <param name="correlationId">A message included in the IResponse</param>
        /// <param name="inMsgStream">
        /// The input message stream to which serialized response message arrived
        /// </param>
        /// <returns>
        /// The response object is to be defined as a result from prasing data 
        /// that arrived input messages stream
        /// </returns>
        IResponse CreateResponse(int correlationId, InMsgStream inMsgStream);
    }
}
