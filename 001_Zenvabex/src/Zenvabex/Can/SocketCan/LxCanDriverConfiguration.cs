namespace Zenvabex.Can.SocketCan
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using API.Can;
    using API.Logging;
    using Exceptions;
    using Properties;

    /// <summary>
    /// SocketCAN configuration; the bit rate is kept but only warned about, and the channel must be
    /// a Linux can or vcan interface name.
    /// </summary>
    public class LxCanDriverConfiguration : CanDriverConfiguration, ILxCanDriverConfiguration
    {
        private const string CAN_CHANNEL0 = "can0";

        /// <summary>
        /// This regular expression is used to check if the supplied
        /// link name (or physical channel) is matching their patterns.
        ///
        /// This means that the linux kernel recognizes can and/or virtual can (vcan) device.
        ///
        /// In the first case, <c>canN</c> describes all physical can interfaces
        /// where <c>N = [0-9]</c> for a single digit linux kernel device and <c>N = [1-9][0-9]</c>,
        /// for a double digit linux kernel device).
        ///
        /// By contrast, <c>vcanM</c> describes a virtual can (vcan) device in linux world.
        /// Here for <c>M</c> the same restriction as for <c>N</c> are used, eg.
        /// virtual can devices indexed by a single or double digit.
        ///
        /// </summary>
        private const string CHANNEL_CHECK_PATTERN = "^can[0-9]$|^vcan[0-9]$|^can[1-9][0-9]$|^vcan[1-9][0-9]$";

        /// <summary>
        /// The channel for the linux kernel device to use.
        /// </summary>
        private string channel;

        /// <summary>
        /// Gets the <see cref="Regex"/> which checkes
        /// if the supplied <see cref="ICanDriverConfiguration.Channel"/> value is valid
        /// for our link layer CAN library.
        /// </summary>
        private Regex channelCheck;

        private ILogger logger;

        public LxCanDriverConfiguration(ILogger logger)
        {
            this.channelCheck = new Regex(CHANNEL_CHECK_PATTERN);
            this.logger = logger;
            // Goes through the validating setter, so the default channel follows the same rules as
            // any other value.
            this.Channel = CAN_CHANNEL0;
        }

        /// <inheritdoc />
        public override BAUD_RATE BaudRate
        {
            get => base.BaudRate;

            set
            {
                // Warns on every assignment, including the one made by the base constructor, where
                // the logger is still null; the null check covers that case.
                this.logger?.Warn(Resource.WarnBaudRateNotSupported, LoggerType.Trc);

                base.BaudRate = value;
            }
        }

        /// <inheritdoc />
        public override string Channel
        {
            get => this.channel;
            set
            {
                // Null or empty input is ignored and the current channel is kept.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Lower-cased before the match, so "CAN0" is stored as "can0".
                var channelNormalized = value.ToLowerInvariant();

                if (this.channelCheck.IsMatch(channelNormalized))
                {
                    this.channel = channelNormalized;
                }
                else
                {
                    var msg = string.Format(Resource.ErrorChannelIdentifierUnknown, value);
                    var key = nameof(Resource.ErrorChannelIdentifierUnknown);

                    // Invalid names throw and leave the previous channel unchanged.
                    throw new ZenvabexConfigurationUnknownException(msg, key, new List<object> { value });
                }
            }
        }

        /// <inheritdoc />
        public string LxDriverChannel
        {
            get => this.Channel;
            set => this.Channel = value;
        }

        /// <inheritdoc />
        public override bool IsConfigurationOfDriver(CanDriverType canDriverType)
        {
            return canDriverType == CanDriverType.SocketCanLinux;
        }
    }
}
