namespace Mine.Compare
{
    /// <summary>
    /// How a value is compared with a target.
    /// </summary>
    public enum Compare
    {
        OrLess,
        Equal,
        OrMore
    }
}
