/// <summary>
/// Shop subcategories, with Decor as zero and so the default.
/// </summary>
public enum ShopSubCategory
{
    Decor,
    Golden,
    WalkGolden,
    Singledecor
}
