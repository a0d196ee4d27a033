using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlacingStepTests : StepTest
{
    private readonly ITestOutputHelper m_Out;
    public PlacingStepTests(ITestOutputHelper output) { m_Out = output; }

    private static void Set(object target, string field, object value)
    {
        System.Type t = target.GetType();
        while (t != null)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
            t = t.BaseType;
        }
        throw new System.Exception("no field " + field);
    }

    private static RecipeItemAnchor Anchor(string type, Vector3 at)
    {
        GameObject go = new GameObject(type);
        go.transform.position = at;
        RecipeItemAnchor anchor = go.AddComponent<RecipeItemAnchor>();
        Set(anchor, "m_AnchorType", type);
        return anchor;
    }

    [Fact]
    public void Probe()
    {
        RecipeItemAnchor a = Anchor("PlateAnchor", new Vector3(0, 2, 0));
        OpenStep<AddToAnchorsRecipeStep>("Sandwich");
        m_Out.WriteLine(FlowManager.Instance.CurrentView?.GetType().Name);
        BakingTrayController tray = Object.FindObjectOfType<BakingTrayController>();
        m_Out.WriteLine("tray " + (tray != null) + " " + tray?.TrayState);
        var sc = tray.TrayDataController.m_ScrollItemController;
        foreach (var c in sc.ItemContainers) m_Out.WriteLine(c.name + " " + c.transform.position);
        Tap(sc.ItemContainers[0].transform.position);
        m_Out.WriteLine("avail " + a.IsAvailable + " " + a.ItemId);
        m_Out.WriteLine(string.Join(",", Actions));
    }
}
