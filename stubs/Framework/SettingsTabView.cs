// Stand-in for the studio framework's SettingsTabView (Common.Obvaren.DragonUnite): the settings tab of the parents' menu.
namespace Common.Obvaren.DragonUnite
{
    public class SettingsTabView : TabView
    {
    }
}
