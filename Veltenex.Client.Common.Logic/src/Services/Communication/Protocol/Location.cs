/*
 * Serializable geographic point that stores latitude and longitude as doubles.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    [Serializable]
    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
