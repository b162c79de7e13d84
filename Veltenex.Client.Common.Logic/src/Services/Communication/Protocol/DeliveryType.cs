namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    /// <summary>
    /// Delivery methods
    /// </summary>
    [Flags]
    public enum DeliveryType
    {
        /// <summary>
        /// delivery does not available
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Pick-up from the store
        /// </summary>
        StorePickup = 0x01,

        /// <summary>
        /// Delivered by courier
        /// </summary>
        Courier = 0x02,

        /// <summary>
        /// Pick up from the store or Courier
        /// </summary>
        StorePickupAndCourier = 0x03
    }
}
