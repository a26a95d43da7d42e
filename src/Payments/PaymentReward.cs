/*
 * Holds one reward granted by a payment: a type string, an amount kept as text and a flag marking
 * it as an item, all fixed at construction. The constants are the type strings the parsers in this
 * namespace put into type.
 */
using LitJson;
using utils;

namespace Payments
{
    public class PaymentReward
    {
        public readonly string type;
        /// <summary>
        /// Kept as a string because parsers also store non-numeric values here, such as a product
        /// id or a bracketed skin list.
        /// </summary>
        public readonly string count;
        public readonly bool isItem;

        public const string REWARD_TYPE_MONEY = "money";
        public const string REWARD_TYPE_GOLD = "gold";
        public const string REWARD_TYPE_KEYS = "keys";
        public const string REWARD_TYPE_ENERGY = "energy";
        public const string REWARD_TYPE_ENERGY_NO_LIMIT = "energy_no_limit";
        public const string REWARD_TYPE_ENERGY_MAX = "energy_max";
        public const string REWARD_TYPE_ENERGY_ADD_MAX = "energy_add_max";
        public const string REWARD_TYPE_DISCOUNT = "boost_discount";
        
        public const string REWARD_TYPE_SKINS = "skins";
        public const string REWARD_TYPE_SUBSCRIBTION = "subscribtion";

        public PaymentReward(string type, string count, bool isItem = false)
        {
            this.type = type;
            this.count = count;
            this.isItem = isItem;
        }
    }
}
