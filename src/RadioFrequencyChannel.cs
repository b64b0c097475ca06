/*
 * Holds a radio channel number with its transmit and receive frequencies; a frequency of zero or
 * less means that direction is disabled. Setting TXEnabled or RXEnabled to false zeroes the
 * frequency. Setting either to true changes nothing, so a direction is enabled only by assigning
 * it a positive frequency. The static finders walk a list in order and return the first channel
 * that meets their condition, or null when none does.
 */
using System.Collections.Generic;

namespace ConfRadio
{
    public class RadioFrequencyChannel
    {
        protected int    channel;
        protected double tx;
        protected double rx;

        /// <summary>
        /// Channel and both frequencies stay at 0, so a channel built this way starts with both
        /// directions disabled.
        /// </summary>
        public RadioFrequencyChannel()
        {}

        public RadioFrequencyChannel(int channel)
        {
            this.channel = channel;
        }

        public RadioFrequencyChannel(int channel, double tx, double rx)
        {
            this.channel = channel;
            this.tx = tx;
            this.rx = rx;
        }

        /// <summary>
        /// The one frequency is used for both transmit and receive.
        /// </summary>
        public RadioFrequencyChannel(int channel, double freq)
        {
            this.channel = channel;
            this.tx      = this.rx = freq;
        }

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public double TX
        {
            get { return tx; }
            set { tx = value; }
        }

        public double RX
        {
            get { return rx; }
            set { rx = value; }
        }

        public bool TXEnabled
        {
            get { return tx > 0.0; }
            set { if (!value) tx = 0.0; }
        }

        public bool RXEnabled
        {
            get { return rx > 0.0; }
            set { if (!value) rx = 0.0; }
        }

        /// <summary>
        /// An empty list returns null; a null list throws when foreach starts.
        /// </summary>
        public static RadioFrequencyChannel FindFirstRxEnabled(List<RadioFrequencyChannel> frequencies)
        {
            foreach (RadioFrequencyChannel f in frequencies)
                if (f.RXEnabled)
                    return f;
            return null;
        }

        public static RadioFrequencyChannel FindFirstTxEnabled(List<RadioFrequencyChannel> frequencies)
        {
            foreach (RadioFrequencyChannel f in frequencies)
                if (f.TXEnabled)
                    return f;
            return null;
        }

        /// <summary>
        /// Needs both directions on the same channel. A list with one transmit-only channel and one
        /// receive-only channel returns null.
        /// </summary>
        public static RadioFrequencyChannel FindFirstTxRxEnabled(List<RadioFrequencyChannel> frequencies)
        {
            foreach (RadioFrequencyChannel f in frequencies)
                if (f.TXEnabled && f.RXEnabled)
                    return f;
            return null;
        }
    }
}
