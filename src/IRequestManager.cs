using System;
using System.IO.Ports;

namespace ConfRadio
{
    /// <summary>
    /// Control the request sequence
    /// Define:What kind of buffer to use
    /// Define:the request end of line character
    /// Define:the response end of line character
    /// Define:How to read the response
    /// 1- Basic: One char only
    /// 2- One Char or To End of Line
    /// 3- To the End of Line
    /// 4- Until Character (with ou without timeout)
    /// Define:the general timeout for the request
    /// </summary>
    public interface IRequestManager
    {
        /// <summary>
        /// Get or Set the Binary Adapter Object
        /// </summary>
        BinaryAdapter BinAdapter { get; set; }


        /// <summary>
        /// Define the new request and response strategy
        /// </summary>
        /// <param name="requestEOL">new request end of line</param>
        /// <param name="responseEOL">new response end of line</param>
        /// <param name="readStrategy">Define with what method the response must be read</param>
        void SetEOL(string requestEOL, string responseEOL, ReadStrategyType readStrategy);
        
        /// <summary>
        /// Send the request using the actual Requerst Manager Interface strategy
        /// </summary>
        /// <param name="delay">Delay beetween character sent in char request</param>
        /// <param name="request">request string</param>
        /// <param name="timeout">timeout</param>
        void SendRequest(int delay, string request, int timeout);

        /// <summary>
        /// Called when an ack is received
        /// </summary>
        /// <param name="ack">ACK</param>
        /// <param name="ignore">IGNORE</param>
        /// <param name="warning">WARNING</param>
        void OnAckReceived(bool ack, bool ignore, bool warning);
    }
}
