namespace Talrotro.Messaging {
    /// <summary>
    /// A base interface for objects that contain channels.
    /// </summary>
    public interface IChannelContainer {

        /// <value>
        /// Returns the number of channels currently in the class.
        /// </value>
        int ChannelCount { get; }

        /// <summary>
        /// Gets or creates the passthrough channel.
        /// </summary>
        /// <returns>The passthrough channel</returns>
        /// <remarks>
        ///   The passthrough channel utilizes the connections logging
        ///   and ownership of messages.  A default message manager
        ///   is created upon construction to decode the messages
        ///   coming in.
        /// </remarks>
        IChannel GetPassthroughChannel();

        /// <summary>
        /// Create a new channel in the class.
        /// </summary>
        /// <param name="name">The name of the channel.w</param>
        IChannel CreateChannel(string name);

        /// <summary>
        /// Remove a channel from the connection.
        /// </summary>
        /// <param name="channel">The channel to remove.</param>
        /// <returns>The number of channels left in the container.</returns>
        int RemoveChannel(IChannel channel);

    }
}
