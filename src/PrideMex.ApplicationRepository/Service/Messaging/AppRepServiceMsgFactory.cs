/*
 * Builds request and response wrappers for incoming messages. It sets the correlation id from the
 * caller's arguments, plus the one-way flag for requests, then deserializes the body from the
 * stream. The stream must therefore be positioned at the wrapper's schema-name header.
 */
using Talrotro.Messaging;
using Talrotro.Util;

namespace PrideMex.ApplicationRepository.Service.Messaging
{
    class AppRepServiceMsgFactory : IServiceMsgFactory
    {
        #region IServiceMsgFactory Members

        public IRequest CreateRequest(int correlationId, bool isOneWay, InMsgStream inMsgStream)
        {
            AppRepRequestWrapper result = new AppRepRequestWrapper();
            result.CorrelationId = correlationId;
            result.IsOneWay = isOneWay;
            result.Deserialize(inMsgStream);
            return result;
        }

        public IResponse CreateResponse(int correlationId, InMsgStream inMsgStream)
        {
            AppRepResponseWrapper result = new AppRepResponseWrapper();
            result.CorrelationId = correlationId;
            result.Deserialize(inMsgStream);
            return result;
        }

        #endregion
    }
}
