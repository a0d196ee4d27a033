using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CuttingStepTests : StepTest
{
    private readonly ITestOutputHelper m_Out;
    public CuttingStepTests(ITestOutputHelper output) { m_Out = output; }

    [Fact]
    public void Probe()
    {
        OpenStep<IngredientCuttingRecipeStep>("Soup");
        m_Out.WriteLine(string.Join(",", Actions));
        m_Out.WriteLine(FlowManager.Instance.CurrentView?.GetType().Name);
    }
}
