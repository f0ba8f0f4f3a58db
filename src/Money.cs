public class Money
{
	public enum MoneyTypes { Dollars, Crystals, Boosters }
}
