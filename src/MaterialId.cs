/// <summary>
/// Mine tools by stock sid: Shatla is the hammer, ShatlaBoom the dynamite and ShatlaRed the mercury.
/// </summary>
public struct MaterialId
{
    public static readonly MaterialId Shatla = new MaterialId(3089);
    public static readonly MaterialId ShatlaBoom = new MaterialId(3090);
    public static readonly MaterialId ShatlaRed = new MaterialId(3091);

    private readonly int sid;

    private MaterialId(int sid)
    {
        this.sid = sid;
    }

    public static implicit operator int(MaterialId id)
    {
        return id.sid;
    }
}
