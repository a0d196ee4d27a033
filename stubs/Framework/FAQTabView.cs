// Stand-in for the studio framework's FAQTabView (Common.Obvaren.DragonUnite): the questions-and-answers tab of the parents' menu.
namespace Common.Obvaren.DragonUnite
{
    public class FAQTabView : TabView
    {
    }
}
