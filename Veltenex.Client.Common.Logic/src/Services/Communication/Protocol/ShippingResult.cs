/*
 * A serializable shipping reply holding an error string, one ShippingMethodResult and a list of
 * method names. Nothing here links the three.
 */
using System;
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    [Serializable]
    public class ShippingResult
    {
        public string Error { get; set; }

        public ShippingMethodResult Method { get; set; }

        public List<string> Methods { get; set; }
    }
}
