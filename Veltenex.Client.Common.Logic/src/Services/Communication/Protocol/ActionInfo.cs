/*
 * Serializable description of one action: numeric id, name, description text, an image given as a
 * string, and the products it covers as ProductInfo entries. Products stays null until assigned,
 * since the field has no initializer.
 */
using System;
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    [Serializable]
    public class ActionInfo
    {
        private int _id;
        private string _name;
        private string _description;
        private string _image;
        private List<ProductInfo> _products;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public List<ProductInfo> Products
        {
            get { return _products; }
            set { _products = value; }
        }
    }
}
