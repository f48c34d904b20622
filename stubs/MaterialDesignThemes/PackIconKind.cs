// Stand-in for MaterialDesignThemes.Wpf.PackIconKind (MaterialDesignThemes package, not served here): the values the project uses.
namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// The icon a section header shows.
    /// </summary>
    public enum PackIconKind
    {
        Help,
        InboxArrowDown,
        PlaylistPlus,
        Settings,
    }
}
