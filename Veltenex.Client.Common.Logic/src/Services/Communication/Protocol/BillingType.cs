namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    /// <summary>
    /// Billing methods
    /// </summary>
    [Flags]
    public enum BillingType
    {
        /// <summary>
        /// none
        /// </summary>
        None = 0x00,

        /// <summary>
        /// In-store payment
        /// </summary>
        Store = 0x01,

        /// <summary>
        /// Payment by courier upon receipt
        /// </summary>
        CashOnDelivery = 0x02,

        /// <summary>
        /// Payment gift card
        /// </summary>
        GiftCard = 0x04
    }
}
