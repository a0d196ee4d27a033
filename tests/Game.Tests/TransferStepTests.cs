using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TransferStepTests : StepTest
{
    private readonly ITestOutputHelper m_Out;
    public TransferStepTests(ITestOutputHelper output) { m_Out = output; }

    [Theory]
    [InlineData("Cupcake", "ApplianceSelectionRecipeStep")]
    [InlineData("Cupcake", "BowlTransferRecipeStep")]
    [InlineData("Cupcake", "SpoonTransferRecipeStep")]
    [InlineData("Soup", "LunchboxApplianceSelectionRecipeStep")]
    [InlineData("Soup", "ThermosSelectionBowlTransferRecipeStep")]
    [InlineData("Soup", "SlushPouringRecipeStep")]
    public void Probe(string recipe, string step)
    {
        RecipeManager manager = RecipeManager.Instance;
        manager.LoadRecipe(recipe);
        EngineHost.Frame();
        while (manager.GetCurrentRecipeStep().GetType().Name != step)
        {
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        try { EngineHost.RunFrames(2); } catch (Exception e) { m_Out.WriteLine("EXC " + e); }
        m_Out.WriteLine(string.Join(",", Actions.Skip(Math.Max(0, Actions.Count - 4))));
        m_Out.WriteLine("view " + FlowManager.Instance.CurrentViewKey + " " + FlowManager.Instance.CurrentView);
    }
}
