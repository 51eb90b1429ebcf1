// Stand-in for the maker's UI library button under its other namespace (outside code, not to be
// had): the same button as SwordSlashStudio.UI.BetterButton.
namespace LanvoNor.UI
{
    public class BetterButton : SwordSlashStudio.UI.BetterButton
    {
    }
}
