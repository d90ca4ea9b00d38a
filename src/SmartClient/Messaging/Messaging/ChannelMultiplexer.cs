/*
 * Routes messages between one connection and the channels that share it. Bind comes first. After
 * that the multiplexer holds either one passthrough channel or any number of named channels, never
 * both, guarded by one lock. AllocateOutMsgStream writes a header with a protocol word, a control
 * word and optional target and source names, and SendMsg queues the stream on the connection.
 * OnMsgStreamArrived reads that header back and hands the message to the target channel or drops
 * it. Headers are written and read only while no passthrough channel exists, so both ends must be
 * in the same mode.
 */
namespace Talrotro.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Serves as the container that creates and removes channels and as the connection's listener
    /// for arrived messages.
    /// </summary>
    internal class ChannelMultiplexer : IChannelContainer, IConnectionEventListener
    {
        /// <summary>
        /// Flags in the control word that follows the protocol word. IncludeTargetAddress and
        /// IncludeSourceAddress mark which length-prefixed names come next, target first.
        /// </summary>
        private class ControlBits
        {
            public const int IncludeTargetAddress = 0x01;
            public const int IncludeSourceAddress = 0x02;
            public const int Ping             = 0x010000;
            public const int PingAck          = 0x020000;
            public const int PingNegAck       = 0x040000;
        }

        /// <summary>
        /// SendMsg accepts only this type, so every stream it sends was made by
        /// AllocateOutMsgStream and already carries the header.
        /// </summary>
        private class InternalOutMsgStream : Util.OutMsgStream
        {
            // Only used to identify OutMsgStream allocated by ChannelMultiplexer
        }

        private IConnection                       _connection;
        private Channel                           _passthroughChannel;
        /// <summary>
        /// Named channels are keyed case-insensitively, so "Orders" and "orders" collide. The
        /// dictionary stays empty while a passthrough channel exists.
        /// </summary>
        private readonly Dictionary<string,Channel> _channels = new Dictionary<string, Channel>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards _passthroughChannel and _channels; Bind sets _connection without it.
        /// </summary>
        private readonly object                     _syncObj  = new object();        


        public ChannelMultiplexer()
        {
        }

        public IConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        /// Bind a Connection object to the MessageHandler. This method must
        /// be called before any Channel methods are called.
        public void Bind(IConnection connection)
        {
            if (null == connection)
            {
                throw new ArgumentNullException();
            }

            _connection = connection;
            // Registering as listener sends every arrived message through OnMsgStreamArrived.
            // Connection.Start refuses to run without a listener.
            connection.EventListener = this;
        }

        public void ResetChannels()
        {
            lock (_syncObj)
            {
                // The creation methods keep the dictionary empty whenever a passthrough channel
                // exists, so either branch reaches every channel.
                if (null != _passthroughChannel)
                {
                    _passthroughChannel.Reset();
                }
                else
                {
                    foreach (Channel channel in _channels.Values)
                    {
                        channel.Reset();
                    }
                }
            }
        }

        public int ChannelCount
        {
            get 
            {
                lock (_syncObj)
                {
                    if (null != _passthroughChannel)
                    {
                        return 1;
                    }
                    else
                    {
                        return _channels.Count;
                    }
                }
            }
        }

        // Return a unique passthrough Channel. This method must NOT be called
        // if more than one channel is required and must be invoked before any
        // CreateChannel request.
        public IChannel GetPassthroughChannel()
        {
            lock (_syncObj)
            {
                if (null != _passthroughChannel)
                {
                    // Repeated calls return the same instance.
                    return _passthroughChannel;
                }
                else if (0 != _channels.Count)
                {
                    throw new InvalidOperationException(
                        "Cannot create passthrough channel");
                }

                // The empty name lets TryGetChannel find this channel for messages that carry no
                // target name.
                Channel channel = new Channel("", this);
                _passthroughChannel = channel;
                return channel;
            }
        }

        // Create a new Channel with an assigned 'name'. If more than one
        // channels share the same underlying connection now or in the
        // future then it is mandatory that any messages for a given channel
        // identify the intended target.
        public IChannel CreateChannel(String name)
        {
            Channel channel;
            lock (_syncObj)
            {
                if (null != _passthroughChannel)
                {
                    throw new InvalidOperationException("Passthrough channel is already created");
                }

                channel = new Channel(name, this);
                // A null or empty name makes this the passthrough channel, allowed only while no
                // named channel exists. A duplicate name makes Dictionary.Add throw
                // ArgumentException, and the new channel is discarded.
                if (string.IsNullOrEmpty(name))
                {
                    if (_channels.Count > 0)
                    {
                        throw new InvalidOperationException(
                            "Cannot create passthrough channel");
                    }
                    _passthroughChannel = channel;
                }
                else
                {
                    _channels.Add(name, channel);
                }

            }

            return channel;
        }

        /// Remove a channel returned from GetPassthroughChannel() or
        /// CreateChannel(). It returns the count of remaining channels
        /// on underlying connection
        public int RemoveChannel(IChannel channel)
        {
            // The cast throws InvalidCastException for any IChannel not created by this class.
            Channel ch = (Channel)channel;

            lock (_syncObj)
            {
                if (_passthroughChannel == ch)
                {
                    _passthroughChannel = null;
                    return 0;
                }
                else
                {
                    // The indexer throws KeyNotFoundException for an unknown name. A different
                    // instance registered under the same name is rejected, not removed.
                    Channel item = _channels[ch.Name];
                    if (item != ch)
                    {
                        throw new InvalidOperationException("address not match");
                    }
                    _channels.Remove(ch.Name);
                    return _channels.Count;
                }
            }
        }

        public void ClearChannels()
        {
            lock (_syncObj)
            {
                // Unlike ResetChannels, the channels are only forgotten and not reset.
                _passthroughChannel = null;
                _channels.Clear();
            }
        }

        public void SendMsg(Util.OutMsgStream msgStream)
        {
            if (!(msgStream is InternalOutMsgStream))
            {
                throw new ArgumentException(
                    "msgStream must be created from AllocateOutMsgStream");
            }
            _connection.WriteAsync(msgStream);
        }

        public Util.OutMsgStream AllocateOutMsgStream(
            String targetChannelName, 
            String sourceChannelName)
        {
            // The header is written at allocation, so the caller's payload follows it. Whether a
            // header is written depends on the mode at this moment.
            Util.OutMsgStream msgStream = new InternalOutMsgStream();

            WriteMsgHeader(msgStream, targetChannelName, sourceChannelName);

            return msgStream;
        }

        public void SetStatusOnAllEndPoints(EndPointStatus status)
        {
            // Channels are copied under the lock and updated after it, so the status setters run
            // without holding _syncObj.
            List<Channel> channelList = new List<Channel>();
            lock (_syncObj)
            {
                if (null != _passthroughChannel)
                {
                    channelList.Add(_passthroughChannel);
                }
                else
                {
                    channelList.AddRange(_channels.Values);
                }
            }
            foreach (Channel channel in channelList)
            {
                channel.EndPointStatus = status;
            }
        }

        // callback for new msg arrived
        public void OnMsgStreamArrived(IConnection sender, MsgStreamArrivedEventArgs args)
        {
            string targetChannelName = null;
            string sourceChannelName = null;

            Util.InMsgStream msgStream = args.MsgStream;
            // A false return means the protocol word did not match; the message is dropped after a
            // trace line.
            if (!ReadMsgHeader(msgStream, out targetChannelName, out sourceChannelName))
            {
                return;
            }

            Channel targetChannel = null;
            // In named mode a message without a target name looks up the passthrough channel,
            // which is null, so that message is dropped too.
            if (!TryGetChannel(targetChannelName, out targetChannel))
            {
                Trace.WriteLine(string.Format("msg dropped because target channel '{0}:{1}' can't be found", Connection.Name, targetChannelName));
                return;
            }

            targetChannel.RaiseMsgStreamArrivedEvent(args);
        }


        private bool TryGetChannel(String name, out Channel channel)
        {
            channel = null;
            lock (_syncObj)
            {
                if (string.IsNullOrEmpty(name))
                {
                    channel = _passthroughChannel;
                }
                else
                {
                    _channels.TryGetValue(name, out channel);
                }
            }
            return channel != null;
        }

        // Encode addresses into message header.
        private void WriteMsgHeader(
            Util.OutMsgStream msgStream,
            String targetChannelName,
            String sourceChannelName)
        {
            // In passthrough mode the stream carries only the payload.
            if (null != _passthroughChannel)
            {
                return;
            }

            bool hasTargetName = ! string.IsNullOrEmpty(targetChannelName);
            bool hasSourceName = ! string.IsNullOrEmpty(sourceChannelName);
             
            int controlBits = 0;
            if (hasTargetName)
            {
                controlBits |= ControlBits.IncludeTargetAddress;
            }
            if (hasSourceName)
            {
                controlBits |= ControlBits.IncludeSourceAddress;
            }

            // Example: target "a" with no source gives control word 0x01, followed by the
            // length-prefixed string "a" only.
            msgStream.WriteInt32(ChannelMultiplexer.Protocol);
            msgStream.WriteInt32(controlBits);
            if (hasTargetName)
            {
                msgStream.WriteUtf8StringWithLen(targetChannelName);
            }
            if (hasSourceName)
            {
                msgStream.WriteUtf8StringWithLen(sourceChannelName);
            }
        }

        // Decode addresses from message header.
        private bool ReadMsgHeader(
            Util.InMsgStream msgStream, 
            out string targetChannelName, 
            out string sourceChannelName)
        {
            targetChannelName = sourceChannelName = null;

            if (null != _passthroughChannel)
            {
                return true;
            }

            // The first int must equal Protocol exactly or the message is dropped. The names are
            // read in the same order WriteMsgHeader wrote them.
            int protocol = msgStream.ReadInt32();
            if (! CheckProtocol(protocol))
            {
                Trace.WriteLine("msg dropped because protocol vesion not supported");
                return false;
            }
            int controlBits = msgStream.ReadInt32();
            if ((controlBits & ControlBits.IncludeTargetAddress) != 0)
            {
                targetChannelName = msgStream.ReadUtf8StringWithLen();
            }
            if ((controlBits & ControlBits.IncludeSourceAddress) != 0)
            {
                sourceChannelName = msgStream.ReadUtf8StringWithLen();
            }

            return true;
        }

        // Check protocol version (currently only one version supported).
        private bool CheckProtocol(
            int protocol)
        {
            return ChannelMultiplexer.Protocol == protocol;
        }


        /// <summary>
        /// Protocol works out to 0x5555 &lt;&lt; 16 | 0 = 0x55550000, and CheckProtocol accepts
        /// only that value.
        /// </summary>
        private const int ProtocolSignature = 0x5555 << 16;
        private const int ProtocolVersion = 0;
        private const int Protocol = ProtocolSignature | ProtocolVersion;

        private const string LogCategory = "Messaging";
    }
}
