namespace Talrotro.Messaging {
    /// <summary>
    /// The different kinds of endpoints.
    /// </summary>
    public enum EndPointType {
        Unspecified,
        MsgStreamEndPoint,
        MsgEndPoint,
        ServiceMsgEndPoint,
        ServiceEndPoint
    }
}
