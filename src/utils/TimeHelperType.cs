/*
 * Lists three helper kinds. BankViewHelper is 0 and so is the default value.
 */
namespace utils
{
    public enum TimeHelperType
    {
        BankViewHelper,
        LotteryExchangeHelper,
        LotteryIconHelper
    }
}
