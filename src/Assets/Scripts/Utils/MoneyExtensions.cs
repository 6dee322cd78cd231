public static class MoneyExtensions
{
    public static string FormatMoney(this int money)
    {
        return Help.FormatMoney(money);
    }
}
