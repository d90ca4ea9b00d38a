using System;

namespace Talrotro.Messaging {
    /// <summary>
    /// Pipe data modes.
    /// </summary>
    /// <remarks>
    ///   This enum directly mirrors DWORD modes in Win32 CreateNamedPipe API.
    /// </remarks>
    public enum PipeDataMode {
        /// <summary>
        /// Data is streamed in bytes.
        /// </summary>
        /// <remarks>
        ///   maps to PIPE_TYPE_BYTE | PIPE_READMODE_BYTE in CreateNamedPipe
        /// </remarks>
        Byte,

        /// <summary>
        /// Data is streamed in messages.
        /// </summary>
        /// <remarks>
        ///   maps to PIPE_TYPE_MESSAGE | PIPE_READMODE_MESSAGE in CreateNamedPipe
        /// </remarks>
        Message
    }
}
