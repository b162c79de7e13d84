/*
 * Full data for an additional service: id, name, price, quantity and an optional discount.
 * Discount is nullable, so null means no discount was given, while an unset Price reads as zero.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AdditionalServiceDetails
    {
        private int _id;
        private string _name;
        private decimal _price;
        private decimal? _discount;
        private int _qty;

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

        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public decimal? Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        public int Qty
        {
            get { return _qty; }
            set { _qty = value; }
        }
    }
}
