/// <summary>
/// Groups product id constants in two static classes, each tagged by the Arity attribute with a
/// lower and an upper bound that all of its constants fall inside.
/// </summary>
[Arity(1040000000, 1040999999)]
public static class ProductIdRange
{
	public const int ProductIdBase = 1040000000;
	public const int ProductIdSecond = 1040000010;
	public const int ProductIdThird = 1040000020;
	public const int ProductIdFourth = 1040000030;
}

[Arity(1001000000, 1001999999)]
public static class ProductIdRangeB
{
	public const int ProductIdAlpha = 1001000010;
	public const int ProductIdBeta = 1001000020;
}
