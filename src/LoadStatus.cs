/*
 * Outcome of loading a save: loaded, no file, or read failure.
 */
namespace Mine.Save
{
    public enum LoadStatus
    {
        Success,
        FileNotExists,
        FileReadFailed
    }
}
