// Stand-in for the studio framework's PackDefinitionData: the store packs of recipes (product ids).
public class PackDefinitionData
{
    public static readonly PackDefinitionData NorleRiaClubSandwich = new PackDefinitionData("NorleRiaClubSandwich");
    public static readonly PackDefinitionData NorleRiaCupcakes = new PackDefinitionData("NorleRiaCupcakes");
    public static readonly PackDefinitionData ScrumptiousSoup = new PackDefinitionData("ScrumptiousSoup");
    public static readonly PackDefinitionData YogurtFruitKebabs = new PackDefinitionData("YogurtFruitKebabs");

    private readonly string m_ProductId;

    public PackDefinitionData(string productId)
    {
        m_ProductId = productId;
    }

    public string ProductId
    {
        get { return m_ProductId; }
    }
}
